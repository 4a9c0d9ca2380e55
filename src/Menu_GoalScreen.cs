/*
 * Shows progress toward the next goal chest as a row of dots and a score label that count up from
 * the last shown score to the current one. All shown scores are measured from totalCollectedScore,
 * the score at which the previous chest was earned. Tick moves through an initial delay and a
 * count-up. After that it either brings in a chest that is tapped open and then tapped away, or
 * waits a short delay before leaving. Taps and Escape speed the count-up fivefold when no chest is
 * due. Reaching the goal advances goalStep and rebases the stored scores, and CheckPushState
 * chooses the next screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class Menu_GoalScreen : Menu
{
	public float countUpDuration = 1.0f;
	public Image dotTemplate;

	public float moveInDelay = 0.3f;
	public float moveOutDelay = 0.5f;

	public TextMeshProUGUI amountLabel;

	public Image chestImage;

	private Animator chestAnimator;
	private GameObject chestObject;
	private TextMeshProUGUI rewardLabel;

	/// <summary>
	/// Fill images of the cloned dots, filled in order from left to right.
	/// </summary>
	private List<Image> dots = new List<Image>();

	private float startAlpha;
	private float targetAlpha;

	private int goalScore;
	private int currentScore;
	private int coinReward;
    private int lastShownScore;

	/// <summary>
	/// Text scores are relative to totalCollectedScore; goalScore and currentScore are absolute
	/// totals.
	/// </summary>
	private int textGoalScore;
	private int textLastScore;
	private int textCurrentScore;

	private float delayTimer;
	private float countTimer;

	private float speedMultiplier;

	private bool finished;
	private bool unlock;
	private bool moveOut;
	private bool chestOpened;

	public override void Initialize()
	{
        base.Initialize();
		// The template's parent is cloned 34 times under its own parent, and the template is then
		// destroyed, so only the clones remain in dots.
		Transform dotsRoot = dotTemplate.transform.parent.parent;
		for(int i=0;i<34;i++)
		{
			Transform newDot = Instantiate(dotTemplate.transform.parent);
			newDot.SetParent(dotsRoot);
			newDot.transform.localScale = Vector3.one;
            Image fill = newDot.FindChild("Fill").GetComponent<Image>();
            dots.Add(fill);
		}
        Destroy(dotTemplate.transform.parent.gameObject);
	}

	public override void Setup()
	{
        base.Setup();

		chestImage.enabled = true;
		chestImage.sprite = Resources.Load("Gifts/ui_chest_small", typeof(Sprite)) as Sprite;

        int totalScore = MonetizationManager.Instance.totalCollectedScore;
        // The goal grows with goalStep up to a cap, for example step 2 with requirement 500 and a
        // cap of 2000 gives 1000.
        textGoalScore = Mathf.Clamp(MonetizationManager.Instance.goalStep * MonetizationManager.Instance.goalGiftRequirement, 0, MonetizationManager.Instance.goalGiftRequirementMax);
		textLastScore = MonetizationManager.Instance.lastCollectedScore - totalScore;
		textCurrentScore = MonetizationManager.Instance.collectedScore - totalScore;

        goalScore = textGoalScore + totalScore;
        currentScore = MonetizationManager.Instance.collectedScore;
        // Computed before Tick increments goalStep, so the chest pays for the step that was just
        // reached.
        coinReward = Mathf.Clamp(MonetizationManager.Instance.goalStep * MonetizationManager.Instance.goalGiftCoins, 0, MonetizationManager.Instance.goalGiftCoinsMax);

        if (currentScore >= goalScore)
        {
            // Overshoot is not shown: with a goal of 1000 and 1200 collected since the last chest,
            // the bar stops at 1000/1000.
            textCurrentScore = Mathf.Clamp(textCurrentScore, 0, textGoalScore);
            unlock = true;
        }
        else
        {
            unlock = false;
        }

		startAlpha = (float)textLastScore / (float)textGoalScore;
		targetAlpha = (float)textCurrentScore / (float)textGoalScore;

		for(int i=0;i<dots.Count; i++)
		{
            // Each dot gets its share of the fill, and fillAmount clamps to the 0 to 1 range. For
            // example, at 0.5 of 34 dots, dots 0 to 16 are full and dot 17 onward is empty. The
            // fill is rounded to steps of 1/50.
            float fill = (startAlpha * dots.Count) - i;
            fill = Mathf.Round(fill * 50) / 50;
			dots[i].fillAmount = fill;
		}

		// Starts at the previous score so the count-up animates only the newly collected part.
		amountLabel.text = textLastScore + "/" + textGoalScore;

		speedMultiplier = 1.0f;
		delayTimer = moveInDelay;
		countTimer = 0.0f;
		finished = false;
		moveOut = false;
		chestOpened = false;
	}

	public override void Tick()
	{
        base.Tick();

        //Ignore touches when a popup is shown over top.
        if (UIManager.Instance.popupActive) return;

		if(moveOut) return;

        // When a chest is due, taps go to the chest instead of speeding up the count.
        if(Input.GetMouseButtonDown(0) && !unlock)
		{
			speedMultiplier = 5.0f;
		}

		if(chestObject)
		{
			if(Input.GetMouseButtonDown(0))
			{
				// chestOpened is set in OpenChest, so a tap before that replays Open and the first
				// tap after it sends the chest out and picks the next screen.
				if(chestOpened)
				{
					moveOut = true;

                    CheckPushState();

					chestAnimator.SetTrigger("Out");
				}
				else if(!chestOpened)
				{
					chestAnimator.SetTrigger("Open");
				}
			}
		}

		if(delayTimer > 0.0f)
		{
			// speedMultiplier also shortens the delays, for example a 0.3 second delay takes 0.06
			// seconds after a tap.
			delayTimer -= Time.deltaTime * speedMultiplier;
		}
		else
		{
			// On the last step countTimer passes countUpDuration, and InverseLerp clamps to 1, so
			// the dots and label land exactly on their targets.
			if(countTimer <= countUpDuration)
			{
				countTimer += Time.deltaTime * speedMultiplier;
				float normTimer = Mathf.InverseLerp(0.0f, countUpDuration, countTimer);
				float currentAlpha = Mathf.Lerp(startAlpha, targetAlpha, normTimer);
				for(int i=0;i<dots.Count;i++)
				{
					// Unlike Setup, the fill is not rounded here, so the dots fill smoothly during
					// the count-up.
					dots[i].fillAmount = (currentAlpha * dots.Count) - i;
                }

                int shownScore = Mathf.RoundToInt(Mathf.Lerp(textLastScore, textCurrentScore, normTimer));
                amountLabel.text = shownScore + "/" + textGoalScore;

                // Plays the tick sound once per change in the shown number rather than every
                // frame.
                if(lastShownScore != shownScore)
                {
                    MasterAudio.PlaySound("sfx_chest_increase");
                    lastShownScore = shownScore;
                }
			}
			else
			{
                if(unlock)
                {
                    // The chestObject check makes the goal advance run once; resetting both stored
                    // scores to collectedScore makes the next goal start from zero.
                    if(!chestObject)
                    {
                        MonetizationManager.Instance.goalStep++;
                        MonetizationManager.Instance.totalCollectedScore = MonetizationManager.Instance.collectedScore;
                        MonetizationManager.Instance.lastCollectedScore = MonetizationManager.Instance.collectedScore;

                        MoveInChest();
                    }
                }
				else if(!finished)
				{
                    // Without a chest, the screen waits moveOutDelay and then moves on in the
                    // check below.
                    delayTimer = moveOutDelay;
					finished = true;
				}
			}
		}

		if(finished && delayTimer <= 0.0f)
		{
            CheckPushState();

    		moveOut = true;
		}

		// Escape repeats the tap handling above so the screen can be finished without touch.
		if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(!unlock)
            {
                speedMultiplier = 5.0f;
            }

            if (chestObject)
            {
                if (chestOpened)
                {
                    moveOut = true;

                    CheckPushState();

                    chestAnimator.SetTrigger("Out");
                }
                else if (!chestOpened)
                {
                    chestAnimator.SetTrigger("Open");
                }
            }
        }
	}

    /// <summary>
    /// The launch state from a push notification takes priority: a daily gift push opens that popup
    /// if a gift is available, and a free gift push opens the free gift menu once it is due.
    /// Otherwise the egg reminder or the main screen is shown.
    /// </summary>
    public void CheckPushState()
    {
        bool shouldRemindEgg = MonetizationManager.Instance.ShouldRemindToBuyEgg();
        PushManager.LaunchedWithPush state = PushManager.Instance.GetLaunchState();
        if (state == PushManager.LaunchedWithPush.dailyGift && MonetizationManager.Instance.IsDailyGiftAvailable())
        {
            UIManager.Instance.PushOut();
            UIManager.Instance.PopIn("POPUP_DAILYGIFT", false);
        }
        else if(state == PushManager.LaunchedWithPush.freeGift && MonetizationManager.Instance.GetTimeToNextGift().TotalSeconds <= 0)
		{
            UIManager.Instance.PushIn("MENU_FREEGIFT");
		}
        else
        {
            if(shouldRemindEgg)
            {
                UIManager.Instance.PushOut();
                UIManager.Instance.PopIn("POPUP_BUYEGGREMINDER", false);
            }
            else
            {
                UIManager.Instance.PushIn("MENU_MAINSCREEN");
            }

        }

        // Cleared after use so a push launch redirects only once.
        PushManager.Instance.ResetLaunchState();
	}

	/// <summary>
	/// Pays coinReward, replaces the chest title with the amount and marks the chest as opened,
	/// which lets the next tap dismiss the screen.
	/// </summary>
	public void OpenChest()
	{
		GameManager.Instance.ChangeCoins(coinReward, true, Vector2.zero, 800);
		string coinLabelText = Language.Get("MENU_FREEGIFT_YOUGOT").Replace("<AMOUNT>", coinReward.ToString());
		rewardLabel.text = "<#FFD600FF><size=+62>" + coinLabelText + "</size></color>";
		chestOpened = true;

        MasterAudio.PlaySound("sfx_chest_open");
	}

	void MoveInChest()
	{
		// The static image is hidden while the animated chest is shown in its place; OnDisable
		// turns it back on.
		chestImage.enabled = false;
		//Instantiate Chest
		chestObject = Instantiate(Resources.Load("Gifts/Chest", typeof(GameObject))) as GameObject;
		chestObject.transform.SetParent(transform);
		chestObject.transform.localScale = Vector3.one;
		chestObject.transform.localPosition = Vector3.zero;
		chestObject.name = "Chest";

		chestAnimator = chestObject.transform.FindChild("Animator").GetComponent<Animator>();

		//Hook up events
		AnimationEvent animEvent = chestAnimator.GetComponent<AnimationEvent>();
		// Only the first event function is retargeted to this menu's GameObject.
		animEvent.functions[0].functionGameObject = gameObject;

		rewardLabel = chestAnimator.transform.FindChild("Label").GetComponent<TextMeshProUGUI>();
		rewardLabel.text = "<#FFD600FF><size=+62>" + Language.Get("MENU_GOALGIFT_CHEST_TITLE") + "</size></color>\n" + Language.Get("MENU_FREEGIFT_OPENTOSEE");

        MasterAudio.PlaySound("sfx_chest_openmenu");
	}

	void OnDisable()
	{
        chestImage.enabled = true;
        if (chestObject)
        {
            Destroy(chestObject);
        }
        // Setup loads the sprite again each time.
        chestImage.sprite = null;
	}
}
