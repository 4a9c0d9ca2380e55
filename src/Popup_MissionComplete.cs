/*
 * Shows the mission-complete popup, awards the mission prize once its intro animation is nearly
 * done, and lets the player share a screenshot of it. Setup aims the shared capture state at a
 * square region of the screen and fills in the labels. The first share tap renders the capture
 * camera into a PNG file, and LateTick opens the share sheet two calls later. Later taps reuse the
 * same file. The capture state is disabled once the screenshot is taken and again when the popup
 * is disabled.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;
using VoxelBusters.NativePlugins;

using Result = VoxelBusters.NativePlugins.eShareResult;

public class Popup_MissionComplete : Popup
{
    public TextMeshProUGUI highscoreLabel = null;
    public GrabFrame captureFrame = null;
    public GrabFrame frame;
    public GameObject logo = null;
    public GameObject shareLabel = null;
    public Transform animationRoot = null;
    public TextMeshProUGUI prizeLabel = null;
    public TextMeshProUGUI missionLabel = null;
    /// <summary>
    /// Reset in Setup, so the coins are given once per showing.
    /// </summary>
    private bool hasGivenCoins = false;

    private Animator missionPopupAnimator = null;
    private CaptureState captureState = null;

    private string filename = null;
    /// <summary>
    /// Share countdown: 2 after a screenshot, 1 on the next LateTick, and the LateTick after that
    /// opens the share sheet and resets it to 0.
    /// </summary>
    private int shareFrameSkip = 0;
    /// <summary>
    /// Set by Share, so every later tap skips the screenshot and shares the existing file.
    /// </summary>
    private bool rendered = false;

    private eShareOptions[] m_excludedOptions = new eShareOptions[0];

    private void OnDisable()
    {
        if (captureState)
        {
            captureState.SetState(CaptureState.State.disabled);
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        missionPopupAnimator = GetComponent<Animator>();
        captureState = FindObjectOfType<CaptureState>();
        // The same file name is also written by the highscore popup; each screenshot overwrites
        // the last one.
        filename = Application.persistentDataPath + "/FluffyJump.png";
    }

    public override void Setup()
    {
        base.Setup();

        // Capture area scales with screen width. On a 1536x2048 screen, scale is 1 and the square
        // is 1000 pixels, with x = 768 - 500 = 268 and y = 1024 - 500 - 210 = 314. On a 768-wide
        // screen, the square is 500 pixels.
        float scale = (Screen.width / 1536.0f);
        int captureSize = Mathf.RoundToInt(1000 * scale);
        captureState.SetState(CaptureState.State.highscore, new Rect(Screen.width * 0.5f - captureSize * 0.5f, Screen.height * 0.5f - captureSize * 0.5f - (210 * scale), captureSize, captureSize));

        // The displayed prize is 50 times the coin multiplier; a multiplier of 2 shows "100"
        // followed by the coin sprite.
        prizeLabel.text = Language.Get("MISSION_COMPLETE_PRIZE").Replace("<AMOUNT>", (50.0f * MonetizationManager.Instance.coinMultiplier).ToString() + "<nobr> </nobr><sprite name=coin>");
        prizeLabel.gameObject.SetActive(true);
        missionLabel.text = MissionManager.Instance.GetCompletedMissionText();
        hasGivenCoins = false;
        captureFrame.Setup();
        frame.Setup();

        int highscore = GameplayManager.Instance.GetScore();
        // The label shows the larger of this run's score and the stored highscore.
        if (highscore < GameManager.Instance.GetHighscore())
        {
            highscore = GameManager.Instance.GetHighscore();
        }
        highscoreLabel.text = highscore.ToString();
        logo.SetActive(false);
        shareLabel.SetActive(true);
        rendered = false;
    }

    public override void Tick()
    {
        base.Tick();

        // Coins are awarded when layer 0 is in the "In" state and has played at least 90% of it.
        bool isInAnimation = missionPopupAnimator.GetCurrentAnimatorStateInfo(0).IsName("In");
        bool animationFinished = missionPopupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f;

        if (isInAnimation && animationFinished && !hasGivenCoins)
        {
            GameManager.Instance.ChangeCoins(50, true, Vector2.zero, 400, true);
            hasGivenCoins = true;

            PoolObject confetti = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_ConfettiPopup", null, new Vector3(0, -0.1f, 0));
            MasterAudio.PlaySound("sfx_confetti");
            confetti.transform.localScale = Vector3.one;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public override void LateTick()
    {
        base.LateTick();

        // Keeps the animated content at the popup's own scale every frame.
        animationRoot.localScale = transform.localScale;

        if (shareFrameSkip > 0)
        {
            if (shareFrameSkip == 2)
            {
                shareFrameSkip -= 1;
            }
            else
            {
                Share();
                shareFrameSkip = 0;
            }
        }
    }

    public void OnClickShare()
    {
        if (!rendered)
        {
            Camera captureCamera = captureState.GetCaptureCamera(false);
            Rect originalSize = captureCamera.pixelRect;
            // The logo is shown and the share prompt hidden only while the screenshot renders, so
            // the image carries the logo but not the prompt.
            logo.SetActive(true);
            shareLabel.SetActive(false);

            // The camera renders its full viewport into the texture, and its pixel rectangle is
            // restored right afterwards.
            captureCamera.rect = new Rect(0, 0, 1, 1);
            TakeScreenshot();
            logo.SetActive(false);
            shareLabel.SetActive(true);
            captureCamera.pixelRect = originalSize;
            shareFrameSkip = 2;
            // The capture view is switched off once the image is on disk.
            captureState.SetState(CaptureState.State.disabled);
        }
        else
        {
            Share();
        }
    }

    public void OnClickClose()
    {
        PopOut();
    }

    private void Share()
    {
        rendered = true;
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.Text = Language.Get("SHARE_MISSION");
        shareSheet.ExcludedShareOptions = m_excludedOptions;
        shareSheet.AttachImageAtPath(filename);
        // Anchors the share popover at the last touch, which platforms showing the sheet as a
        // popover use for placement.
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
    }

    private void FinishedSharing(Result _result)
    {
        // Cancelled shares are not reported to analytics; every other result is.
        if (_result != eShareResult.CANCELLED)
        {
            AnalyticsManager.Instance.SharedMissionComplete();
        }
    }

    private void TakeScreenshot()
    {
        Camera screenshotCamera = captureState.GetCaptureCamera(false);
        // The saved image is always 700x700, whatever the screen size.
        int captureSize = 700;
        RenderTexture renderTexture = new RenderTexture(captureSize, captureSize, 24);
       
        screenshotCamera.targetTexture = renderTexture;
        Texture2D texture = new Texture2D(captureSize, captureSize, TextureFormat.RGB24, false);
        screenshotCamera.Render();
        // ReadPixels copies from the active render texture, so the texture must be made active
        // after rendering and before reading.
        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0, 0, captureSize, captureSize), 0, 0);

        // The camera and active target are unbound before the render texture is destroyed, so
        // nothing still points at it.
        screenshotCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);
        byte[] bytes = texture.EncodeToPNG();
        Destroy(texture);
        System.IO.File.WriteAllBytes(filename, bytes);
    }
}
