/// <summary>
/// Popup asking for Facebook publish permission: Allow prompts through FacebookManager and closes,
/// while Skip or Escape just closes.
/// </summary>
public class Popup_AskForPublish : Popup 
{
	public override void Tick()
	{
        base.Tick();
        
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
        {
            OnClickSkip();
        }
	}

	public void OnClickAllow()
	{
		FacebookManager.Instance.PromptForPublish();
		
		PopOut();
	}
	
	public void OnClickSkip()
	{
		PopOut();
	}
}
