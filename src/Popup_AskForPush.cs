/*
 * Popup asking about local push notifications, with three outcomes that each close it: Yes
 * registers for local push, Later asks again later, and Close defers to the next version. Escape
 * acts as Later.
 */
using UnityEngine;

public class Popup_AskForPush : Popup 
{
	public override void Tick()
	{
        base.Tick();
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickLater();
        }
	}
	
	public void OnClickLater()
	{
		PushManager.Instance.AskAgainLater();
		PopOut();
	}

	public void OnClickYes()
	{
		PushManager.Instance.RegisterForLocalPush();
		
		PopOut();
	}
	
	public void OnClickClose()
	{
		PushManager.Instance.AskAgainNextVersion();
		PopOut();
	}
}
