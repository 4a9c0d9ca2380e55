/*
 * Drives the main-screen panel of egg slots. Setup copies each slot's data from
 * MonetizationManager, spawns egg and nest prefabs under the slot, sets which buttons show and
 * fills the labels, then runs Update once so every slot is right before the first frame. Update
 * runs every frame: it counts down hatch time, formats the timer and consumes one-shot animation
 * flags on each egg's Animator. Click handlers first resolve the clicked slot into the shared
 * usedEggIndex, which later steps and the rewarded-video callback read. OnDisable destroys the
 * spawned instances and clears the flags, so the next Setup rebuilds them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Menu_MainScreen_Alternative_Eggs : Menu_MainScreen_Alternative
{
    /// <summary>
    /// Per-slot view. The serialized fields are wired in the Inspector; the hidden ones are runtime
    /// state filled by Setup and Update.
    /// </summary>
    [Serializable]
    public class Egg
    {
        public GameObject root;
        public GameObject buyButton;
        public GameObject videoButton;
        public GameObject diamondButton;
        public List<TextMeshProUGUI> timeLabels;
        public TextMeshProUGUI diamondLabel;
        public TextMeshProUGUI buyWithCoinsLabel;
        public ParticleSystem skipTimeParticle;
        public RectTransform eggRoot;
        public Animator eggSlotAnimator;
        public TextMeshProUGUI timerLabel;
        
        /// <summary>
        /// One-shot requests, set by Setup or Update and cleared by Update once it plays the
        /// matching animation. playedReadyToHatchOnce limits the ready trigger to a single firing
        /// until OnDisable resets it.
        /// </summary>
        public bool playJustBought;
        public bool playReadyToHatch;
        public bool playedReadyToHatchOnce;
        public bool randomizeIdle;
        
        [HideInInspector]
        public Animator eggInstance;
        [HideInInspector]
        public GameObject nestInstance;
        [HideInInspector]
        public MonetizationManager.EggSlot eggInfo;
        [HideInInspector]
        public double lastSecondsLeft;
    }

    /// <summary>
    /// Slot chosen by the latest FindClickedEgg call. VideoWatched reads it when the ad result
    /// arrives, so it names whichever slot was clicked last.
    /// </summary>
    private int usedEggIndex;
    private bool videoAvailable;
    public Egg[] eggs = new Egg[3];
    
    public override void Setup()
    {
        // Slots are indexed in step with eggs, so GetEggs must return at least eggs.Length
        // entries.
        MonetizationManager.EggSlot[] eggSlots = MonetizationManager.Instance.GetEggs();
        // Buying is offered only while locked characters outnumber eggs already held. With 5 left
        // and 3 active eggs, 5 - 3 = 2 > 0 and the button shows; with 3 left and 3 active it
        // hides.
        int activeEggs = MonetizationManager.Instance.GetEggsActive(true);
        
        // Egg related
        bool charactersLeftToUnlock = (GameManager.Instance.CharactersLeftToUnlock() - activeEggs) > 0;
        bool enoughCoinsForRegularEgg = GameManager.Instance.GetCoins() >= MonetizationManager.Instance.regularEggCost;
        bool tutorialDone = MonetizationManager.Instance.tutorialState == MonetizationManager.TutorialState.disabled;
        // Sampled once here; the video and diamond buttons keep this choice until the next Setup.
        videoAvailable = AdManager.Instance.IsRewardedVideoAvailable();

        for (int i = 0; i < eggs.Length; ++i)
        {
            eggs[i].eggInfo = eggSlots[i];
            
            // load the right egg graphics for each slot
            string eggPath = string.Empty;
            // Any other type, such as an empty slot, leaves eggPath empty, so that slot gets a
            // nest but no egg instance.
            if (eggs[i].eggInfo.eggType == MonetizationManager.EggType.golden)
            {
                eggPath = "GoldenEgg";
            }
            else if (eggs[i].eggInfo.eggType == MonetizationManager.EggType.regular)
            {
                eggPath = "RegularEgg";
            }
            
            // create an egg instance if we haven't got one already
            if (!eggs[i].eggInstance)
            {
                // Instances survive repeated Setup calls and are destroyed only in OnDisable, so
                // the animation flags below are chosen just once per enable.
                if (!string.IsNullOrEmpty(eggPath))
                {
                    eggs[i].eggInstance = Instantiate(Resources.Load("Gifts/" + eggPath, typeof(Animator))) as Animator;
                    eggs[i].eggInstance.transform.SetParent(eggs[i].eggRoot);
                    eggs[i].eggInstance.transform.localPosition = Vector3.zero;
                    eggs[i].eggInstance.transform.localScale = Vector3.one;
                    eggs[i].eggInstance.gameObject.SetActive(true);
                    
                    if (eggs[i].eggInfo.eggType != MonetizationManager.EggType.empty)
                    {
                        // Just-purchased wins over ready. An egg with 0 seconds left that was not
                        // just bought requests the ready animation; one still counting down gets a
                        // random idle start.
                        TimeSpan timeToHatch = GetTimeToHatch(eggs[i]);           
                        if (eggs[i].eggInfo.justPurchased)
                        {
                            eggs[i].playJustBought = true;
                        }
                        else if (timeToHatch.TotalSeconds <= 0)
                        {
                            eggs[i].playReadyToHatch = true;
                        }
                        else 
                        {
                            eggs[i].randomizeIdle = true;
                        }
                    }
                }
            }
            
            // create a nest instance if we haven't got one already
            if (!eggs[i].nestInstance)
            {
                // Every slot gets a nest, whether or not it holds an egg.
                eggs[i].nestInstance = Instantiate(Resources.Load("Gifts/Nest", typeof(GameObject))) as GameObject;
                eggs[i].nestInstance.transform.SetParent(eggs[i].eggRoot);
                eggs[i].nestInstance.transform.localPosition = Vector3.zero;
                eggs[i].nestInstance.transform.localScale = Vector3.one;
            }
            
            // set up buttons
            eggs[i].buyButton.SetActive(charactersLeftToUnlock);
            // The cost and coin sprite replace <COST>. The coin label shows only once the tutorial
            // is disabled and the player's coins cover a regular egg.
            eggs[i].buyWithCoinsLabel.text = Language.Get("ALTERNATIVES_BUYCHARACTER_COST").Replace("<COST>", MonetizationManager.Instance.regularEggCost.ToString() + "<nobr> </nobr><sprite name=coin>\n");
            eggs[i].buyWithCoinsLabel.gameObject.SetActive(enoughCoinsForRegularEgg && tutorialDone);
            
            // Exactly one skip option is shown: a rewarded video when one is available, otherwise
            // paying diamonds.
            eggs[i].videoButton.SetActive(videoAvailable);
            eggs[i].diamondButton.SetActive(!videoAvailable);
            
            eggs[i].diamondLabel.text = MonetizationManager.Instance.diamondSkipCost.ToString();
            
            // set up labels
            for (int t = 0; t < eggs[i].timeLabels.Count; ++t)
            {
                // Each time label shows the video skip as a negative amount; a skip time of 15
                // puts "-15" in place of <AMOUNT>.
                eggs[i].timeLabels[t].text = Language.Get("POPUP_BUYEGG_TIME").Replace("<AMOUNT>", "-" + MonetizationManager.Instance.eggVideoSkipTime);      
            }
        }

        // Runs the per-frame logic once so timers and slot animator states are set before the next
        // frame.
        Update();
    }

    /// <summary>
    /// Unity calls this every frame while the component is enabled; Setup also calls it directly.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < eggs.Length; ++i)
        {
            bool isEmpty = eggs[i].eggInfo.eggType == MonetizationManager.EggType.empty;
            // Never negative, since GetTimeToHatch clamps to zero.
            TimeSpan timeToHatch = GetTimeToHatch(eggs[i]);
            
            if (eggs[i].eggInstance && eggs[i].eggInstance.isInitialized)
            {
                // only decrement this if its above 0
                float randomTime = eggs[i].eggInstance.GetFloat("Random");
                // Drains the animator's Random parameter by frame time and stops at 0. If 0.01 is
                // left and a frame takes 0.016, the value is clamped to 0 rather than going
                // negative.
                if (randomTime > 0)
                {
                    randomTime -= Time.deltaTime;
                    if (randomTime < 0)
                    {
                        randomTime = 0;
                    }
                    
                    eggs[i].eggInstance.SetFloat("Random", randomTime);
                }
                
                if (eggs[i].playJustBought)
                {
                    // Restarts Just Bought from the start of layer 0. Clearing justPurchased and
                    // the flag keeps it from replaying on later frames.
                    eggs[i].eggInstance.Play("Just Bought", 0, 0.0f);
                    // After either one-shot, Random is seeded with 1 to 3 seconds, which the
                    // countdown above then drains.
                    eggs[i].eggInstance.SetFloat("Random", UnityEngine.Random.Range(1.0f, 3.0f));
                    eggs[i].eggInfo.justPurchased = false;
                    eggs[i].playJustBought = false;
                }
                else if (eggs[i].playReadyToHatch && !eggs[i].playedReadyToHatchOnce)
                {
                    eggs[i].eggInstance.SetTrigger("ReadyToHatch");
                    eggs[i].eggInstance.SetFloat("Random", UnityEngine.Random.Range(1.0f, 3.0f));
                    eggs[i].playReadyToHatch = false;
                    eggs[i].playedReadyToHatchOnce = true;
                }
                else if (eggs[i].randomizeIdle)
                {
                    // Starts the default state at a random normalized time so idle eggs do not
                    // animate in step.
                    eggs[i].eggInstance.Play(0, 0, UnityEngine.Random.Range(0.0f, 1.0f));
                    eggs[i].randomizeIdle = false;
                }
            }
            
            if (eggs[i].eggSlotAnimator.isInitialized)
            {
                // don't fade out the nest
                eggs[i].eggSlotAnimator.SetBool("Disabled", false);
            }
            
            // update label?
            bool timeUpdated = Mathf.RoundToInt((float)eggs[i].lastSecondsLeft) != Mathf.RoundToInt((float)timeToHatch.TotalSeconds);
            
            // hatch time availible or not?
            if (!isEmpty && timeToHatch.TotalSeconds > 0)
            {
                // Rounding both sides means the text changes about once per second. For example,
                // 125.4 and 125.2 both round to 125, so the rewrite is skipped.
                if (timeUpdated)
                {
                    // timeLabel
                    string minutesString, secondsString;
                    // Pads to two digits, e.g. 4 minutes 7 seconds shows "04:07". Minutes are the
                    // whole minutes left, so hours count in: 1h05m shows "65:..".
                    if (timeToHatch.TotalMinutes >= 10)
                    {
                        minutesString = Mathf.FloorToInt((float)timeToHatch.TotalMinutes).ToString();
                    }
                    else
                    {
                        minutesString = "0" + Mathf.FloorToInt((float)timeToHatch.TotalMinutes).ToString();
                    }
                    // Seconds is only the seconds component, 0 to 59, unlike TotalMinutes above.
                    if (timeToHatch.Seconds >= 10)
                    {
                        secondsString = timeToHatch.Seconds.ToString();
                    }
                    else
                    {
                        secondsString = "0" + timeToHatch.Seconds.ToString();
                    }
                    
                    eggs[i].timerLabel.text = minutesString + ":" + secondsString;
                }
                            
                if (eggs[i].eggSlotAnimator.isInitialized)
                {
                    // Still counting down, so the slot shows its waiting state.
                    eggs[i].eggSlotAnimator.SetBool("Waiting", true);
                    eggs[i].eggSlotAnimator.SetBool("Empty", false);
                }
            }
            else if (!isEmpty)
            {
                // Ready to hatch. The label is cleared and the ready animation is requested on
                // every frame here, but playedReadyToHatchOnce lets it fire only once.
                if (eggs[i].eggSlotAnimator.isInitialized)
                {
                    eggs[i].timerLabel.text = string.Empty;
                    
                    eggs[i].eggSlotAnimator.SetBool("Waiting", false);
                    eggs[i].eggSlotAnimator.SetBool("Empty", false);
                    
                    // animate the slot and animate the egg
                    eggs[i].playReadyToHatch = true;
                }
            }
            else
            {
                // Empty slot: no timer, and the slot animator goes to its empty state.
                if (eggs[i].eggSlotAnimator.isInitialized)
                {
                    eggs[i].timerLabel.text = string.Empty;

                    if (eggs[i].eggSlotAnimator.isInitialized)
                    {
                        eggs[i].eggSlotAnimator.SetBool("Waiting", false);
                        eggs[i].eggSlotAnimator.SetBool("Empty", true);
                    }                            
                }
            }
            
            // Stored after the label check so the next frame compares against this frame's value.
            eggs[i].lastSecondsLeft = timeToHatch.TotalSeconds;
        }
    }

    /// <summary>
    /// FindClickedEgg sets usedEggIndex before the ad starts; VideoWatched uses it when the result
    /// comes back.
    /// </summary>
    public void OnClickWatchAd(GameObject eggRoot) 
    {
        bool found = FindClickedEgg(eggRoot);
        if (found)
        {
            AdManager.Instance.ShowRewardedVideo(VideoWatched);
        }
    }
    
    /// <summary>
    /// ChangeDiamonds is asked for the deduction first. A false result opens the diamond purchase
    /// popup instead of skipping.
    /// </summary>
    public void OnClickSkipWithDiamond(GameObject eggRoot) 
    {
        int cost = MonetizationManager.Instance.diamondSkipCost;
        if (GameManager.Instance.ChangeDiamonds(-cost))
        {
            bool found = FindClickedEgg(eggRoot);
            if (found)
            {
                // Skips the wait through MonetizationManager and plays the slot's particle; the
                // state is then saved through CloudManager.
                MonetizationManager.Instance.SkippedWaitTime(eggs[usedEggIndex].eggInfo);
                eggs[usedEggIndex].skipTimeParticle.Play();
            }            
            
            CloudManager.Instance.SaveToDisk();
        }
        else
        {
            UIManager.Instance.PopIn("POPUP_BUYDIAMONDS", false);
        }
    }
    
    public void OnClickBuyEgg(GameObject eggRoot) 
    {
        bool found = FindClickedEgg(eggRoot);
        if (found)
        {
            // The selected slot is what the buy popup works on; the main screen is pushed out
            // before the popup opens.
            MonetizationManager.Instance.SelectEgg(eggs[usedEggIndex].eggInfo);
            UIManager.Instance.PushOut();
            UIManager.Instance.PopIn("POPUP_BUYEGG", false);
        }
    }
    
    public void OnClickHatchEgg(GameObject eggRoot) 
    {
        bool found = FindClickedEgg(eggRoot);
        if (found)
        {
            // Unlike buying, this switches screens instantly and pushes the hatch menu.
            MonetizationManager.Instance.SelectEgg(eggs[usedEggIndex].eggInfo);
            UIManager.Instance.PushOutInstant();
            UIManager.Instance.PushIn("MENU_HATCHEGG");
        }
    }
    
    /// <summary>
    /// Only a successful result skips the wait; any other result leaves the slot as it is.
    /// </summary>
    public void VideoWatched(AdManager.AdResult result)
    {
        if (result == AdManager.AdResult.success)
        {
            MonetizationManager.Instance.SkippedWaitTime(eggs[usedEggIndex].eggInfo);
            eggs[usedEggIndex].skipTimeParticle.Play();
        }
    }

    /// <summary>
    /// Matches by GameObject reference. With no match it returns false and leaves usedEggIndex
    /// unchanged.
    /// </summary>
    private bool FindClickedEgg(GameObject eggRoot)
    {
        for (int i = 0; i < eggs.Length; ++i)
        {
            if (eggRoot == eggs[i].root)
            {
                usedEggIndex = i;
                return true;
            }
        }
        
        return false;
    }
    
    private TimeSpan GetTimeToHatch(Egg egg)
    {
        // Unspent skip minutes shorten the wait. A regular wait of 60 with 15 earned and 5 used
        // gives a bonus of 10, so hatching is due 50 minutes after purchase; 20 minutes after
        // purchase, 30:00 remains.
        int bonusMinutes = egg.eggInfo.skipMinutesEarned - egg.eggInfo.skipMinutesUsed;
        
        // Any type other than regular or golden keeps a wait of 0.
        int waitTime = 0;
        if (egg.eggInfo.eggType == MonetizationManager.EggType.regular)
        {
            waitTime = MonetizationManager.Instance.regularEggWaitTime;
        }
        else if (egg.eggInfo.eggType == MonetizationManager.EggType.golden)
        {
            waitTime = MonetizationManager.Instance.goldenEggWaitTime;
        }
            
        TimeSpan timeToHatch = egg.eggInfo.purchaseTime.AddMinutes((waitTime - bonusMinutes)) - DateTime.UtcNow;
        // Clamped so callers can test for <= 0 or > 0 without handling negative spans.
        if (timeToHatch.TotalSeconds <= 0)
        {
            return TimeSpan.Zero;
        }
        return timeToHatch;
    }
    
    /// <summary>
    /// Destroying the instances makes the next Setup recreate them and choose fresh animation
    /// flags. All four flags are reset so none carries over.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < eggs.Length; ++i)
        {
            if (eggs[i].eggInstance)
            {
                Destroy(eggs[i].eggInstance.gameObject);
            }
            
            if (eggs[i].nestInstance)
            {
                Destroy(eggs[i].nestInstance.gameObject);
            }
            
            eggs[i].playJustBought = false;
            eggs[i].playReadyToHatch = false;
            eggs[i].randomizeIdle = false;
            eggs[i].playedReadyToHatchOnce = false;
        }
    }
}
