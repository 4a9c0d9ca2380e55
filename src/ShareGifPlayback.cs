/*
 * Loops the frames that Recorder supplies on a RawImage. Setup and OnEnable fetch the frames and
 * the frame delay, and Update counts down the timer, moving to the next frame each time it runs
 * out.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShareGifPlayback : MonoBehaviour {
    RawImage image;
    RenderTexture[] gifTextures;
    float frameDelay;

    int currentIndex;
    float timer;

    private void Awake()
    {
        image = GetComponent<RawImage>();
    }

    public void Setup()
    {
        if (Recorder.Instance)
        {
            frameDelay = Recorder.Instance.GetFrameDelay();
            gifTextures = Recorder.Instance.GetFrames();

            float aspect = Recorder.Instance.GetAspect();
            // The UV height is set to the recorder's aspect, so only v from 0 to that value is
            // shown. For example, 0.75 shows that fraction of each frame.
            image.uvRect = new Rect(0, 0, 1, aspect);

            // The timer counts down from the delay in seconds between frames.
            timer = frameDelay;
        }
    }

    void OnEnable()
    {
        if (Recorder.Instance)
        {
            frameDelay = Recorder.Instance.GetFrameDelay();
            gifTextures = Recorder.Instance.GetFrames();
        }
    }

    private void Update()
    {
        if (gifTextures != null && gifTextures.Length > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                currentIndex++;
                // After the last frame, playback wraps back to index 0.
                if (currentIndex >= gifTextures.Length)
                    currentIndex = 0;
                image.texture = gifTextures[currentIndex];
                timer = frameDelay;
            }
        }
    }

}
