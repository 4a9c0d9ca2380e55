/*
 * Shows a row of share buttons for inviting friends and opens a native share composer when one is
 * tapped. Setup turns each configured button on or off according to whether the sharing service
 * reports that channel as available. Each OnClick handler builds a composer with localized text
 * and, for every channel except messages, a bundled image, then hands it to the sharing service.
 * Whichever channel is used, the share callback reports an invite to the monetization manager.
 * Closing returns to the main screen unless the play screen is the active menu.
 */
using System.Collections.Generic;
using UnityEngine;
using FyberPlugin;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Demo;

using Result = VoxelBusters.NativePlugins.eShareResult;

public class Popup_InviteFriends : Popup
{
    /// <summary>
    /// Setup matches each value to exactly one availability check, so a new value also needs a
    /// branch there or its button is left as it was.
    /// </summary>
    public enum ShareType
    {
        Facebook,
        Mail,
        Message,
        WhatsApp,
        Twitter
    }

    [System.Serializable]
    public class ShareButton
    {
        public ShareType type = ShareType.Facebook;
        public GameObject button = null;
    }

    /// <summary>
    /// Assigned in the inspector; Setup reads the button of every element, so each element needs
    /// its button set.
    /// </summary>
    public List<ShareButton> shareButtons = null;

    /// <summary>
    /// Built once in Initialize and shared by every composer that attaches an image.
    /// </summary>
    private string filename = null;

    public override void Initialize()
    {
        base.Initialize();
        filename = "jar:file://" + Application.dataPath + "!/assets/FluffyJump.png";
    }

    public override void Setup()
    {
        base.Setup();

        // Runs on every Setup, so buttons follow the current availability each time the popup is
        // shown, not just the first time.
        for (int i = 0; i < shareButtons.Count; i++)
        {
            if(shareButtons[i].type == ShareType.Twitter)
            {
                if(NPBinding.Sharing.IsTwitterShareServiceAvailable())
                {
                    shareButtons[i].button.SetActive(true);
                }
                else
                {
                    shareButtons[i].button.SetActive(false);
                }
            }
            else if (shareButtons[i].type == ShareType.Facebook)
            {
                if (NPBinding.Sharing.IsFBShareServiceAvailable())
                {
                    shareButtons[i].button.SetActive(true);
                }
                else
                {
                    shareButtons[i].button.SetActive(false);
                }
            }
            else if (shareButtons[i].type == ShareType.Mail)
            {
                if (NPBinding.Sharing.IsMailServiceAvailable())
                {
                    shareButtons[i].button.SetActive(true);
                }
                else
                {
                    shareButtons[i].button.SetActive(false);
                }
            }
            else if (shareButtons[i].type == ShareType.Message)
            {
                if (NPBinding.Sharing.IsMessagingServiceAvailable())
                {
                    shareButtons[i].button.SetActive(true);
                }
                else
                {
                    shareButtons[i].button.SetActive(false);
                }
            }
            else if (shareButtons[i].type == ShareType.WhatsApp)
            {
                if (NPBinding.Sharing.IsWhatsAppServiceAvailable())
                {
                    shareButtons[i].button.SetActive(true);
                }
                else
                {
                    shareButtons[i].button.SetActive(false);
                }
            }
        }
    }

    public override void Tick()
    {
        base.Tick();

        // Escape is also what the Android back key reports, so back closes the popup the same way
        // the close button does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickFacebook()
    {
        // The composer carries the game URL, the localized invite body and the image; ShowView
        // shows it and calls OnFinishedSharing once the user is done.
        FBShareComposer _iShareComposer = new FBShareComposer();
        _iShareComposer.URL = GameManager.Instance.gameUrl;
        _iShareComposer.Text = Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY");
        _iShareComposer.AttachImageAtPath(filename);
        NPBinding.Sharing.ShowView(_iShareComposer, OnFinishedSharing);
    }

    public void OnClickMail()
    {
        MailShareComposer _iShareComposer = new MailShareComposer();
        _iShareComposer.Subject = Language.Get("POPUP_INVITEFRIENDS_MESSAGETITLE");
        _iShareComposer.Body = Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY");
        _iShareComposer.AttachImageAtPath(filename);
        NPBinding.Sharing.ShowView(_iShareComposer, OnFinishedSharing);
    }

    public void OnClickMessage()
    {
        // Text-message sharing sends only the localized body, with no image attached.
        MessageShareComposer _iShareComposer = new MessageShareComposer();
        _iShareComposer.Body = Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY");
        NPBinding.Sharing.ShowView(_iShareComposer, OnFinishedSharing);
    }

    public void OnClickWhatsApp()
    {
        WhatsAppShareComposer _iShareComposer = new WhatsAppShareComposer();
        _iShareComposer.Text = Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY");
        _iShareComposer.AttachImageAtPath(filename);
        NPBinding.Sharing.ShowView(_iShareComposer, OnFinishedSharing);
    }

    public void OnClickTwitter()
    {
        TwitterShareComposer _iShareComposer = new TwitterShareComposer();
        _iShareComposer.Text = Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY");
        _iShareComposer.AttachImageAtPath(filename);
        NPBinding.Sharing.ShowView(_iShareComposer, OnFinishedSharing);
    }

    public void OnClickClose()
    {
        // The main screen is pushed first so that closing from any menu other than the play screen
        // leaves the main screen showing after PopOut.
        if(UIManager.Instance.GetActiveMenu().menuID != "MENU_PLAYSCREEN")
        {
            UIManager.Instance.PushIn("MENU_MAINSCREEN");
        }
        PopOut();
    }

    private void OnFinishedSharing(Result _result)
    {
        // No check on the result, so a cancelled share is reported as an invite just like a
        // completed one.
        MonetizationManager.Instance.InvitedFriends();
    }
}
