// Stand-in for the GIF host (GIPHY upload): "uploads" by copying the file into
// <persistentDataPath>/giphy and gives its file URL; a missing file fails the upload. The upload ends
// at once and then calls onUploadComplete. Made on first use; no scene object needed.
using System;
using System.IO;
using UnityEngine;

public class GIPHYManager
{
    public static GIPHYManager Instance { get; } = new GIPHYManager();

    public Action onUploadComplete;

    private string url = null;
    private bool failed = false;

    public void uploadGIF(string filePath)
    {
        url = null;
        failed = !File.Exists(filePath);

        if (failed)
        {
            Debug.Log("GIF upload failed, no file: " + filePath);
        }
        else
        {
            string folder = Path.Combine(Application.persistentDataPath, "giphy");
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(filePath));
            File.Copy(filePath, target, true);
            url = new Uri(target).AbsoluteUri;
            Debug.Log("GIF uploaded: " + url);
        }

        if (onUploadComplete != null)
        {
            onUploadComplete();
        }
    }

    public float GetProgress()
    {
        return url != null ? 1.0f : 0.0f;
    }

    public string GetUrl()
    {
        return url;
    }

    public bool FailedUpload()
    {
        return failed;
    }
}
