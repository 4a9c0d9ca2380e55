using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Sdcb.SimdCodecs.Gif;

/// <summary>
/// Keeps the last seconds of play from the GIF capture camera in a rolling buffer and writes the
/// saved frames as an animated GIF.
/// </summary>
public class Recorder : Manager
{

    public static Recorder Instance { get; private set; }

    // Frames are square textures of width; the camera draws only the lower aspect part of each.
    public int width = 320;
    public float aspect = 0.75f;
    public int framesPerSecond = 15;
    public float bufferSize = 3;

    public Action OnPreProcessingDone;
    public Action<string> OnFileSaved;

    public RecorderState State { get; private set; }

    private CaptureState captureState;

    private List<RenderTexture> buffer = new List<RenderTexture>();
    private int oldestFrame;
    private int maxFrames;
    private float frameTimer;

    private RenderTexture[] frames = new RenderTexture[0];
    private RenderTexture highscoreFrame;
    private bool saveHighscoreFrame;

    private bool saving;
    private string savedFile;
    private float progress;

    public override void Initialize()
    {
        Instance = this;
        State = RecorderState.Paused;
    }

    public void Init()
    {
        captureState = FindObjectOfType<CaptureState>();
        maxFrames = Mathf.RoundToInt(bufferSize * framesPerSecond);
        State = RecorderState.Paused;
    }

    public override void LateTick()
    {
        base.LateTick();

        if (saveHighscoreFrame)
        {
            if (!highscoreFrame)
            {
                highscoreFrame = new RenderTexture(width, width, 24);
            }
            Render(highscoreFrame, false);
            saveHighscoreFrame = false;
        }

        if (State == RecorderState.Recording)
        {
            frameTimer += Time.deltaTime;
            if (frameTimer >= GetFrameDelay())
            {
                // A long frame drops the frames it missed instead of catching up.
                frameTimer -= GetFrameDelay();
                if (frameTimer > GetFrameDelay())
                {
                    frameTimer = 0;
                }
                CaptureFrame();
            }
        }
    }

    public void Record()
    {
        if (GameManager.Instance.disableRecording)
        {
            return;
        }
        State = RecorderState.Recording;
    }

    public void Pause()
    {
        State = RecorderState.Paused;
    }

    /// <summary>
    /// Drops the rolling buffer; the saved frames stay until the next SaveToFrames.
    /// </summary>
    public void FlushMemory()
    {
        for (int i = 0; i < buffer.Count; i++)
        {
            Destroy(buffer[i]);
        }
        buffer.Clear();
        oldestFrame = 0;
        frameTimer = 0;
    }

    /// <summary>
    /// Stops recording and hands the buffer, oldest first, over as the frames to show and save.
    /// </summary>
    public void SaveToFrames()
    {
        State = RecorderState.Paused;

        for (int i = 0; i < frames.Length; i++)
        {
            Destroy(frames[i]);
        }
        frames = new RenderTexture[buffer.Count];
        for (int i = 0; i < buffer.Count; i++)
        {
            frames[i] = buffer[(oldestFrame + i) % buffer.Count];
        }
        buffer.Clear();
        oldestFrame = 0;
        frameTimer = 0;
        savedFile = null;
    }

    /// <summary>
    /// The frame is taken at the end of this frame; until then bloom renders in full for it.
    /// </summary>
    public void SaveHighscoreFrame()
    {
        saveHighscoreFrame = true;
    }

    public bool ShouldSaveHighscoreFrame()
    {
        return saveHighscoreFrame;
    }

    public RenderTexture GetHighscoreFrame()
    {
        return highscoreFrame;
    }

    public RenderTexture[] GetFrames()
    {
        return frames;
    }

    // Seconds between two frames
    public float GetFrameDelay()
    {
        return 1.0f / framesPerSecond;
    }

    public float GetAspect()
    {
        return aspect;
    }

    public bool IsRecordingEmpty()
    {
        return frames.Length == 0;
    }

    public bool IsAlreadySaved()
    {
        return savedFile != null;
    }

    public float GetProgress()
    {
        return progress;
    }

    /// <summary>
    /// Writes the saved frames to persistentDataPath/fileName.gif. OnPreProcessingDone comes once
    /// the frames are read back, OnFileSaved with the path once the file is written.
    /// </summary>
    public void Save(string fileName)
    {
        if (saving)
        {
            return;
        }
        saving = true;
        progress = 0;
        State = RecorderState.PreProcessing;
        StartCoroutine(SaveGif(Application.persistentDataPath + "/" + fileName + ".gif"));
    }

    private IEnumerator SaveGif(string path)
    {
        RenderTexture[] source = frames;
        int height = GetHeight();

        // Callbacks come from the next frame on, after the caller has set itself up.
        yield return null;

        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        List<Color[]> pixels = new List<Color[]>(source.Length);
        for (int i = 0; i < source.Length; i++)
        {
            RenderTexture.active = source[i];
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            pixels.Add(texture.GetPixels());
        }
        RenderTexture.active = null;
        Destroy(texture);

        if (State == RecorderState.PreProcessing)
        {
            State = RecorderState.Paused;
        }
        if (OnPreProcessingDone != null)
        {
            OnPreProcessingDone();
        }

        // One frame a tick, so the progress shows; the last share is the encoding itself.
        GifAnimationFrame[] gifFrames = new GifAnimationFrame[pixels.Count];
        TimeSpan delay = TimeSpan.FromSeconds(GetFrameDelay());
        for (int i = 0; i < pixels.Count; i++)
        {
            gifFrames[i] = new GifAnimationFrame(ToRgb(pixels[i], width, height), delay);
            progress = (i + 1.0f) / (pixels.Count + 1.0f);
            yield return null;
        }
        saving = false;
        File.WriteAllBytes(path, GifEncoder.EncodeAnimation(gifFrames, width, height, 3, new GifEncodeOptions { LoopCount = 0 }));

        progress = 1;
        savedFile = path;
        if (OnFileSaved != null)
        {
            OnFileSaved(path);
        }
    }

    private void CaptureFrame()
    {
        RenderTexture frame;
        if (buffer.Count < maxFrames)
        {
            frame = new RenderTexture(width, width, 24);
            buffer.Add(frame);
        }
        else
        {
            // Full: the oldest frame is drawn over.
            frame = buffer[oldestFrame];
            oldestFrame = (oldestFrame + 1) % buffer.Count;
        }
        Render(frame, true);
    }

    /// <summary>
    /// Draws the GIF capture camera into the lower part of target; recorded frames get the GIF
    /// overlay, the highscore frame does not.
    /// </summary>
    private void Render(RenderTexture target, bool overlay)
    {
        Camera camera = captureState.GetCaptureCamera(true);
        Rect rect = camera.rect;
        if (overlay)
        {
            captureState.EnableGifCamera(false);
        }

        camera.targetTexture = target;
        camera.pixelRect = new Rect(0, 0, width, GetHeight());
        camera.Render();
        camera.targetTexture = null;
        camera.rect = rect;

        if (overlay)
        {
            captureState.DisableGifCamera();
        }
    }

    private int GetHeight()
    {
        return Mathf.RoundToInt(width * aspect);
    }

    // Texture rows run from the bottom, GIF rows from the top.
    private static byte[] ToRgb(Color[] pixels, int width, int height)
    {
        byte[] rgb = new byte[width * height * 3];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color c = pixels[y * width + x];
                int i = ((height - 1 - y) * width + x) * 3;
                rgb[i] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255);
                rgb[i + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255);
                rgb[i + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255);
            }
        }
        return rgb;
    }
}
