/*
 * Saves the recorded gameplay GIF, uploads it to GIPHY and shares the resulting URL through the
 * native share sheet. Setup starts Recorder.Save unless the clip is already saved. Recorder then
 * calls OnProcessingDone and OnFileSaved, and Tick turns its progress into 25 filling dots. The
 * first share click uploads the saved file and OnUploadComplete opens the share sheet on success.
 * Later clicks share the stored URL directly, while a failed upload is retried on the next click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

// Application Loop
public class Popup_ShareGif : Popup
{
    public Animator loadingAnimator = null;
    public UnityEngine.UI.Image dotTemplate = null;
    public ShareGifPlayback playback = null;
    public Animator giphyAnimator = null;
    public TMPro.TextMeshProUGUI shareLabel = null;
    public UnityEngine.UI.Image uploadProgressBar = null;
    public Transform uploadSpinner = null;
    public Transform uploadSpinnerScale = null;

    // Disable previous popup next frame after we quit the gif save process so share sheet doesn't show unwanted popup after share
    private int shareFrameSkip = 0;

    // Flags
    private bool saving = false;
    private bool processing = false;
    private bool hasUploaded = false;
    private bool uploading = false;
    private bool failedUpload = false;

    List<UnityEngine.UI.Image> dots = new List<UnityEngine.UI.Image>();

    private string filename;

    private float percentage = 0.0f;

    eShareOptions[] m_excludedOptions = {};

    public override void Initialize()
    {
        base.Initialize();

        Recorder.Instance.OnPreProcessingDone = OnProcessingDone;
        Recorder.Instance.OnFileSaved = OnFileSaved;
        GIPHYManager.Instance.onUploadComplete = OnUploadComplete;

        // Clones go under the template's grandparent, beside the template's own parent object,
        // which is destroyed once the 25 copies exist so only the clones remain.
        Transform parent = dotTemplate.transform.parent.parent;

        for (int i = 0; i < 25; ++i)
        {
            var dot = Instantiate(dotTemplate.transform.parent);

            dot.SetParent(parent);
            dot.transform.localScale = Vector3.one;

            // Only each clone's Fill image is kept; Tick drives its fillAmount.
            UnityEngine.UI.Image dotImage = dot.FindChild("Fill").GetComponent<UnityEngine.UI.Image>();

            dots.Add(dotImage);
        }

        Destroy(dotTemplate.transform.parent.gameObject);
    }

    public override void Setup()
    {
        base.Setup();
        
        for (int i = 0; i < dots.Count; ++i)
        {
            dots[i].fillAmount = 0.0f;
        }

        // When the clip is already saved, hasUploaded is left as it was, so a finished upload is
        // shared again without uploading.
        if (!Recorder.Instance.IsAlreadySaved())
        {
            uploading = false;
            hasUploaded = false;

            Recorder.Instance.Save("FluffyJump");

            processing = true;
            // processing holds the dots at zero until OnProcessingDone; saving keeps the loading
            // animation on and blocks sharing until OnFileSaved.
            saving = true;

            playback.Setup();
        }
        else
        {
            uploading = false;
            processing = false;
            saving = false;
        }

        shareLabel.text = Language.Get("POPUP_SHAREGIF_SHARE");

        shareFrameSkip = 0;

        giphyAnimator.SetBool("Active", true);
    }

    public override void Tick()
    {
        base.Tick();

        if (uploading)
        {
            uploadProgressBar.fillAmount = GIPHYManager.Instance.GetProgress();
        }

        uploadSpinner.localScale = uploadSpinnerScale.localScale;

        if (saving)
        {
            float progress = Recorder.Instance.GetProgress();

            if (processing)
            {
                progress = 0.0f;
            }

            for (int i = 0; i < dots.Count; ++i)
            {
                // Spreads progress over the dots: at 0.5 with 25 dots the value is 12.5, so dots 0
                // to 11 get 1 or more, dot 12 gets 0.5 and the rest go negative, which the Image
                // fill clamps to 0.
                dots[i].fillAmount = ((progress * dots.Count) - i);
            }
        }


        if (loadingAnimator.isInitialized)
        {
            loadingAnimator.SetBool("Active", saving);
        }
        

        // Counts 2 down to 0 over two Ticks after OnFileSaved; OnClickShare ignores clicks until
        // it reaches 0.
        if (shareFrameSkip > 0)
        {
            if (shareFrameSkip == 2)
            {
                --shareFrameSkip;
            }
            else
            {
                shareFrameSkip = 0;
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickClose()
    {
        giphyAnimator.SetBool("Active", false);
        PopOut();
    }

    public void OnClickShare()
    {
        if (!saving && shareFrameSkip == 0)
        {
            // A clip already uploaded without failure is shared straight away; otherwise the saved
            // file is uploaded and OnUploadComplete shares it.
            if (hasUploaded && !failedUpload)
            {
                Share();
            }
            else
            {
                uploading = true;

                giphyAnimator.SetBool("Failed", false);
                giphyAnimator.SetBool("Uploading", uploading);

                GIPHYManager.Instance.uploadGIF(filename);
            }
        }
    }

    private void Share()
    {
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = Language.Get("SHARE_GENERIC");    // Specify a message
        _shareSheet.ExcludedShareOptions = m_excludedOptions;
        // Shares the GIPHY link rather than the local file.
        _shareSheet.URL = GIPHYManager.Instance.GetUrl(); // Set GIF Image URL

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();

        // show sharesheet
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    private void OnUploadComplete()
    {
        if (!GIPHYManager.Instance.FailedUpload())
        {
            uploading = false;
            hasUploaded = true;
            failedUpload = false;

            giphyAnimator.SetBool("Uploading", uploading);

            shareLabel.text = Language.Get("POPUP_SHAREGIF_SHARE");

            Share();
        }
        else
        {
            hasUploaded = false;
            uploading = false;
            // failedUpload makes the next share click upload again.
            failedUpload = true;

            giphyAnimator.SetBool("Failed", true);
        }
    }

    // completion handler to receive result from share UI
    private void FinishedSharing(eShareResult _result)
    {
        if (_result != eShareResult.CANCELLED)
        {
            AnalyticsManager.Instance.SharedGif();
        }
    }

    private void OnProcessingDone()
    {
        processing = false;
    }

    private void OnFileSaved(string filepath)
    {
        // The saved path is the file that OnClickShare uploads.
        filename = filepath;
        processing = false;
        saving = false;

        shareFrameSkip = 2;
    }
}
