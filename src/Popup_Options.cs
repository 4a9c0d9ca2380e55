/*
 * Drives the options popup. Setup copies the audio, music, energy-saving and Facebook login states
 * from the managers into icon visibility. Each click handler then flips an icon and writes the
 * matching flag back. Several buttons open another popup by calling PopIn for it and then again
 * for POPUP_OPTIONS. Facebook login finishes through the LoggedIn callback assigned in Initialize,
 * while logout hides the icon at once.
 */
using UnityEngine;
using UnityEngine.UI;

// Application Loop
public class Popup_Options : Popup
{
    public GameObject debugSettingsButton = null;

    public Image audioMuteIcon = null;
    public Image musicMuteIcon = null;
    public Image conserveEnergyIcon = null;
    public Image facebookLogOutIcon = null;

    public override void Initialize()
    {
        base.Initialize();

        FacebookManager.Instance.onLoggedIn = LoggedIn;
    }

    public override void Setup()
    {
        base.Setup();

        audioMuteIcon.enabled = GameManager.Instance.audioMuted;
        musicMuteIcon.enabled = GameManager.Instance.musicMuted;
        // Inverted: this icon shows when energy saving is off.
        conserveEnergyIcon.enabled = !GameManager.Instance.conserveEnergy;
        facebookLogOutIcon.enabled = FacebookManager.Instance.IsLoggedIn();

        debugSettingsButton.SetActive(DebugManager.Instance.enableDebugMode);
    }

    public override void Tick()
    {
        base.Tick();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickAudio()
    {
        // The manager gets the negation of the icon's current state before the icon flips, so both
        // end equal; e.g. a hidden icon (unmuted) gives audioMuted true and a shown icon.
        GameManager.Instance.audioMuted = !audioMuteIcon.enabled;

        audioMuteIcon.enabled = !audioMuteIcon.enabled;
    }

    public void OnClickMusic()
    {
        GameManager.Instance.musicMuted = !musicMuteIcon.enabled;

        musicMuteIcon.enabled = !musicMuteIcon.enabled;
    }

    public void OnClickConserve()
    {
        conserveEnergyIcon.enabled = !conserveEnergyIcon.enabled;

        // The icon flips first and its new state is inverted into both flags, so a now-visible
        // icon sets conserveEnergy and disableBloom to false.
        GameManager.Instance.conserveEnergy = GameManager.Instance.disableBloom = !conserveEnergyIcon.enabled;
    }

    public void OnClickFacebook()
    {
        if (!FacebookManager.Instance.IsLoggedIn())
        {
            // The icon is not shown here; LoggedIn turns it on when FacebookManager reports
            // success through onLoggedIn.
            FacebookManager.Instance.Login();
        }
        else
        {
            FacebookManager.Instance.LogOut();

            facebookLogOutIcon.enabled = false;
        }
    }

    public void OnClickFollowUs()
    {
        // Same two-call pattern as the other navigation buttons, with the second PopIn passing
        // true for this options popup.
        UIManager.Instance.PopIn("POPUP_FOLLOWUS", false);
        UIManager.Instance.PopIn("POPUP_OPTIONS", true);
    }

    public void OnClickInviteFriends()
    {
        UIManager.Instance.PopIn("POPUP_INVITEFRIENDS", false);
        UIManager.Instance.PopIn("POPUP_OPTIONS", true);
    }

    public void OnClickCredits()
    {
        UIManager.Instance.PopIn("POPUP_CREDITS", false);
        UIManager.Instance.PopIn("POPUP_OPTIONS", true);
    }

    public void OnClickLanguage()
    {
        UIManager.Instance.PopIn("POPUP_LANGUAGE", false);
        UIManager.Instance.PopIn("POPUP_OPTIONS", true);
    }

    public void OnClickMoreGames()
    {
        AdManager.Instance.ShowGarraTixMoreGames();
    }

    public void OnClickDebugSettings()
    {
        UIManager.Instance.PopIn("POPUP_DEBUGSETTINGS", false);
        UIManager.Instance.PopIn("POPUP_OPTIONS", true);
    }

    public void OnClickClose()
    {
        PopOut();
    }

    private void LoggedIn()
    {
        facebookLogOutIcon.enabled = true;
    }
}
