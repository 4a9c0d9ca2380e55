/*
 * Runs the popup that announces a newly unlocked special character. Setup needs the CaptureState
 * and file path that Initialize stores, so Initialize has to run first. Setup aims the capture
 * state at a centred square and requests the character model, which arrives later through
 * CharacterLoaded. It also swaps in the background icon and writes an unlock message chosen by
 * requirement type. Sharing is spread over frames: OnClickShare writes a PNG of the capture camera
 * right away and sets shareFrameSkip to 2, and LateTick opens the native share sheet two frames
 * later. OnDisable switches the capture state off and returns the loaded model to ResourceManager.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;
using VoxelBusters.NativePlugins;

public class Popup_SpecialCharacterUnlocked : Popup
{
    public Transform characterRoot;
    public Transform animationRoot;
    public Transform iconRoot;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI unlockLabel;
    public GameObject titleLabel;
    public GameObject logo;
    public Animator cameraFlash;


    /// <summary>
    /// Set by CharacterLoaded and kept so OnDisable can hand the model back through
    /// ResourceManager.ResetResource.
    /// </summary>
    private ResourceManager.ResourceObject characterResource;
    private GameObject characterInstance;
    private string filename;
    /// <summary>
    /// Countdown for the deferred share: 0 means idle and 2 is set by OnClickShare. LateTick lowers
    /// 2 to 1, then shares on the next LateTick and returns to 0.
    /// </summary>
    private int shareFrameSkip;
    private string specialCharacterId;
    private CaptureState captureState;
    private GameObject backgroundPreview;

    public override void Initialize()
    {
        base.Initialize();
        captureState = GameObject.FindObjectOfType<CaptureState>();
        // Every screenshot overwrites this single file, and Share attaches the same path.
        filename = Application.persistentDataPath + "/FluffyJump.png";
    }

    public override void Setup()
    {
        // The capture square scales with screen width against a 1536-pixel reference and is
        // centred on screen. For example, a 1080-wide screen gives a scale of 0.703, so size is
        // 703 pixels.
        float scale = Screen.width / 1536f;
        int size = Mathf.RoundToInt(1000 * scale);
        // The capture camera is put into character mode with the centred square computed above as
        // its rect.
        captureState.SetState(CaptureState.State.character, new Rect((Screen.width * 0.5f) - (size * 0.5f), (Screen.height * 0.5f) - (size * 0.5f), size, size));

        specialCharacterId = GameManager.Instance.GetSpecialCharacterUnlockId();
        GameManager.Character character = GameManager.Instance.GetCharacter(specialCharacterId);

        // The localized name sits between two star sprites, and nobr keeps each spacer on the same
        // line as its star.
        nameLabel.text = "<sprite name=star><nobr> </nobr>" + Language.Get(character.id) + "<nobr> </nobr><sprite name=star>";
        // Loading is asynchronous, so characterResource stays null until CharacterLoaded runs.
        ResourceManager.Instance.GetResource("Characters/" + character.asset, characterRoot, 440f, Vector3.zero, true, CharacterLoaded);

        //show the background preview icon, in place of the one of an earlier opening
        if (backgroundPreview)
        {
            Destroy(backgroundPreview);
        }
        backgroundPreview = (GameObject)Instantiate(Resources.Load("Backgrounds/Icon_" + character.background, typeof(GameObject)));
        backgroundPreview.transform.SetParent(iconRoot);
        // This is the same Share layer that CharacterLoaded gives the character model.
        backgroundPreview.SetLayerRecursively("Share");
        backgroundPreview.transform.localPosition = Vector3.zero;
        backgroundPreview.transform.localScale = Vector3.one;
        backgroundPreview.SetActive(true);

        // With a logo assigned, each opening shows the title and hides the logo, clears any
        // pending share, and plays confetti and two sounds.
        if (logo)
        {
            logo.SetActive(false);
            titleLabel.SetActive(true);
            shareFrameSkip = 0;
            PoolObject confetti = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_ConfettiPopup", null, new Vector3(0, -0.1f, 0));
            MasterAudio.PlaySound("sfx_confetti");
            MasterAudio.PlaySound("sfx_secretcharacter_unlocked");

            confetti.transform.localScale = Vector3.one;
        }

        // A requirement type that matches none of these branches leaves unlockLabel with the text
        // it already had.
        if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.CollectCoinsAcc)
        {
            // When requirementId is set it names a background, and that name appears in the
            // coins-goal text. Otherwise the total-coins text is used.
            if (!string.IsNullOrEmpty(character.specialCharacterRequirements.requirementId))
            {
                string background = Language.Get(character.specialCharacterRequirements.requirementId.ToUpper());
                string amount = character.specialCharacterRequirements.requirementAmount + "<nobr> </nobr><sprite name=coin>";
                string unlockReason = Language.Get("POPUP_SPECIALCHARACTERHELP_COINSGOAL_EARNED").Replace("<BACKGROUND>", background).Replace("<AMOUNT>", amount);

                unlockLabel.text = unlockReason;
            }
            else
            {
                string amount = character.specialCharacterRequirements.requirementAmount + "<nobr> </nobr><sprite name=coin>";
                unlockLabel.text = Language.Get("POPUP_SPECIALCHARACTERHELP_COINSTOTALGOAL_EARNED").Replace("<AMOUNT>", amount);
            }
        }
        else if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.DailyReward)
        {
            // If the character is not in dailyRewardCharacters, the text reports 0 days.
            int daysFinished = 0;
            for(int i = 0; i < MonetizationManager.Instance.dailyRewardCharacters.Count; ++i)
            {
                if(character.id == MonetizationManager.Instance.dailyRewardCharacters[i].characterId)
                {
                    daysFinished = MonetizationManager.Instance.dailyRewardCharacters[i].day;
                    break;
                }
            }

            string unlockReason = Language.Get("POPUP_SPECIALCHARACTERHELP_DAILYGOAL_EARNED").Replace("<DAYS>", daysFinished.ToString());
            unlockLabel.text = unlockReason;
        }
        else if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.JumpPlatformsAcc)
        {
            // The uppercased requirementId is used as the language key for the background's name.
            string background = Language.Get(character.specialCharacterRequirements.requirementId.ToUpper());
            string amount = character.specialCharacterRequirements.requirementAmount.ToString();
            string unlockReason = Language.Get("POPUP_SPECIALCHARACTERHELP_PLATFORMSGOAL_EARNED").Replace("<BACKGROUND>", background).Replace("<AMOUNT>", amount);

            unlockLabel.text = unlockReason;
        }
        else if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.Highscore)
        {
            // For a highscore goal, requirementId names the character the score had to be reached
            // with.
            string characterName = Language.Get(character.specialCharacterRequirements.requirementId.ToUpper());
            string amount = character.specialCharacterRequirements.requirementAmount.ToString();
            string unlockReason = Language.Get("POPUP_SPECIALCHARACTERHELP_HIGHSCOREGOAL_EARNED").Replace("<CHARACTER>", characterName).Replace("<AMOUNT>", amount);

            unlockLabel.text = unlockReason;
        }
    }

    /// <summary>
    /// Callback from ResourceManager.GetResource in Setup; it records the resource for later
    /// release and moves the model onto the Share and Popup layers.
    /// </summary>
    public void CharacterLoaded(ResourceManager.ResourceObject loadedCharacter)
    {
        characterResource = loadedCharacter;
        characterInstance = loadedCharacter.resource;
        characterInstance.SetLayerRecursively("Share");
        characterInstance.GetComponent<Character>().SetToUILayer("Popup");
    }

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public override void LateTick()
    {
        base.LateTick();
        // Copied every frame so the animation root matches any scaling applied to the popup
        // itself.
        animationRoot.localScale = transform.localScale;

        //share one frame later
        if (shareFrameSkip > 0)
        {
            if(shareFrameSkip == 2)
            {
                //wait one frame
                shareFrameSkip -= 1;
            }
            else
            {
                // Reached while shareFrameSkip is 1, so the PNG written by OnClickShare is already
                // on disk when the share sheet reads it.
                Share();
                cameraFlash.SetTrigger("Flash");
                shareFrameSkip = 0;
            }
        }
    }

    public void OnClickPlay()
    {
        // Makes the unlocked character the selected one before closing. The main screen is pushed
        // in only when no menu is active.
        GameManager.Instance.SelectCharacter(specialCharacterId);

        if (!UIManager.Instance.IsAnyMenuActive())
            UIManager.Instance.PushIn("MENU_MAINSCREEN");

        PopOut();
    }

    public void OnClickShare()
    {
        Camera shareCamera = captureState.GetCaptureCamera(false);
        // The camera's pixel rect is saved so it can be put back after the full-viewport render
        // below.
        Rect defaultRect = shareCamera.pixelRect;

        //show logo, hide title
        logo.SetActive(true);
        titleLabel.SetActive(false);

        // A full viewport makes the render cover the whole 700x700 texture instead of only the
        // on-screen square.
        shareCamera.rect = new Rect(0, 0, 1, 1);
        // TakeScreenshot renders synchronously, so the logo is visible only in the saved image and
        // never on screen.
        TakeScreenshot();

        //restore
        logo.SetActive(false);
        titleLabel.SetActive(true);
        shareCamera.pixelRect = defaultRect;

        // The share sheet opens two LateTicks later, not in this call.
        shareFrameSkip = 2;
    }

    public void OnClickClose()
    {
        if (!UIManager.Instance.IsAnyMenuActive())
            UIManager.Instance.PushIn("MENU_MAINSCREEN");

        PopOut();
    }

    //share
    private void TakeScreenshot()
    {
        // Rendering into its own RenderTexture leaves the screen untouched. The texture has a
        // 24-bit depth buffer and a fixed 700x700 size.
        Camera shareCamera = captureState.GetCaptureCamera(false);

        int resolutionX = 700;
        int resolutionY = 700;

        RenderTexture rt = new RenderTexture(resolutionX, resolutionY, 24);
        shareCamera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(resolutionX, resolutionY, TextureFormat.RGB24, false);
        shareCamera.Render();
        // ReadPixels copies from the active RenderTexture, so rt must be made active after the
        // Render call and before the read.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, resolutionX, resolutionY), 0, 0);
        // Clearing the target and the active texture returns the camera to normal output before rt
        // is destroyed.
        shareCamera.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        GameObject.Destroy(screenShot);
        System.IO.File.WriteAllBytes(filename, bytes);
    }


    //share menu
    VoxelBusters.NativePlugins.eShareOptions[]      m_excludedOptions       =   new VoxelBusters.NativePlugins.eShareOptions[0];

    void Share()
    {
        // Initialize share sheet
        ShareSheet _shareSheet = new ShareSheet();

        // Populate every fields that you would like to share
        _shareSheet.Text                    = Language.Get("SHARE_SECRET");
        // The array is empty, so no share option is excluded.
        _shareSheet.ExcludedShareOptions    = m_excludedOptions;

        // This is the PNG that TakeScreenshot last wrote to filename.
        _shareSheet.AttachImageAtPath(filename);

        // On devices that need one, the share view is anchored at the last touch point.
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();

        // Show share view
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    /// <summary>
    /// The share result is not inspected; the method only logs that sharing finished.
    /// </summary>
    void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished Sharing");
    }

    private void OnDisable()
    {
        // The object test covers a disable that happens before Initialize has found a
        // CaptureState.
        if (captureState)
            captureState.SetState(CaptureState.State.disabled);

        if (characterResource != null)
        {
            ResourceManager.Instance.ResetResource(characterResource);
            characterResource = null;
        }
    }
}
