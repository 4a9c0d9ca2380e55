/*
 * Shows the continue offer after a death, with a ten-second countdown that ends the session when
 * it reaches zero. Setup decides between a rewarded ad, a coin price or a diamond price. Tick runs
 * the countdown, plays a tick sound whenever the whole second changes, and treats Escape as a skip
 * that removes one second. Choosing any offer pauses the countdown and, on success, resurrects the
 * player and closes the menu.
 */
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu_Continue : Menu
{
    public TextMeshProUGUI coinCostLabel;
    public TextMeshProUGUI diamondCostLabel;
    public TextMeshProUGUI countdownLabel;
    public GameObject coinAlternative;
    public GameObject diamondAlternative;
    public GameObject adAlternative;

    private int resurrectCost;
    private float countdownTimer;
    private bool paused;
    private int lastTimeLeft;

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void Setup()
    {
        base.Setup();

        // The ad offer appears only before the first resurrect of the run and only when a rewarded
        // video is ready; it then replaces the paid buttons.
        var noResurrectYet = GameplayManager.Instance.GetResurrects() == 0;
        var hasAdAvailable = AdManager.Instance.IsRewardedVideoAvailable();
        var showAdAlternative = noResurrectYet && hasAdAvailable;

        adAlternative.SetActive(showAdAlternative);

        bool usingDiamonds = !MonetizationManager.Instance.canResurrectWithCoins;
        paused = false;
        countdownTimer = 10;
        lastTimeLeft = 10;
        resurrectCost = GameplayManager.Instance.GetResurrectCost(usingDiamonds);
        if (usingDiamonds)
        {
            diamondCostLabel.text = resurrectCost + "<nobr> </nobr><sprite name=diamond>";
        }
        else
        {
            coinCostLabel.text = resurrectCost + "<nobr> </nobr><sprite name=coin>";
        }
        countdownLabel.text = Mathf.CeilToInt(countdownTimer).ToString();

	    if (usingDiamonds)
	    {
	        diamondAlternative.SetActive(!showAdAlternative);
            coinAlternative.SetActive(false);
        }
	    else
	    {
	        diamondAlternative.SetActive(false);
            // The coin button is offered only when the balance covers the cost, which is why
            // OnClickCoins does not check the result of ChangeCoins.
            coinAlternative.SetActive(GameManager.Instance.GetCoins() >= resurrectCost && !showAdAlternative);
        }
    }

    public override void Tick()
    {
        base.Tick();
        
		// Each change of the rounded-up seconds plays the tick sound: going from 9.01 to 8.99
		// changes the value from 10 to 9.
		int previousTimeLeft = Mathf.CeilToInt(countdownTimer);

        if (countdownTimer > 0 && !paused)
        {
            countdownTimer -= Time.deltaTime;
            // Clamping to 0 makes the countdown > 0 check fail from then on, so OnClickClose fires
            // once.
            if (countdownTimer <= 0)
            {
                countdownTimer = 0;
                OnClickClose();
            }
        }
		
		int currentTimeLeft = Mathf.CeilToInt(countdownTimer);

		if (previousTimeLeft != currentTimeLeft)
		{
			MasterAudio.PlaySound("sfx_continue_tickdown");
		}
		
		int newTimeLeft = Mathf.CeilToInt(countdownTimer);
        if (lastTimeLeft != newTimeLeft)
        {
            countdownLabel.text = newTimeLeft.ToString();
            lastTimeLeft = newTimeLeft;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsAnyPopupActive())
        {
            OnClickSkip();
        }
    }

    public void OnClickAd()
    {
        // Pauses the countdown while the ad plays. VideoFinished resurrects only on a success
        // result.
        paused = true;
        AdManager.Instance.ShowRewardedVideo(VideoFinished);
    }

    public void VideoFinished(AdManager.AdResult result)
    {
        if (result == AdManager.AdResult.success)
        {
            LevelManager.Instance.ResurrectPlayer();
            UIManager.Instance.PushOut();
            AnalyticsManager.Instance.Revived(0);
        }
    }

    public void OnClickCoins()
    {
        GameManager.Instance.ChangeCoins(-resurrectCost, true, Vector2.zero, 0, false);
        paused = true;
        LevelManager.Instance.ResurrectPlayer();
        UIManager.Instance.PushOut();
    }

    public void OnClickDiamonds()
    {
        // ChangeDiamonds returns false when the balance is short; the buy-diamonds popup then
        // opens instead of a resurrect.
        bool enoughGems = GameManager.Instance.ChangeDiamonds(-resurrectCost, true, Vector2.zero, 0, false);
        if(!enoughGems)
        {
            UIManager.Instance.PopIn("POPUP_BUYDIAMONDS", false);
        }
        else
        {
            AnalyticsManager.Instance.Revived(resurrectCost);
            LevelManager.Instance.ResurrectPlayer();
            UIManager.Instance.PushOut();
        }
        paused = true;
    }

    public void OnClickClose()
    {
        GameplayManager.Instance.SetState(GameplayState.endSession);
        UIManager.Instance.PushIn("MENU_GOALSCREEN");
    }

    /// <summary>
    /// Removes one second: at 0.4 the timer becomes -0.6, which is clamped to 0 and closes the
    /// menu.
    /// </summary>
    public void OnClickSkip()
    {
        countdownTimer -= 1;
        if (countdownTimer < 0)
        {
            countdownTimer = 0;
            OnClickClose();
        }
		MasterAudio.PlaySound("sfx_continue_tickdown");
		countdownLabel.text = Mathf.CeilToInt(countdownTimer).ToString();
    }
}
