// Stand-in for the ad service: a rewarded video is always available and, once shown, reports on the
// next frame that the user watched it; interstitials and cross-promotion print what they would show.
// Made on first use; no scene object needed.
using System;
using System.Collections;
using UnityEngine;

public class AdManager
{
    public enum AdResult
    {
        success
    }

    public static AdManager Instance { get; } = new AdManager();

    public bool IsRewardedVideoAvailable()
    {
        return true;
    }

    public void ShowRewardedVideo(Action<AdResult> onFinished)
    {
        Debug.Log("Ad: rewarded video");
        Coroutiner.StartCoroutine(Watched(onFinished));
    }

    IEnumerator Watched(Action<AdResult> onFinished)
    {
        yield return null;
        if (onFinished != null)
        {
            onFinished(AdResult.success);
        }
    }

    public void ShowInterstitial(string placement)
    {
        Debug.Log("Ad: interstitial at " + placement);
    }

    public void TryShowNoodleNews()
    {
        Debug.Log("Ad: NoodleNews cross-promotion");
    }

    public void ShowNoodleNewsMoreGames()
    {
        Debug.Log("Ad: NoodleNews more games");
    }

    public void ShowGarraTixMoreGames()
    {
        Debug.Log("Ad: GarraTix more games");
    }
}
