/*
 * Shows the new-highscore popup with confetti and lets the player share a screenshot of their
 * score. Setup aims the shared capture state at a square region, fills in the score texts and
 * plays the confetti once. The first share tap writes a PNG through TakeScreenshot, and LateTick
 * opens the share sheet two calls later. Later taps reuse the file. The capture state stays on
 * until the popup is disabled.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;
using VoxelBusters.NativePlugins;

using Result = VoxelBusters.NativePlugins.eShareResult;

public class Popup_NewHighscore : Popup
{
    public TextMeshProUGUI highscoreText = null;
    public TextMeshProUGUI highscoreLabel = null;
    public GrabFrame frame = null;
    public GameObject logo = null;
    public GameObject shareLabel = null;
    public Transform animationRoot = null;

    private CaptureState captureState = null;

    private string filename = null;
    /// <summary>
    /// Share countdown: 2 after a screenshot, 1 on the next LateTick, and the share sheet opens on
    /// the LateTick after that.
    /// </summary>
    private int shareFrameSkip = 0;
    /// <summary>
    /// Reset in Setup, so each showing takes a fresh screenshot on the first tap.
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
        captureState = FindObjectOfType<CaptureState>();
        filename = Application.persistentDataPath + "/FluffyJump.png";
    }

    public override void Setup()
    {
        base.Setup();

        rendered = false;

        // Same scaling as the mission popup: a 1536-wide screen gives a 1000-pixel square raised
        // 210 pixels below center, and a 768-wide screen gives 500 pixels and 105.
        float scale = (Screen.width / 1536.0f);
        int captureSize = Mathf.RoundToInt(1000 * scale);
        captureState.SetState(CaptureState.State.highscore, new Rect(Screen.width * 0.5f - captureSize * 0.5f, Screen.height * 0.5f - captureSize * 0.5f - (210 * scale), captureSize, captureSize));

        frame.Setup();

        int score = GameManager.Instance.GetHighscore();
        // The score is drawn 200 units larger on its own line, above the localized title.
        highscoreText.text = "<size=+200>" + score + "</size>\n" + Language.Get("POPUP_NEWHIGHSCORE_TITLE");
        highscoreLabel.text = score.ToString();
        logo.SetActive(false);
        shareLabel.SetActive(true);

        PoolObject confetti = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_ConfettiPopup", null, new Vector3(0, -0.1f, 0));
        MasterAudio.PlaySound("sfx_confetti");
        confetti.transform.localScale = Vector3.one;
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

    public void OnClickClose()
    {
        PopOut();
    }

    public void OnClickShare()
    {
        if (!rendered)
        {
            Camera captureCamera = captureState.GetCaptureCamera(false);
            Rect originalRect = captureCamera.pixelRect;
            logo.SetActive(true);
            shareLabel.SetActive(false);

            captureCamera.rect = new Rect(0, 0, 1, 1);
            TakeScreenshot();
            logo.SetActive(false);
            shareLabel.SetActive(true);
            captureCamera.pixelRect = originalRect;
            // Unlike the mission popup, capture is left enabled here; OnDisable turns it off.
            shareFrameSkip = 2;
        }
        else
        {
            Share();
        }
    }

    private void Share()
    {
        rendered = true;
        ShareSheet shareSheet = new ShareSheet();
        // The placeholder in the localized text is replaced with the stored highscore at the time
        // of sharing.
        shareSheet.Text = Language.Get("SHARE_HIGHSCORE").Replace("<HIGHSCORE>", GameManager.Instance.GetHighscore().ToString());
        shareSheet.ExcludedShareOptions = m_excludedOptions;
        shareSheet.AttachImageAtPath(filename);
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
    }

    private void FinishedSharing(Result _result)
    {
        // Only shares that were not cancelled are reported.
        if (_result != eShareResult.CANCELLED)
        {
            AnalyticsManager.Instance.SharedHighscore();
        }
    }

    private void TakeScreenshot()
    {
        Camera screenshotCamera = captureState.GetCaptureCamera(false);
        // Renders a fixed 700x700 image, reads it back through the active render texture, frees
        // both textures and overwrites the PNG at the shared path.
        int captureSize = 700;
        RenderTexture renderTexture = new RenderTexture(captureSize, captureSize, 24);

        screenshotCamera.targetTexture = renderTexture;
        Texture2D texture = new Texture2D(captureSize, captureSize, TextureFormat.RGB24, false);
        screenshotCamera.Render();
        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0, 0, captureSize, captureSize), 0, 0);

        screenshotCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);
        byte[] bytes = texture.EncodeToPNG();
        Destroy(texture);
        System.IO.File.WriteAllBytes(filename, bytes);
    }
}
