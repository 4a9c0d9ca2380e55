/*
 * Shows a chosen character with its background icon and shares a picture of it through the native
 * share sheet. Setup points the CaptureState at a centred square, loads the character and icon
 * onto the Share layer and clears the share countdown. OnClickShare swaps the title for the logo,
 * renders the capture camera into a 700-pixel PNG at filename and restores the view, then sets
 * shareFrameSkip to 2. LateTick opens the share sheet two passes later and fires the camera flash.
 * OnDisable hands the loaded character back to ResourceManager.
 */
using System.IO;
using UnityEngine;
using VoxelBusters.NativePlugins;

// Application Loop
public class Popup_ShareCharacter : Popup
{
    public Transform characterRoot = null;
    public Transform animationRoot = null;
    public Transform iconRoot = null;
    public TMPro.TextMeshProUGUI nameLabel = null;
    public GameObject titleLabel = null;
    public GameObject logo = null;

    public Animator cameraFlash = null;

    /// <summary>
    /// Kept from CharacterLoaded so OnDisable can return it through ResetResource.
    /// </summary>
    private ResourceManager.ResourceObject characterResource = null;

    private GameObject characterInstance = null;

    private GameObject iconInstance = null;

    private string filename;

    /// <summary>
    /// Share countdown: 0 is idle and 2 is set by OnClickShare; LateTick lowers 2 to 1 and shares
    /// when it finds 1.
    /// </summary>
    private int shareFrameSkip = 0;

    private CaptureState captureState = null;

    eShareOptions[] m_excludedOptions = {};
    
    private void OnDisable()
    {
        if (captureState)
        {
            captureState.SetState(CaptureState.State.disabled);
        }

        // Releases the character only if CharacterLoaded has delivered one.
        if (characterInstance)
        {
            ResourceManager.Instance.ResetResource(characterResource);
            characterResource = null;
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // Setup, OnClickShare and TakeScreenshot dereference this, so a CaptureState must exist in
        // the scene when Initialize runs.
        captureState = FindObjectOfType<CaptureState>();

        // Fixed path, so each share overwrites the previous image; Share attaches the file from
        // here.
        filename = Application.persistentDataPath + "/FluffyJump.png";
    }

    public override void LateTick()
    {
        base.LateTick();

        // Copies the popup's scale onto the animation root every late tick.
        animationRoot.localScale = transform.localScale;

        if (shareFrameSkip > 0)
        {
            if (shareFrameSkip == 2)
            {
                --shareFrameSkip;
            }
            else
            {
                Share();

                cameraFlash.SetTrigger("Flash");

                shareFrameSkip = 0;
            }
        }
    }

    public override void Tick()
    {
        base.Tick();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    private void Share()
    {
        ShareSheet _shareSheet    = new ShareSheet();
        _shareSheet.Text          = Language.Get("SHARE_CHARACTER");
        _shareSheet.ExcludedShareOptions    =  m_excludedOptions;
        _shareSheet.AttachImageAtPath(filename);

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();

        // show sharesheet
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    // completion handler to receive result from share sheet
    private void FinishedSharing(eShareResult _result)
    {
        // Any result other than CANCELLED is reported to analytics with the shared character's id.
        if (_result != eShareResult.CANCELLED)
        {
            AnalyticsManager.Instance.SharedCharacter(GameManager.Instance.GetSharedCharacter().id);
        }
    }

    public override void Setup()
    {
        base.Setup();

        // Scales a 1000-pixel square from a 1536-wide reference: at 768 pixels wide the ratio is
        // 0.5, finalSize is 500, and the rect starts 250 pixels left of and below the screen
        // centre.
        float ratio = Screen.width / 1536f;

        int finalSize = Mathf.RoundToInt(1000.0f * ratio);

        captureState.SetState(CaptureState.State.character, new Rect(Screen.width * 0.5f - finalSize * 0.5f, Screen.height * 0.5f - finalSize * 0.5f, finalSize, finalSize));

        GameManager.Character characterToLoad = GameManager.Instance.GetSharedCharacter();

        nameLabel.text = characterToLoad.name;

        ResourceManager.Instance.GetResource("Characters/" + characterToLoad.asset, characterRoot, 440.0f, Vector3.zero, true, CharacterLoaded);

        // The icon of an earlier opening is destroyed, so only one stands under iconRoot.
        if (iconInstance)
        {
            Destroy(iconInstance);
        }
        iconInstance = Instantiate(Resources.Load("Backgrounds/Icon_" + characterToLoad.background.ToString(), typeof(GameObject))) as GameObject;
        iconInstance.transform.SetParent(iconRoot);
        iconInstance.SetLayerRecursively("Share");
        iconInstance.transform.localPosition = Vector3.zero;
        iconInstance.transform.localScale = Vector3.one;
        iconInstance.gameObject.SetActive(true);

        logo.SetActive(false);
        titleLabel.SetActive(true);

        // Cancels any countdown left from an earlier opening so a stale share sheet cannot open.
        shareFrameSkip = 0;
    }

    public void CharacterLoaded(ResourceManager.ResourceObject loadedCharacter)
    {
        // Put on the same Share layer as the icon created in Setup.
        characterInstance = loadedCharacter.resource;

        characterInstance.GetComponent<Character>().SetToUILayer("Popup");
        characterInstance.SetLayerRecursively("Share");

        characterResource = loadedCharacter;
    }

    public void OnClickClose()
    {
        PopOut();
    }

    public void OnClickShare()
    {
        // Start the Share screenshot process
        Camera captureCamera = captureState.GetCaptureCamera(false);

        // Saved in pixels because the next steps change the normalized rect; the capture camera
        // goes back to this after the screenshot.
        Rect oldRect = captureCamera.pixelRect;

        // Show the Title Text logo
        logo.SetActive(true);
        titleLabel.SetActive(false);

        // Set the camera rect to fill the screen so that the if we did a screenshot it would capture the whole screen
        captureCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        // Take a screenshot
        TakeScreenshot();

        // Hide the Title Text logo
        logo.SetActive(false);
        titleLabel.SetActive(true);

        // Reset the camera rect
        captureCamera.pixelRect = oldRect;

        shareFrameSkip = 2; // Wait a few frames before doing the finish save and opening the share sheet  (This is otwerwise breaking the close button if we do that first)
    }

    private void TakeScreenshot()
    {
        Camera captureCamera = captureState.GetCaptureCamera(false);

        // The PNG is 700 by 700 whatever the screen size; the RenderTexture also carries a 24-bit
        // depth buffer.
        int captureSize = 700;

        RenderTexture renderTexture = new RenderTexture(captureSize, captureSize, 24);

        captureCamera.targetTexture = renderTexture;

        Texture2D screenShot = new Texture2D(captureSize, captureSize, TextureFormat.RGB24, false);

        captureCamera.Render();

        // ReadPixels copies from the active RenderTexture, so it is set before the read and
        // cleared right after.
        RenderTexture.active = renderTexture;

        screenShot.ReadPixels(new Rect(0, 0, captureSize, captureSize), 0, 0);

        // Detaching the target returns the camera to rendering on screen.
        captureCamera.targetTexture = null;

        RenderTexture.active = null;

        Destroy(renderTexture);

        byte[] bytes = screenShot.EncodeToPNG();

        Destroy(screenShot);

        // File.WriteAllBytes replaces any file already at filename.
        File.WriteAllBytes(filename, bytes);
    }
}
