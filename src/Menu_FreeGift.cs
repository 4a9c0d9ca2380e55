/*
 * Runs the free gift screen. Setup builds a fresh gift model and an "open to see" prompt. The
 * first tap or Escape plays the gift's Open animation, and the next one leaves for the main
 * screen. The gift's animation event is pointed at this menu. GiftOpened picks the coin amount,
 * pays it, records the gift and shows the amount and the wait until the next gift. It keeps
 * giftedCoins and the time text so that VideoFinished can reuse them when a rewarded video pays
 * the gift again. OnDisable destroys the gift model, so each Setup starts from a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class Menu_FreeGift : Menu
{
	public TextMeshProUGUI coinLabel;

	public Transform giftRoot;
	public Button openButton;
	public GameObject doubleButton;
    /// <summary>
    /// Taken from doubleButton in Initialize; its Active bool is switched on only after the gift
    /// opens and a rewarded video is available, and switched off again on doubling or leaving.
    /// </summary>
    private Animator doubleAnimator;

	private Animator giftAnimator;
	private GameObject giftObject;

	/// <summary>
	/// Reset in Setup and set once the video reward is paid, so a second successful video result
	/// for the same gift pays nothing.
	/// </summary>
	private bool doubledGift;
	private bool opened;
	private bool firstGift;

	private int giftedCoins;
	/// <summary>
	/// Wait-time text built in GiftOpened and kept so the doubled label shows the same wait without
	/// recomputing it.
	/// </summary>
	private string time;

	public override void Initialize()
	{
        base.Initialize();
        doubleAnimator = doubleButton.GetComponent<Animator>();
	}

	public override void Tick()
	{
        base.Tick();
        // Escape goes through the same path as the open button: the first press opens the gift and
        // a later press leaves the screen.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickOpen();
        }
	}

	public override void Setup()
	{
        base.Setup();
        // A player with no gifts received yet gets no double button; the same count decides the
        // top-up amount in GiftOpened.
        firstGift = MonetizationManager.Instance.GetFreeGiftsRecieved() == 0;

        doubleButton.gameObject.SetActive(!firstGift);

        doubledGift = false;
        coinLabel.text = "<size=+62><#FFD600FF>" + Language.Get("MENU_FREEGIFT_TITLE") + "</size></color>\n" + Language.Get("MENU_FREEGIFT_OPENTOSEE");

        //Instantiate gift
        giftObject = Instantiate(Resources.Load("Gifts/FreeGift", typeof(GameObject))) as GameObject;
        giftObject.SetLayerRecursively("UI");
        giftObject.transform.SetParent(giftRoot);
        giftObject.transform.localScale = Vector3.one;
        giftObject.transform.localPosition = new Vector3(0, 0.217f, 0f);

        //Hook up events
        AnimationEvent animEvent = giftObject.GetComponent<AnimationEvent>();
        // Retargets the first function of the gift's event component to this menu's GameObject,
        // because the model is a new instance that does not otherwise know about the menu.
        animEvent.functions[0].functionGameObject = gameObject;

        giftAnimator = giftObject.GetComponent<Animator>();

        opened = false;
	}

	public void OnClickOpen()
	{
		if (!opened)
		{
            giftAnimator.SetTrigger("Open");
			opened = true;
		}
		else
		{
			OnClickBack();
		}
	}

	public void OnClickBack()
	{
        // The push permission request is skipped during the first session.
        if (MonetizationManager.Instance.sessionCount > 1)
        {
            PushManager.Instance.AskForPush();
        }

        UIManager.Instance.PushIn("MENU_MAINSCREEN");

        // Parameters are only set once the Animator is initialized.
        if (doubleAnimator.isInitialized)
        {
            doubleAnimator.SetBool("Active", false);
        }
	}

	public void OnClickDouble()
	{
        AdManager.Instance.ShowRewardedVideo(VideoFinished);
	}

	public void VideoFinished(AdManager.AdResult result)
	{
        if(result == AdManager.AdResult.success && !doubledGift)
		{
			doubledGift = true;

			// Pays giftedCoins a second time, multiplied as the first, so the total for the gift
			// becomes twice the multiplied gift, which matches the label below.
			GameManager.Instance.ChangeCoins(giftedCoins, true, Vector2.zero, 800);

            string timeLabel = Language.Get("MENU_FREEGIFT_NEXTGIFT").Replace("<TIME>", time);
            // The amount shown is twice the rounded multiplied gift; for example 50 coins with a
            // multiplier of 1.5 gives 75, shown as 150.
            string coinLabelText = Language.Get("MENU_FREEGIFT_YOUGOT").Replace("<AMOUNT>", (Mathf.RoundToInt(giftedCoins * MonetizationManager.Instance.coinMultiplier) * 2).ToString());
            coinLabel.text = "<size=+62><#FFD600FF>" + coinLabelText + "</size></color>\n" + timeLabel;

            if (doubleAnimator.isInitialized)
            {
                doubleAnimator.SetBool("Active", false);
            }

            AnalyticsManager.Instance.DoubledDailyGift();
		}
	}

	public void GiftOpened()
	{
        // The count is read before the call that records this gift, so the top-up rule below
        // applies only to the very first gift.
        bool first = MonetizationManager.Instance.GetFreeGiftsRecieved() == 0;
        MonetizationManager.Instance.FreeGiftRecieved();

        PoolObject particle = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_ConfettiPopup", null, new Vector3(0, -0.1f, 0));
        MasterAudio.PlaySound("sfx_confetti");
        MasterAudio.PlaySound("sfx_freegift_open");

        particle.transform.localScale = Vector3.one;

        List<int> rewards = MonetizationManager.Instance.freeGiftCoinRewards;

        if(first)
        {
            // The first gift tops the balance up to exactly the regular egg cost, for example cost
            // 100 and 30 coins gives 70; if the player can already afford an egg, a random listed
            // reward is used instead.
            int diff = MonetizationManager.Instance.regularEggCost - GameManager.Instance.GetCoins();
            if(diff > 0)
            {
                giftedCoins = diff;
            }
            else
            {
                giftedCoins = rewards[Random.Range(0, rewards.Count)];
            }
        }
        else
        {
            giftedCoins = rewards[Random.Range(0, rewards.Count)];
        }

        GameManager.Instance.ChangeCoins(giftedCoins, true, Vector2.zero, 400);

        // Only used for the label: the gift times coinMultiplier, rounded to the nearest coin.
        int rewardedCoins = Mathf.RoundToInt(giftedCoins * MonetizationManager.Instance.coinMultiplier);

        int minutesToNextGift = MonetizationManager.Instance.GetMinutesToNextGift();

        // Integer division splits the minutes, for example 125 minutes gives 2 hours and 5
        // minutes; a whole number of hours drops the minutes part.
        int hours = (int)Mathf.Floor(minutesToNextGift / 60);
        minutesToNextGift -= hours * 60;

        // Zero or negative minutes leave the time text empty.
        time = string.Empty;
        string prefix = "<size=-30>";
        string suffix = "</size>";
        if(hours > 0)
        {
            if(minutesToNextGift > 0)
            {
                time = hours + prefix + Language.Get("TIME_HOURS") + suffix + " " + minutesToNextGift + prefix + Language.Get("TIME_MINUTES") + suffix;
            }
            else
            {
                time = hours + prefix + Language.Get("TIME_HOURS") + suffix;
            }
        }
        else if(minutesToNextGift > 0)
        {
            time = minutesToNextGift + prefix + Language.Get("TIME_MINUTES") + suffix;
        }

        string timeLabel = Language.Get("MENU_FREEGIFT_NEXTGIFT").Replace("<TIME>", time);
        string coinLabelText = Language.Get("MENU_FREEGIFT_YOUGOT").Replace("<AMOUNT>", (rewardedCoins).ToString());
        coinLabel.text = "<size=+62><#FFD600FF>" + coinLabelText + "</size></color>\n" + timeLabel;

        // The double offer only appears when a rewarded video can be shown right now.
        if (doubleAnimator.isInitialized && AdManager.Instance.IsRewardedVideoAvailable())
        {
            doubleAnimator.SetBool("Active", true);
        }
	}

	void OnDisable()
	{
		if(giftObject)
		{
			Destroy(giftObject);
		}
	}
}
