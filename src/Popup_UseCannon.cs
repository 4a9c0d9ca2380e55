/*
 * Offers to launch the player forward by the cannon's range, paid with coins or a rewarded ad, or
 * free through the tutorial button. Setup shows the tutorial option until the cannon has been used
 * once, and after that shows the ad option whenever a rewarded video is available. Every accepted
 * path ends in SkipToTarget, which closes the popup, pushes out the current menu and calls
 * LevelManager.CannonToScore.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;

public class Popup_UseCannon : Popup
{
    public TextMeshProUGUI descriptionLabel;
    public TextMeshProUGUI costLabel;
    public GameObject adRoot;
    public GameObject noAdRoot;
    public GameObject coinRoot;
    public GameObject tutorialRoot;

    private int skipTarget;

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public override void Setup()
    {
        base.Setup();
        MonetizationManager.Cannon cannon = MonetizationManager.Instance.GetCannon();
        skipTarget = cannon.cannonRange;
        descriptionLabel.text = Language.Get("POPUP_USECANNON_DESC").Replace("<AMOUNT>", skipTarget.ToString());
        costLabel.text = MonetizationManager.Instance.cannonCoinCost + " <sprite name=coin>";

        bool adAvailable = AdManager.Instance.IsRewardedVideoAvailable();
        bool tutorialFinished = cannon.hasUsedCannon;

        // For example, with the tutorial done and no video ready, noAdRoot and coinRoot are shown
        // while adRoot and tutorialRoot are hidden.
        adRoot.SetActive(adAvailable && tutorialFinished);
        noAdRoot.SetActive(!adAvailable || !tutorialFinished);
        tutorialRoot.SetActive(!tutorialFinished);
        coinRoot.SetActive(tutorialFinished);

    }

    public void OnClickCoins()
    {
        // ChangeCoins returns false when the coins can't be spent. In that case the coin shop
        // opens and this popup is queued again.
        if (GameManager.Instance.ChangeCoins(-MonetizationManager.Instance.cannonCoinCost))
        {
            SkipToTarget();
        }
        else
        {
            PopOut();
            UIManager.Instance.PopIn("POPUP_BUYCOINS");
            UIManager.Instance.PopIn("POPUP_USECANNON", true);
        }
    }

    public void OnClickAd()
    {
        AdManager.Instance.ShowRewardedVideo(AdFinished);
    }

    public void OnClickTutorial()
    {
        SkipToTarget();
    }

    public void AdFinished(AdManager.AdResult result)
    {
        // Any result other than success leaves the popup open with nothing launched.
        if(result == AdManager.AdResult.success)
        {
            SkipToTarget();
        }
    }

    private void SkipToTarget()
    {
        OnClickClose();
        UIManager.Instance.PushOut();
        LevelManager.Instance.CannonToScore(skipTarget);
    }

    public void OnClickClose()
    {
        PopOut();
    }
}
