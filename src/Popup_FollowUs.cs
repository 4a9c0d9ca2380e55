using UnityEngine;

/// <summary>
/// Asks the player to follow the game's page and opens it.
/// </summary>
public class Popup_FollowUs : Popup
{
    public string followUrl;

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickFollow()
    {
        Application.OpenURL(followUrl);
        MonetizationManager.Instance.FollowedUs();
        OnClickClose();
    }

    public void OnClickClose()
    {
        PopOut();
        // The main screen pushes itself out before opening this popup; from the options the menu
        // stays.
        if (!UIManager.Instance.IsAnyMenuActive())
        {
            UIManager.Instance.PushIn("MENU_MAINSCREEN");
        }
    }
}
