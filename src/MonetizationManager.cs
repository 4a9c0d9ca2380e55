/*
 * Tracks a player's egg, gift, offer, cannon and end-screen progress, and writes most changed
 * values through CloudManager.Instance.Save under "monetization=" keys. Initialize must run first:
 * it publishes Instance, creates the three egg slots and the cannon, then calls LoadProgress,
 * which fills them. SessionEnded runs after a play. It bumps the per-session play count, shows
 * popups, advances the cannon and re-rolls the random values that EntryRequirementsMet later
 * checks. GetEndscreenEntries asks EntryRequirementsMet about each configured entry and packs the
 * results by priority. The egg, gift and video methods update state, persist it and reschedule
 * push notes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class MonetizationManager : Manager {

	/// <summary>
	/// Saved by name with ToString and read back with Enum.Parse, so renaming a member stops older
	/// saves from loading into that slot.
	/// </summary>
	public enum EggType {
		empty = 0,
		regular = 1,
		golden = 2
	}
	
	public enum TutorialState {
		disabled = 0,
		buyFirstEgg = 1,
		hatchFirstEgg = 2,
		getFreeGift = 3,
		buySecondEgg = 4
	}

	/// <summary>
	/// A score of at least cannonRange + cannonRangeIncrease earns one increase. The range grows
	/// once earned minus used reaches cannonTargetReachToIncrement. Only CheckCannon changes these
	/// counts.
	/// </summary>
	public class Cannon {
		public int cannonRange;
		public int increasesEarned;
		public int increasesUsed;
		public bool hasUsedCannon;
		public bool justIncreasedRange;
	}
	
	[System.Serializable]
	public class EggSlot {
		public EggType eggType = MonetizationManager.EggType.empty;
		public DateTime purchaseTime;
		/// <summary>
		/// BuySelectedEgg copies eggsBought into eggsHatched before incrementing, so bought minus
		/// hatched is 1 while an egg waits and 0 after HatchEgg.
		/// </summary>
		public int eggsBought;
		public int eggsHatched; //Used to indicate #hatched in case multiple bought before hatching
		public int skipMinutesEarned; //Minutes earned by video skip
		/// <summary>
		/// Set equal to skipMinutesEarned on purchase and hatch, so earned minus used is the
		/// minutes skipped for the current egg only, e.g. 45 earned and 30 used means 15 skipped.
		/// </summary>
		public int skipMinutesUsed;
		/// <summary>
		/// Set by BuySelectedEgg but not written by SaveEggData, so it is lost on reload.
		/// </summary>
		public bool justPurchased;
	}
	
	[System.Serializable]
	public class EndscreenEntry {
		public string entryID;
		/// <summary>
		/// Counts against maxHeight and amount in GetEndscreenEntries.
		/// </summary>
		[Range(1, 3)] public int slotSize;
		/// <summary>
		/// Higher values are chosen first, because entries are sorted ascending and walked from the
		/// end.
		/// </summary>
		[Range(1, 10)] public int priority;
		/// <summary>
		/// GetEndscreenEntries puts at most one interactable entry on a screen.
		/// </summary>
		public bool interactable;
	}
	
	[System.Serializable]
	public class DailyRewardCharacter {
		public string characterId;
		/// <summary>
		/// Matched against tomorrow's streak day (GetDaysInRowReturned() + 1) in
		/// IsNextDailyGiftSpecial.
		/// </summary>
		public int day;
	}

	public static MonetizationManager Instance { get; private set; }

	//Progress
	private float m_latestGameVersionPlayed;
	private int m_sessionCount;
	private int m_TotalCollectedScore;
	private int m_collectedScore;
	private int m_lastCollectedScore;
	public List<DailyRewardCharacter> dailyRewardCharacters;
	private int m_goalStep;
	private DateTime m_dailyRewardStartDate;
	private int m_freeGiftsRecieved;
	private TutorialState m_tutorialState;

	/// <summary>
	/// Derived on every read from egg counts, gifts, play count and coins; m_tutorialState is not
	/// consulted. Example: 1 egg bought, 1 hatched, no free gift, playCount 2 gives getFreeGift.
	/// playCount is per session, so the later steps need two plays in the current session.
	/// </summary>
	public TutorialState tutorialState {
		get {
			bool freeGiftRecieved = freeGiftsRecieved > 0;
			int hatched = GetEggsHatched();
			int bought = GetEggsPurchased();
			if (bought == 0)				//Player has NOT bought first egg
				return TutorialState.buyFirstEgg;
			else if (hatched == 0)			//Player has NOT hatched first egg
				return TutorialState.hatchFirstEgg;
			else if (!freeGiftRecieved && playCount >= 2)			//Player should be in the process of getting a free gift
				return TutorialState.getFreeGift;
			else if (bought < 2 && playCount >= 2 && GameManager.Instance.GetCoins() >= regularEggCost)	//Player should buy a second egg
				return TutorialState.buySecondEgg;
			else
				return TutorialState.disabled;
		}
	}
	private bool m_starterPackBought;
	private bool m_payingUser;

	private bool m_gameWasUpdated;
	public int facebookLoginReward = 50;
	public int videoReward = 25;
	public int timeBetweenVideos = 3;
	/// <summary>
	/// Minutes added to the free-gift wait per gift already received, capped by
	/// timeBetweenFreeGiftsMax.
	/// </summary>
	public int timeBetweenFreeGifts = 30;
	public int timeBetweenFreeGiftsMax = 360;
	/// <summary>
	/// LoadProgress raises anything below 1 back to 1.
	/// </summary>
	private float m_coinMultiplier = 1;

	//Endscreen
	public List<EndscreenEntry> endscreenEntries;
	/// <summary>
	/// Rebuilt on each GetEndscreenEntries call, holding only entries whose requirements passed, in
	/// ascending priority.
	/// </summary>
	private List<EndscreenEntry> currentEndscreenEntries;
	
	//Shopping
	public int characterCost = 10;
	public int specialCharacterCost = 20;
	public int coinMultiplierCharacterCost = 30;

	public int tipCostCoins = 1000;
	public int tipCostDiamonds = 3;

	public int goalGiftRequirement = 250;
	public int goalGiftRequirementMax = 2000;
	public int goalGiftCoins = 200;
	public int goalGiftCoinsMax = 300;

	public int regularEggCost = 250;
	public int goldenEggCost = 5;
	public List<int> dailyGiftCoins;
	public List<int> freeGiftCoinRewards;

	public int regularEggWaitTime = 60;
	public int goldenEggWaitTime = 15;
	public int eggVideoSkipTime = 15;
	public int diamondSkipCost = 1;

	public int cannonCoinCost = 50;
	public int cannonRangeIncrease = 25;
	public int cannonTargetReachToIncrement = 5;

	public int specialOfferSessionCount = 3;
	public bool canResurrectWithCoins;

	//System
	private EggSlot selectedEgg;
	/// <summary>
	/// Not persisted; LoadProgress(false) resets it to 0, and SessionEnded increments it before any
	/// of its checks.
	/// </summary>
	private int playCount;
	/// <summary>
	/// Coins minus regularEggCost, so a negative value is the shortfall, e.g. 200 coins against a
	/// 250 cost gives -50.
	/// </summary>
	private int coinsLeftToEgg;
	private Cannon cannon;
	private DateTime nextFreeGift;
	private DateTime nextDailyGift;
	private DateTime nextVideoToWatch;
	private DateTime startPackEndTime;
	/// <summary>
	/// The three rolls are in [0,1] and are redrawn in SessionEnded. Until the first session end
	/// they stay 0. Then starter pack and coin doubler (need &gt; 0.75) fail, and the
	/// test-character roll (needs &lt; 0.1) passes.
	/// </summary>
	private float coinDoublerRandom;
	private float starterPackRandom;
	private float testCharacterRandom;
	private bool isTestingCharacter;
	/// <summary>
	/// 0 when a test starts, 1 to 3 during it, and 10 after BuyTestCharacter. Only 0 lets the
	/// TEST_CHARACTER offer appear.
	/// </summary>
	private int testCharacterPlayCount;
	private string testCharacterId;
	private string preTestCharacterId;
	private bool hasFollowedUs;
	private bool hasRatedGameVersion;
	private bool hasInvitedFriends;
	private bool hasLoggedInToFacebook;
	private bool hasOfferedSpecialThisSession;
	/// <summary>
	/// Slot identity matters: SaveEggData finds a slot's save index by reference in this array.
	/// </summary>
	private EggSlot[] eggSlots = new EggSlot[3];
	private int playsWithoutBuyingEgg;
	/// <summary>
	/// Nothing in this class clears it, so once set the egg reminder stays off for this instance.
	/// </summary>
	private bool hasRemindedThisSession;

	public float coinMultiplier {
		get { 
			return m_coinMultiplier;
		}
		set {
			// The value returned by Save is what gets kept, so the field holds what the save layer
			// hands back. Every setter below works the same way.
			value = CloudManager.Instance.Save(value, "monetization=coinMultiplier", true);
			m_coinMultiplier = value;
		}
	}
	public float latestGameVersionPlayed {
		get { 
			return m_latestGameVersionPlayed;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=latestGameVersionPlayed", true);
			m_latestGameVersionPlayed = value;
		}
	}
	public int sessionCount {
		get { 
			return m_sessionCount;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=sessionCount", true);
			m_sessionCount = value;
		}
	}
	public int totalCollectedScore {
		get { 
			return m_TotalCollectedScore;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=totalCollectedScore", true);
			m_TotalCollectedScore = value;
		}
	}
	public int collectedScore {
		get { 
			return m_collectedScore;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=collectedScore", true);
			// Each write shifts the old value into lastCollectedScore, including the load in
			// LoadProgress.
			lastCollectedScore = m_collectedScore; 
			m_collectedScore = value;
		}
	}
	public int lastCollectedScore {
		get { 
			return m_lastCollectedScore;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=lastCollectedScore", true);
			m_lastCollectedScore = value;
		}
	}
	public int goalStep {
		get { 
			return m_goalStep;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=goalStep", true);
			m_goalStep = value;
		}
	}
	public DateTime dailyRewardStartDate {
		get { 
			return m_dailyRewardStartDate;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=dailyRewardStartDate", true);
			m_dailyRewardStartDate = value;
		}
	}
	public int freeGiftsRecieved {
		get { 
			return m_freeGiftsRecieved;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=freeGiftsRecieved", true);
			m_freeGiftsRecieved = value;
		}
	}
	public bool starterPackBought {
		get { 
			return m_starterPackBought;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=starterPackBought", true);
			m_starterPackBought = value;
		}
	}
	public bool payingUser {
		get { 
			return m_payingUser;
		}
		set {
			value = CloudManager.Instance.Save(value, "monetization=payingUser", true);
			m_payingUser = value;
		}
	}
	/// <summary>
	/// Not persisted; LoadProgress(false) sets it by comparing the stored version with the running
	/// one.
	/// </summary>
	public bool gameWasUpdated {
		get { 
			return m_gameWasUpdated;
		}
		set {
			m_gameWasUpdated = value;
		}
	}
	
	/// <summary>
	/// The slots and the cannon must exist before LoadProgress, because it writes straight into
	/// their fields.
	/// </summary>
	public override void Initialize () {
		Instance = this;
		for (int i = 0; i < eggSlots.Length; i++) {
			eggSlots [i] = new EggSlot ();
		}
		cannon = new Cannon ();
		LoadProgress (false);
	}

	//SYSTEM
	public void SessionEnded (int sessionScore, bool beatOwnScore, bool beatFriendsScore, bool missionCompleted){
		playCount ++;
		collectedScore += sessionScore;

		// Example: in the first session (sessionCount 1) the first two plays never pop a score
		// popup. A completed mission also suppresses it.
		bool showedPopup = (beatOwnScore || beatFriendsScore) && (sessionCount > 1 || playCount > 2) && !missionCompleted;
		if (showedPopup) {
			if (beatFriendsScore) {
				// More than one beaten friend gets the plural popup.
				if (FacebookManager.Instance.beatenFriends.Count > 1)
					UIManager.Instance.PopIn ("POPUP_FRIENDSBEATEN", true);
				else
					UIManager.Instance.PopIn ("POPUP_FRIENDBEATEN", true);
			} else {
				UIManager.Instance.PopIn ("POPUP_NEWHIGHSCORE", true);
			}
		}
		CheckCannon (sessionScore);
		starterPackRandom = UnityEngine.Random.Range (0f, 1f);
		coinDoublerRandom = UnityEngine.Random.Range (0f, 1f);
		testCharacterRandom = UnityEngine.Random.Range (0f, 1f);
		
		// The test lasts while the tested character stays selected. Plays 1 and 2 count up. On the
		// third, a still-locked character is swapped back to the one selected before, raising the
		// count to 3. The next play ends the test.
		if (isTestingCharacter) {
			if (testCharacterId != GameManager.Instance.GetSelectedCharacter (false).id)
				isTestingCharacter = false;
			else {
				if (testCharacterPlayCount < 2)
					testCharacterPlayCount++;
				else if (testCharacterPlayCount >= 2 && testCharacterPlayCount < 3 && !GameManager.Instance.GetCharacter (testCharacterId).isUnlocked) {
					GameManager.Instance.SelectCharacter (preTestCharacterId, false);
					testCharacterPlayCount++;
				} else {
					isTestingCharacter = false;
				}
			}
		} else {
			// With specialOfferSessionCount 3, sessions 3, 6, 9 qualify, at most once per session.
			// No score popup may show, and at least 3 characters must be locked. The modulo needs
			// a nonzero specialOfferSessionCount.
			if (sessionCount % specialOfferSessionCount == 0 && !hasOfferedSpecialThisSession && !showedPopup && GameManager.Instance.CharactersLeftToUnlock (false) >= 3) {
				UIManager.Instance.PopIn ("POPUP_SPECIALOFFER", true);
				hasOfferedSpecialThisSession = true;
			}
		}
	}

	//ENDSCREEN
	public List<string> GetEndscreenEntries (int amount, int maxHeight) {
		// Refreshed first because EntryRequirementsMet reads it for the mystery box and free coins
		// checks.
		coinsLeftToEgg = GameManager.Instance.GetCoins () - regularEggCost;
		List<EndscreenEntry> possibleEntries = new List<EndscreenEntry> ();
		for (int i = 0; i < endscreenEntries.Count; i++) {
			// The returned entry can differ from the one asked for, e.g. TEST_CHARACTER may come
			// back as BUY_CHARACTER.
			EndscreenEntry entry = EntryRequirementsMet (endscreenEntries [i].entryID);
			if (entry != null)
				possibleEntries.Add (entry);
		}
		// OrderBy is stable, so among equal priorities the later configured entry is reached first
		// by the reverse loop.
		currentEndscreenEntries = possibleEntries.OrderBy (entry => entry.priority).ToList ();
		List<string> chosenEntries = new List<string> ();
		int entryHeight = 0;
		bool hasInteractable = false;
		for (int i = (currentEndscreenEntries.Count - 1); i >= 0; i--) {
			if (entryHeight + currentEndscreenEntries [i].slotSize <= maxHeight) {
				bool isInteractable = currentEndscreenEntries [i].interactable; 
				// Non-interactable entries always pass; an interactable one passes only if none
				// has been chosen yet.
				if ((isInteractable && !hasInteractable) || !isInteractable) {
					if (isInteractable)
						hasInteractable = true;
					chosenEntries.Add (currentEndscreenEntries [i].entryID);
					entryHeight += currentEndscreenEntries [i].slotSize;
				}
			}
			if (entryHeight >= amount) {
				return chosenEntries;
			}
		}
		return chosenEntries;
	}
	
	/// <summary>
	/// True at plays 3, 6, 9 for plays = 3; plays must be nonzero.
	/// </summary>
	bool IsEveryNthPlay (int plays) {
		return playCount % plays == 0;
	}

	/// <summary>
	/// Maps a requested ID to the ID to show, or returns null. The final ID is then looked up in
	/// endscreenEntries, so null also comes back when that ID is not configured. BUY_MYSTERY_BOX
	/// with no characters left falls through to the final else and returns null.
	/// </summary>
	public EndscreenEntry EntryRequirementsMet (string entryId) {
		DateTime currentTime = DateTime.UtcNow;
		if (entryId == "BUY_MYSTERY_BOX" && GameManager.Instance.AnyCharactersLeftToUnlock (false)) {
				                     //If coins are enough for Egg
			if (coinsLeftToEgg >= 0) {
				entryId = "BUY_MYSTERY_BOX";
			} else {
				entryId = "COINS_LEFT_TO_COLLECT";
			}
		} else if (entryId == "FREE_COINS") {
			bool isAvailable = AdManager.Instance.IsRewardedVideoAvailable ();
			bool nextVideoAvailable = nextVideoToWatch <= currentTime;
			if (isAvailable) {
				if (nextVideoAvailable) {
					entryId = "FREE_COINS";
				} else {
					//if player is within 1 video away from Mystery Box then show CFTC even if video is not ready
					if (coinsLeftToEgg >= -videoReward * coinMultiplier && coinsLeftToEgg < 0) {
						entryId = "FREE_COINS";
					}else
						return null;
				}
			} else {
				return null;
			}
		} else if (entryId == "RATE_GAME") {
			// hasRatedGameVersion is cleared by LoadProgress when the app version rises, so rating
			// is asked again per version.
			if (!hasRatedGameVersion && IsEveryNthPlay (3) && sessionCount > 1) {
				entryId = "RATE_GAME";
			} else {
				return null;
			}
		} else if (entryId == "FREE_GIFT") {
			// This entry is never null: it becomes a countdown while the gift is pending.
			if (nextFreeGift <= currentTime) {
				entryId = "FREE_GIFT";
			} else if (nextFreeGift > currentTime) {
				entryId = "COUNTDOWN_FREE_GIFT";
			}
		} else if (entryId == "DAILY_GIFT") {
			if (IsDailyGiftAvailable ()) {
				entryId = "DAILY_GIFT";
			} else {
				return null;
			}
		} else if (entryId == "DAILY_MISSION") {
			if (MissionManager.Instance.HasActiveMission ()) {
				entryId = "DAILY_MISSION";
			} else {
				return null;
			}
		} else if (entryId == "LOGIN_WITH_FACEBOOK") {
			if (!hasLoggedInToFacebook && IsEveryNthPlay (3) && sessionCount > 1) {
				entryId = "LOGIN_WITH_FACEBOOK";
			} else {
				return null;
			}
		} else if (entryId == "FOLLOW_US") {
			if (!hasFollowedUs && sessionCount > 1 && IsEveryNthPlay (4) && sessionCount >1) {
				entryId = "FOLLOW_US";
			} else {
				return null;
			}
		} else if (entryId == "INVITE_FRIENDS") {
			// sessionCount >= 3 already implies the later sessionCount > 1.
			if (sessionCount >= 3 && !hasInvitedFriends && IsEveryNthPlay (3) && sessionCount >1 && GameManager.Instance.IsAnyInviteServiceAvailable ()) {
				entryId = "INVITE_FRIENDS";
			} else {
				return null;
			}
		} else if (entryId == "STARTER_PACK") {
			if (IsStarterPackAvailable () && starterPackRandom > 0.75f) {
				entryId = "STARTER_PACK";
			} else {
				return null;
			}
		} else if (entryId == "COIN_DOUBLER") {
			// Hidden once the multiplier reaches 2.
			if (coinMultiplier < 2 && coinDoublerRandom > 0.75f) {
				entryId = "COIN_DOUBLER";
			} else {
				return null;
			}
		} else if (entryId == "TEST_CHARACTER") {
			if (!isTestingCharacter && GameManager.Instance.AnyCharactersLeftToUnlock (false) && testCharacterPlayCount == 0 && sessionCount > 2 && testCharacterRandom < 0.1f) {
				entryId = "TEST_CHARACTER";
			} else if (isTestingCharacter && !GameManager.Instance.GetCharacter (testCharacterId).isUnlocked) {
				entryId = "BUY_CHARACTER";
			} else {
				return null;
			}
		}
		
		
		else {
			return null;
		}
		
		
		
		// The first configured entry with the final ID wins.
		for (int i = 0; i < endscreenEntries.Count; i++) {
			if (endscreenEntries [i].entryID == entryId)
				return endscreenEntries [i];
		}
		
		
		return null;
	}
	
	public int GetPlayCount () {
		return playCount;
	}
	public bool HasLoggedInToFacebook () {
		return hasLoggedInToFacebook;
	}
	public int GetCoinsLeftToPrize () {
		return coinsLeftToEgg;
	}
	public string GetTestCharacterId () {
		return testCharacterId;
	}
	/// <summary>
	/// Negative once the gift is due.
	/// </summary>
	public TimeSpan GetTimeToNextGift () {
		return nextFreeGift - DateTime.UtcNow;
	}
	/// <summary>
	/// TimeSpan.Days truncates, so a start 2.5 days ago gives 2 + 1 = 3. The floor of 1 covers a
	/// start date in the future.
	/// </summary>
	public int GetDaysInRowReturned () {
		int amount = (DateTime.UtcNow - dailyRewardStartDate).Days + 1;
		if (amount < 1)
			amount = 1;
		return amount;
	}
	/// <summary>
	/// Only the UTC day of year is compared, not year or hour. When nextDailyGift is day 100 at
	/// 10:00, the gift is available from 00:00 on day 100. At least two whole days past
	/// nextDailyGift restarts the streak. That branch persists dailyRewardStartDate through its
	/// setter but changes nextDailyGift only in memory. The first play of the first session blocks
	/// only the same-day case.
	/// </summary>
	public bool IsDailyGiftAvailable () {
		if (freeGiftsRecieved == 0)	//Player should get free gift before anything else
			return false;
		DateTime currentTime = DateTime.UtcNow;
		bool longSinceReset = (currentTime - nextDailyGift).Days > 1;
		bool breakTutorial = playCount < 2 && sessionCount == 1;
		if (currentTime.DayOfYear == nextDailyGift.DayOfYear && !breakTutorial)
			return true;
		else if (longSinceReset) {
			dailyRewardStartDate = currentTime;
			nextDailyGift = currentTime;
			return true;
		} else {
			return false;
		}
	}
	public DateTime GetNextFreeGift () {
		return nextFreeGift;
	}
	public DateTime GetNextDailyGift () {
		return nextDailyGift;
	}
	public DateTime GetStarterPackEndTime () {
		return startPackEndTime;
	}
	public bool IsStarterPackAvailable () {
		// startPackEndTime is loaded and saved back in LoadProgress; the pack is offered until
		// then unless bought.
		bool hasntBoughtPack = startPackEndTime > DateTime.UtcNow && !starterPackBought;
		bool hasPlayedSomeBefore = GetPlayCount () > 2 || sessionCount > 1;
		return hasntBoughtPack && hasPlayedSomeBefore && GameManager.Instance.CharactersLeftToUnlock (false) >= 3 && coinMultiplier <= 1;
	}
	public bool IsNextDailyGiftSpecial () {
		for (int i = 0; i < dailyRewardCharacters.Count; i++) {
			if (GetDaysInRowReturned () + 1 == dailyRewardCharacters [i].day)
				return true;
		}
		return false;
	}
	public void DailyGiftRecieved () {
		// One day ahead, which with the day-of-year check makes the gift available any time on the
		// next UTC calendar day.
		nextDailyGift = DateTime.UtcNow.AddDays (1);
		nextDailyGift = CloudManager.Instance.Save (nextDailyGift, "monetization=nextDailyGift", true);
		PushManager.Instance.SetupPushNotes();
	}
	public void FreeGiftRecieved () {
		// Incremented before scheduling, so the wait uses the new count. With 30 and 360, gift 1
		// waits 30 minutes, gift 5 waits 150, and from gift 12 on the wait stays at 360.
		freeGiftsRecieved++;
		nextFreeGift = DateTime.UtcNow.AddMinutes (GetMinutesToNextGift ());
		nextFreeGift = CloudManager.Instance.Save (nextFreeGift, "monetization=nextFreeGift", true);
		PushManager.Instance.SetupPushNotes();
	}
	public void CheckCannon (int scoreReached) {
		cannon.justIncreasedRange = false;
		// Example: range 0, increase 25, target 5. Five sessions scoring at least 25 make the
		// range 25, and they need not be in a row. After that, scores of at least 50 count.
		if (scoreReached >= cannon.cannonRange + cannonRangeIncrease) {
			cannon.increasesEarned ++;
			if (cannon.increasesEarned - cannon.increasesUsed >= cannonTargetReachToIncrement) {
				cannon.cannonRange += cannonRangeIncrease;
				cannon.increasesUsed = cannon.increasesEarned;
				cannon.justIncreasedRange = true;
				cannon.cannonRange = CloudManager.Instance.Save (cannon.cannonRange, "monetization=cannonRange", true);
				cannon.increasesUsed = CloudManager.Instance.Save (cannon.increasesUsed, "monetization=increasesUsed", true);
			}
			cannon.increasesEarned = CloudManager.Instance.Save (cannon.increasesEarned, "monetization=increasesEarned", true);
		}
	}
	public void UsedCannon () {
		cannon.hasUsedCannon = CloudManager.Instance.Save (true, "monetization=hasUsedCannon", true);
	}
	public Cannon GetCannon () {
		return cannon;
	}
	public int GetFreeGiftsRecieved () {
		return freeGiftsRecieved;
	}
	public int GetMinutesToNextGift () {
		// 0 while no gift has been received, so the first gift has no wait.
		return Mathf.Clamp (timeBetweenFreeGifts * freeGiftsRecieved, 0, timeBetweenFreeGiftsMax);
	}
	
	public void SelectEgg (EggSlot egg) {
		selectedEgg = egg;
	}
	public EggSlot GetSelectedEgg () {
		return selectedEgg;
	}
	public void HatchEgg (EggSlot egg) {
		// Setting hatched = bought and used = earned makes the slot show no pending egg or skipped
		// time.
		egg.eggType = EggType.empty;
		egg.skipMinutesUsed = egg.skipMinutesEarned;
		egg.eggsHatched = egg.eggsBought;
		SaveEggData (egg);
		PushManager.Instance.SetupPushNotes();
		CloudManager.Instance.SaveToDisk ();
	}
	public int GetEggsActive (bool onlyGoldEggs) {
		int amount = 0;
		for (int i = 0; i < eggSlots.Length; i++) {
			if (onlyGoldEggs && eggSlots [i].eggType == EggType.golden) {
				amount ++;
			} else if (!onlyGoldEggs) {
				if (eggSlots [i].eggType == EggType.golden || eggSlots [i].eggType == EggType.regular)
					amount ++;
			}
		}
		return amount;
	}
	public int GetEggsPurchased () {
		int amount = 0;
		for (int i = 0; i < eggSlots.Length; i++) {
			amount += eggSlots [i].eggsBought;
		}
		return amount;
	}
	public int GetEggsHatched () {
		int amount = 0;
		for (int i = 0; i < eggSlots.Length; i++) {
			amount += eggSlots [i].eggsHatched;
		}
		return amount;
	}
	public bool ShouldRemindToBuyEgg () {
		if (hasRemindedThisSession)
			return false;
		// Golden eggs already waiting are subtracted. Example: 4 locked characters and 2 golden
		// eggs leave 2, so the check passes.
		bool hasUnlockables = GameManager.Instance.CharactersLeftToUnlock (false) - GetEggsActive (true) > 0;
		bool hasCoinsForEgg = GameManager.Instance.GetCoins() >= regularEggCost;
		bool tutorialDone = tutorialState == TutorialState.disabled;
		bool hasSpaceForEgg = GetEggsActive (false) < eggSlots.Length;
		
		// Each call meeting all conditions counts one play; the third such call returns true, then
		// the session flag blocks further reminders.
		if (hasCoinsForEgg && tutorialDone && hasUnlockables && hasSpaceForEgg)
			playsWithoutBuyingEgg ++;
		
		bool shouldRemind = hasUnlockables && hasCoinsForEgg && tutorialDone && hasSpaceForEgg && playsWithoutBuyingEgg >= 3;
		if (shouldRemind)
			hasRemindedThisSession = true;

		return shouldRemind;
	}
	public void ResetEggReminder () {
		playsWithoutBuyingEgg = 0;
	}
	public void BuySelectedEgg (EggType boughtType, bool findEmptySlot) {
		// If no slot is empty, selectedEgg keeps its earlier value, so either an empty slot or a
		// prior SelectEgg is required to avoid a null selectedEgg.
		if (findEmptySlot) {
			for (int i = 0; i < eggSlots.Length; i++) {
				if (eggSlots [i].eggType == EggType.empty) {
					selectedEgg = eggSlots [i];
					break;
				}
			}
		}
		selectedEgg.eggType = boughtType;
		selectedEgg.skipMinutesUsed = selectedEgg.skipMinutesEarned;
		// Must run before the increment so bought minus hatched becomes exactly 1.
		selectedEgg.eggsHatched = selectedEgg.eggsBought;
		selectedEgg.eggsBought++;
		selectedEgg.justPurchased = true;
		selectedEgg.purchaseTime = DateTime.UtcNow;
		SaveEggData (selectedEgg);
		PushManager.Instance.SetupPushNotes();
		AnalyticsManager.Instance.BoughtEgg (boughtType);
		ResetEggReminder ();

		CloudManager.Instance.SaveToDisk ();
	}
	public void SkippedWaitTime (EggSlot egg) {
		// Each skip adds eggVideoSkipTime minutes to earned; used catches up only on purchase or
		// hatch.
		egg.skipMinutesEarned += eggVideoSkipTime;
		SaveEggData (egg);
		PushManager.Instance.SetupPushNotes();
		AnalyticsManager.Instance.SkippedHatchTime (egg.eggType);
		CloudManager.Instance.SaveToDisk ();
	}
	public void SaveEggData (EggSlot egg) {
		// egg must be one of the objects from GetEggs; any other object is written under slot 0's
		// keys.
		int index = 0;
		
		for (int i = 0; i < eggSlots.Length; i++) {
			if (egg == eggSlots [i]) {
				index = i;
				break;
			}
		}
		
		// The type round-trips as its name through Save; an empty result maps to empty.
		string eggType = CloudManager.Instance.Save (egg.eggType.ToString (), "monetization=egg" + index + "eggType", true);
		if (!string.IsNullOrEmpty(eggType))
			egg.eggType = (EggType) Enum.Parse (typeof(EggType), eggType);
		else
			egg.eggType = EggType.empty;
		egg.purchaseTime = CloudManager.Instance.Save (egg.purchaseTime, "monetization=egg" + index + "purchaseTime", true);
		egg.eggsBought = CloudManager.Instance.Save (egg.eggsBought, "monetization=egg" + index + "eggsBought", true);
		egg.eggsHatched = CloudManager.Instance.Save (egg.eggsHatched, "monetization=egg" + index + "eggsHatched", true);
		egg.skipMinutesEarned = CloudManager.Instance.Save (egg.skipMinutesEarned, "monetization=egg" + index + "skipMinutesEarned", true);
		egg.skipMinutesUsed = CloudManager.Instance.Save (egg.skipMinutesUsed, "monetization=egg" + index + "skipMinutesUsed", true);
	}
	public EggSlot[] GetEggs () {
		return eggSlots;
	}
	public void VideoWatched () {
		// EntryRequirementsMet treats FREE_COINS as ready again once this time passes.
		nextVideoToWatch = DateTime.UtcNow.AddMinutes (timeBetweenVideos);
		CloudManager.Instance.Save (nextVideoToWatch, "monetization=nextVideoToWatch", false);
		AnalyticsManager.Instance.WatchedFreeCoinsVideo ();
	}
	public void RatedGame () {
		hasRatedGameVersion = true;
	    CloudManager.Instance.Save (hasRatedGameVersion, "monetization=hasRatedGameVersion", true);
	}
	public void LoggedInToFacebook () {
		hasLoggedInToFacebook = true;
		CloudManager.Instance.Save (hasLoggedInToFacebook, "monetization=hasLoggedInToFacebook", false);
		AnalyticsManager.Instance.LoggedInWithFacebook ();
	}
	public void FollowedUs () {
		hasFollowedUs = true;
		CloudManager.Instance.Save (hasFollowedUs, "monetization=hasFollowedUs", true);
	}
	public void InvitedFriends () {
		hasInvitedFriends = true;
		CloudManager.Instance.Save (hasInvitedFriends, "monetization=hasInvitedFriends", true);
	}
	public void TestingCharacter (string characterId) {
		// Stored so SessionEnded can restore this character when the test runs out unbought.
		preTestCharacterId = GameManager.Instance.GetSelectedCharacter (true).id;
		isTestingCharacter = true;
		testCharacterId = characterId;
		testCharacterPlayCount = 0;
	}
	public int GetTestsLeft () {
		// After BuyTestCharacter this gives 3 - 10 = -7.
		return 3 - testCharacterPlayCount;
	}
	public void BuyTestCharacter () {
		GameManager.Instance.UnlockCharacter (testCharacterId, true);
		GameManager.Instance.SelectCharacter (testCharacterId, false);
		isTestingCharacter = false;
		// 10 keeps the TEST_CHARACTER offer, which needs 0, from showing again until the field is
		// reset.
		testCharacterPlayCount = 10;
		AnalyticsManager.Instance.BoughtCharacter (testCharacterId, true);
	}
	
	void SetGameVersionPlayed () { 
		try {
			// Versions are compared as floats: "1.10" parses as 1.1, which is lower than 1.9. A
			// value such as "1.2.3" fails and becomes 1.
			latestGameVersionPlayed = float.Parse (Application.version);
		} catch (Exception ex) {
			Debug.LogException (ex);
			latestGameVersionPlayed = 1f;
		}
	}
	
	/// <summary>
	/// reload = false is the start-of-session load: it counts a session, checks for an app update
	/// and resets per-session state. reload = true only refreshes saved values.
	/// </summary>
	public void LoadProgress (bool reload) {
		coinMultiplier = CloudManager.Instance.LoadFloat ("monetization=coinMultiplier", true);
		if(coinMultiplier < 1) coinMultiplier = 1;       
		if (!reload) {
			latestGameVersionPlayed = CloudManager.Instance.LoadFloat ("monetization=latestGameVersionPlayed", true);
			// A stored 0 is treated as no version recorded yet.
			if (latestGameVersionPlayed == 0)
				SetGameVersionPlayed ();
			sessionCount = CloudManager.Instance.LoadInt ("monetization=sessionCount", true);
			sessionCount++;
		}
		dailyRewardStartDate = CloudManager.Instance.LoadDateTime ("monetization=dailyRewardStartDate", DateTime.UtcNow, true);
		totalCollectedScore = CloudManager.Instance.LoadInt ("monetization=totalCollectedScore", true);
		collectedScore = CloudManager.Instance.LoadInt ("monetization=collectedScore", true);
		// Loaded after collectedScore so the stored last score replaces the one the collectedScore
		// setter just shifted in.
		lastCollectedScore = CloudManager.Instance.LoadInt ("monetization=lastCollectedScore", true);
		goalStep = CloudManager.Instance.LoadInt ("monetization=goalStep", true);
		// goalStep starts at 1.
		if (goalStep < 1)
			goalStep = 1;
		freeGiftsRecieved = CloudManager.Instance.LoadInt ("monetization=freeGiftsRecieved", true);

		coinsLeftToEgg = GameManager.Instance.GetCoins () - regularEggCost;
		
		nextFreeGift = CloudManager.Instance.LoadDateTime ("monetization=nextFreeGift", DateTime.UtcNow, true);
		nextDailyGift = CloudManager.Instance.LoadDateTime ("monetization=nextDailyGift", DateTime.UtcNow.AddMinutes(5), true);
		nextVideoToWatch = CloudManager.Instance.LoadDateTime ("monetization=nextVideoToWatch", DateTime.UtcNow.AddMinutes(3), false);
		startPackEndTime = CloudManager.Instance.LoadDateTime ("monetization=startPackEndTime", DateTime.UtcNow.AddDays (1), true);
		// Saved straight back so the starter pack end time stays stored and is read on later
		// loads.
		startPackEndTime = CloudManager.Instance.Save (startPackEndTime, "monetization=startPackEndTime", true);
		
		starterPackBought = CloudManager.Instance.LoadBool ("monetization=starterPackBought", true);
		payingUser = CloudManager.Instance.LoadBool ("monetization=payingUser", true);
		
		cannon.cannonRange = CloudManager.Instance.LoadInt ("monetization=cannonRange", true);
		cannon.increasesEarned = CloudManager.Instance.LoadInt ("monetization=increasesEarned", true);
		cannon.increasesUsed = CloudManager.Instance.LoadInt ("monetization=increasesUsed", true);
		cannon.hasUsedCannon = CloudManager.Instance.LoadBool ("monetization=hasUsedCannon", true);
		
		
		for (int i = 0; i < eggSlots.Length; i++) {
			
			string eggType = CloudManager.Instance.LoadString ("monetization=egg" + i + "eggType", true);
			if (!string.IsNullOrEmpty (eggType))
				eggSlots [i].eggType = (EggType) Enum.Parse (typeof(EggType), eggType);
			else
				eggSlots [i].eggType = EggType.empty;
			
			eggSlots [i].purchaseTime = CloudManager.Instance.LoadDateTime ("monetization=egg" + i + "purchaseTime", DateTime.UtcNow, true);
			eggSlots [i].eggsBought = CloudManager.Instance.LoadInt ("monetization=egg" + i + "eggsBought", true);
			eggSlots [i].eggsHatched = CloudManager.Instance.LoadInt ("monetization=egg" + i + "eggsHatched", true);
			eggSlots [i].skipMinutesEarned = CloudManager.Instance.LoadInt ("monetization=egg" + i + "skipMinutesEarned", true);
			eggSlots [i].skipMinutesUsed = CloudManager.Instance.LoadInt ("monetization=egg" + i + "skipMinutesUsed", true);
		}
		// A version that does not parse as a float counts as 1, as in SetGameVersionPlayed.
		float gameVersion;
		if (!float.TryParse (Application.version, out gameVersion))
			gameVersion = 1f;
		hasRatedGameVersion = CloudManager.Instance.LoadBool ("monetization=hasRatedGameVersion", true);
		// The rate and invite prompts re-enable only on a real session start after the app version
		// rose.
		if (latestGameVersionPlayed < gameVersion && !reload) {
			hasRatedGameVersion = false;
			CloudManager.Instance.ForceSave (hasRatedGameVersion, "monetization=hasRatedGameVersion", true);
		}
		hasInvitedFriends = CloudManager.Instance.LoadBool ("monetization=hasInvitedFriends", true);
		if (latestGameVersionPlayed < gameVersion && !reload) {
			hasInvitedFriends = false;
			CloudManager.Instance.ForceSave (hasInvitedFriends, "monetization=hasInvitedFriends", true);
		}
		hasFollowedUs = CloudManager.Instance.LoadBool ("monetization=hasFollowedUs", true);
		if (!reload) {
			playCount = 0;
			isTestingCharacter = false;
			hasOfferedSpecialThisSession = false;
			hasLoggedInToFacebook = CloudManager.Instance.LoadBool ("monetization=hasLoggedInToFacebook", false);
			// Must come before SetGameVersionPlayed, which overwrites the stored version this
			// compares against.
			if (latestGameVersionPlayed < gameVersion)
				gameWasUpdated = true;
			else 
				gameWasUpdated = false;
			SetGameVersionPlayed ();
		}
	}

}
