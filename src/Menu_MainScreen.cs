/*
 * Decides which offer entries ("alternatives") the main menu shows in its vertical column,
 * animates them in one at a time, and points tutorial pointer animators at the button the current
 * tutorial step expects. Setup runs on each entry to the screen: it toggles the share button,
 * refreshes the entries (from scratch, with an interstitial, when the play count has changed),
 * loads the selected character model and places the pointers. Tick then staggers each entry's
 * "Active" animator flag, slides the column toward the offset RefreshAlternatives computed, and
 * keeps the visible pointer on its target. Button handlers, the Facebook login callback and game
 * events call RefreshAlternatives again without a clean refresh, so only changed entries animate.
 * Initialize has to run before Setup, because RefreshAlternatives uses the offsetTransform and
 * menuAnimator it caches.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;

public class Menu_MainScreen : Menu {
	/// <summary>
	/// Seconds between one entry getting its "Active" flag and the next; RefreshAlternatives also
	/// restarts the countdown with it whenever it switches an entry on.
	/// </summary>
	public  float            timeBetweenAlternatives = 0.2f;

	// Setup
	public  Menu_MainScreen_Alternative[] alternatives;
	public  VerticalLayoutGroup grid;
	public  ShareGifPlayback playback;
	public  Animator         forceClick;
	public  Animator         forceClickFullScreen;
	public  GameObject       tryAnother;
	public  GameObject       charactersButtonRoot;
	public  Transform        eggTutorialButton;
	public  GameObject[]     eggTutorialDisableButtons;
	public  Transform        eggBuyButton;
	public  TextMeshProUGUI  eggTutorialLabel;

	// Animations
	private Animator         menuAnimator;
	/// <summary>
	/// Transform the visible pointer is snapped to on every Tick; only Setup's tutorial branches
	/// assign it, and it keeps its old value otherwise.
	/// </summary>
	private Transform        forceClickFollowTarget;

	// Cached
	private int              lastPlayCount;
	/// <summary>
	/// RectTransform of the grid, moved toward alternativesAnchorTarget by Tick or snapped there by
	/// an instant refresh.
	/// </summary>
	private RectTransform    offsetTransform;
	public  RectTransform    achievementsButton;
	public  RectTransform    shareButton;
	/// <summary>
	/// Stagger countdown: positive while entries may still be waiting to animate in, set to 0 once
	/// none are left.
	/// </summary>
	private float            moveInTimer;
	/// <summary>
	/// Column offset computed by RefreshAlternatives from the heights of the active entries.
	/// </summary>
	private Vector2          alternativesAnchorTarget;

	// Selected Character
	private GameManager.Character          selectedCharacter;
	private GameObject                     selectedCharacterObject;
	private ResourceManager.ResourceObject selectedCharacterResource;
	/// <summary>
	/// Persisted under "playerSettings=hasVisitedCharacterMenu"; the tryAnother prompt shows only
	/// while it is false.
	/// </summary>
	private bool                           hasVisitedCharacterMenu;

	// Other
	private bool hasCheckedNoodleNews;







	// ------------------------------------------ SETUP ---------------------------------------------

	public override void Initialize () {
		base.Initialize();

		grid.enabled                  = true;
		offsetTransform               = grid.GetComponent<RectTransform>();
		menuAnimator                  = GetComponent<Animator>();
		// Defaults to false, so a player with no saved value sees the prompt.
		hasVisitedCharacterMenu       = CloudManager.Instance.LoadBool("playerSettings=hasVisitedCharacterMenu", false);
	}


	private void Start () {
		// Both subscriptions lead back into this screen: login triggers a non-clean refresh, and
		// game events go through OnGameEvent.
		FacebookManager.Instance.onLoggedIn += OnLoggedInWithFacebook;
		Messenger.AddListener<GameEvent>("Game Event", OnGameEvent);
	}


	public override void Setup() {
		base.Setup();

		// Share disabled
		bool disabled = GameManager.Instance.disableRecording || Recorder.Instance.IsRecordingEmpty();
		shareButton.gameObject.SetActive(!disabled);
		if(disabled) {
			achievementsButton.anchoredPosition = shareButton.anchoredPosition;
		}
		else {
			achievementsButton.anchoredPosition = Vector2.zero;
		}

		playback.Setup();		

		// A cached count of 0 (its value before any Setup) or a changed count rebuilds the list
		// from scratch with instant animations and shows an interstitial. For example, with a
		// cached 5 and a current 5, only the differences are applied and no ad is shown.
		if(lastPlayCount == 0 || lastPlayCount != MonetizationManager.Instance.GetPlayCount()) {
			RefreshAlternatives(true, true);
			AdManager.Instance.ShowInterstitial("main-screen");
		}
		else {
			RefreshAlternatives(false, true);
		}

		lastPlayCount = MonetizationManager.Instance.GetPlayCount();


		// Overrides the delay RefreshAlternatives set, so the first entry animates in 0.05 s after
		// Setup; Tick chains the rest at timeBetweenAlternatives.
		moveInTimer   = 0.05f;
		// Prompt to try another character: shown only before the character menu has been visited
		// and when more than 3 characters are unlocked.
		tryAnother.SetActive(!hasVisitedCharacterMenu && GameManager.Instance.GetCharactersUnlockedCount() > 3);

		SetSelectedCharacter();



		// Tutorial fixes
		MonetizationManager.TutorialState tutorialState = MonetizationManager.Instance.tutorialState;
		// Reset to the non-tutorial layout first; the egg-step branch below hides the listed
		// buttons again and shows the dedicated egg button.
		eggTutorialButton.gameObject.SetActive(false);
		for(int i = 0;i < eggTutorialDisableButtons.Length;i++) {
			eggTutorialDisableButtons[i].SetActive(true);
		}


		if(tutorialState != MonetizationManager.TutorialState.disabled) {
			// Both egg steps use the full-screen pointer on eggTutorialButton; only the label
			// differs between buying and hatching.
			bool isEggTutorialStep = tutorialState == MonetizationManager.TutorialState.buyFirstEgg ||
									 tutorialState == MonetizationManager.TutorialState.hatchFirstEgg;

			if(isEggTutorialStep) {
				forceClickFullScreen.gameObject.SetActive(true);
				forceClick          .gameObject.SetActive(false);
				for(int i = 0;i < eggTutorialDisableButtons.Length;i++) {
					eggTutorialDisableButtons[i].SetActive(false);
				}
				eggTutorialButton.gameObject.SetActive(true);

				if(tutorialState == MonetizationManager.TutorialState.buyFirstEgg) {
					eggTutorialLabel.text = Language.Get("TUTORIAL_FREE");
				}
				else {
					eggTutorialLabel.text = Language.Get("ALTERNATIVES_EGGS_HATCH");
				}

				forceClickFullScreen.transform.position = eggTutorialButton.position;
				forceClickFollowTarget = eggTutorialButton;
			}
			else if(tutorialState == MonetizationManager.TutorialState.getFreeGift) {
				forceClick         .gameObject.SetActive(true);
				forceClickFullScreen.gameObject.SetActive(false);

				// The search stops at the first entry with id "FREE_GIFT"; the pointer targets it
				// only if the last refresh left it active, otherwise the pointer is hidden.
				for(int i = 0;i < alternatives.Length;i++) {
					if(alternatives[i].id == "FREE_GIFT") {
						if(alternatives[i].gameObject.activeSelf) {
							forceClick.transform.position = alternatives[i].transform.position;
							forceClickFollowTarget        = alternatives[i].transform;
						}
						else {
							forceClick.gameObject.SetActive(false);
						}
						break;
					}
				}
			}
			else if(tutorialState == MonetizationManager.TutorialState.buySecondEgg) {
				forceClick          .gameObject.SetActive(false);
				forceClickFullScreen.gameObject.SetActive(true);

				// The second egg purchase points at the regular egg buy button and leaves the
				// other buttons enabled.
				forceClickFullScreen.transform.position = eggBuyButton.position;
				forceClickFollowTarget = eggBuyButton;
			}
		}
		else {
			// With the tutorial disabled, both pointers are hidden and forceClickFollowTarget is
			// not touched.
			forceClick         .gameObject.SetActive(false);
			forceClickFullScreen.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Runs every frame while this menu is current; the entry stagger, the column slide and pointer
	/// following pause while gameplay is in the playing state.
	/// </summary>
	public override void Tick() {
		base.Tick();


		// Check if currently playing
		bool playing = GameplayManager.Instance.GetState() == GameplayState.playing;

		// NOODLENEWS
		if(!isInTransition()) {
			// Noodle news is tried once each time the screen settles out of a transition; any
			// transition clears the flag, so the next arrival tries again.
			if(!hasCheckedNoodleNews) {
				AdManager.Instance.TryShowNoodleNews();
				hasCheckedNoodleNews = true;
			}
		}
		else {
			hasCheckedNoodleNews = false;
		}


		// Animate alternatives
		if(!playing) {
			// When the countdown expires, the first active, initialized entry whose "Active" flag
			// is still false gets it, and the countdown restarts. The early return skips the
			// slide, pointer follow and Escape check for that frame.
			if(moveInTimer > 0.0f) {
				moveInTimer -= Time.deltaTime;
				if(moveInTimer <= 0.0f) {
					for(int i = 0; i < alternatives.Length; i++) {
						if(alternatives[i].gameObject.activeSelf && alternatives[i].alternativeAnimator.isInitialized && alternatives[i].alternativeAnimator.GetBool("Active") == false) {
							alternatives[i].alternativeAnimator.SetBool("Active", true);
							moveInTimer = timeBetweenAlternatives;
							return;
						}
					}

					// No entry is waiting, so the stagger stops until a refresh or Setup restarts
					// it.
					moveInTimer = 0.0f;
				}
			}

			// Slides at 1000 UI units per second, e.g. about 16.7 units per frame at 60 fps.
			offsetTransform.anchoredPosition = Vector2.MoveTowards(offsetTransform.anchoredPosition, alternativesAnchorTarget, Time.deltaTime * 1000.0f);
			
			// The pointer is re-snapped every frame because the column, and with it the target,
			// keeps moving.
			if(forceClick.gameObject.activeSelf && forceClickFollowTarget) {
				forceClick.transform.position = forceClickFollowTarget.transform.position;
			}
			else if(forceClickFullScreen.gameObject.activeSelf && forceClickFollowTarget) {
				forceClickFullScreen.transform.position = forceClickFollowTarget.transform.position;
			}
		}


		// Escape quits the app only when no popup is open, so with a popup open the key press does
		// not quit.
		if(Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsAnyPopupActive()) {
			Application.Quit();
		}
	}







	// ----------------------------------------- BUTTONS --------------------------------------------

	public void OnClickPlay() {
		// The restart state is set before the play screen is pushed in; the tutorial pointer is
		// dismissed last.
		GameplayManager.Instance.SetState(GameplayState.restart);
		UIManager.Instance.PushOut();
		UIManager.Instance.PushIn("MENU_PLAYSCREEN");
		DisableTutorial();
	}


	public void OnClickCharacters() {
		PushOut();
		UIManager.Instance.PushIn("MENU_CHARACTERS");

		// Saved only on the first visit; later clicks skip the save.
		if(hasVisitedCharacterMenu == false) {
			hasVisitedCharacterMenu = true;
			CloudManager.Instance.Save(true, "playerSettings=hasVisitedCharacterMenu", false);
		}
	}


	public void OnClickAchievements() {
		UIManager.Instance.PopIn("POPUP_ACHIEVEMENTS");
	}


	public void OnClickLeaderboard () {
		UIManager.Instance.PopIn("POPUP_LEADERBOARD");
	}


	public void OnClickShare () {
		UIManager.Instance.PopIn("POPUP_SHAREGIF");
	}


	public void OnClickedTutorialButton () {
		MonetizationManager.TutorialState tutorialState = MonetizationManager.Instance.tutorialState;

		// Both egg tutorial steps select the first egg GetEggs returns; other tutorial states make
		// this click do nothing.
		if(tutorialState == MonetizationManager.TutorialState.buyFirstEgg) {
			MonetizationManager.Instance.SelectEgg(MonetizationManager.Instance.GetEggs()[0]);
			UIManager.Instance.PushOut();
			UIManager.Instance.PopIn("POPUP_BUYEGG");
			DisableTutorial();
		}
		else if(tutorialState == MonetizationManager.TutorialState.hatchFirstEgg) {
			MonetizationManager.Instance.SelectEgg(MonetizationManager.Instance.GetEggs()[0]);
			UIManager.Instance.PushIn("MENU_HATCHEGG");
			DisableTutorial();
		}
	}

	public void FreeCoins () {
		AdManager.Instance.ShowRewardedVideo(FreeCoinsVideoWatched);
	}


	public void FreeCoinsVideoWatched (AdManager.AdResult result) {
		// Coins are granted and the entries refreshed only on a successful ad result; any other
		// result changes nothing.
		if(result == AdManager.AdResult.success) {
			GameManager.Instance.ChangeCoins(MonetizationManager.Instance.videoReward, true, Vector2.zero, 400.0f, true);
			MonetizationManager.Instance.VideoWatched();
			RefreshAlternatives(cleanRefresh:false, instantAnimations:false);
		}
	}


	public void FreeGift () {
		DisableTutorial();
		PushOut();
		UIManager.Instance.PushIn("MENU_FREEGIFT");
	}

	public void DailyGift () {
		PushOut();
		UIManager.Instance.PopIn("POPUP_DAILYGIFT");
	}

	public void StarterPack () {
		UIManager.Instance.PopIn("POPUP_STARTERPACK");
	}


	public void CoinDoubler () {
		PushOut();
		UIManager.Instance.PopIn("POPUP_COINDOUBLER");
	}


	public void RateGame () {
		NPBinding.Utility.RateMyApp.LocalizeReviewPrompt(Language.Get("RATE_TITLE"), Language.Get("RATE_MESSAGE"), Language.Get("RATE_YES"), Language.Get("RATE_LATER"), Language.Get("RATE_NO"));
		NPBinding.Utility.RateMyApp.AskForReviewNow();
		MonetizationManager.Instance.RatedGame();
		RefreshAlternatives(cleanRefresh:false, instantAnimations:false);
	}


	public void FollowUs () {
		PushOut();
		UIManager.Instance.PopIn("POPUP_FOLLOWUS");
	}


	public void TestCharacter (string characterId) {
		MonetizationManager.Instance.TestingCharacter(characterId);
		GameManager.Instance.SelectCharacter(characterId, true);

		OnClickPlay();
	}


	public void BuyTestCharacter (int diamondCost, int extraCoins) {
		// The purchase goes ahead only if ChangeDiamonds returns true; then coins are added, the
		// test state is updated, entries are refreshed and the save is written to disk. Otherwise
		// the buy-diamonds popup opens.
		if(GameManager.Instance.ChangeDiamonds(-diamondCost, true, Vector2.zero)) {
			GameManager.Instance.ChangeCoins(extraCoins, true, Vector2.zero, 400.0f, true);

			MonetizationManager.Instance.BuyTestCharacter();
			RefreshAlternatives(cleanRefresh:false, instantAnimations:false);
			CloudManager.Instance.SaveToDisk();
		}
		else {
			UIManager.Instance.PopIn("POPUP_BUYDIAMONDS");
		}
	}


	public void LoginWithFacebook () {
		FacebookManager.Instance.Login();
	}


	public void InviteFriends () {
		PushOut();
		UIManager.Instance.PopIn("POPUP_INVITEFRIENDS");
	}








	// ------------------------------------- UTILITY METHODS ----------------------------------------

	public void RefreshAlternatives (bool cleanRefresh, bool instantAnimations) {
		// Check Eggs
		bool hasActiveEggs        = MonetizationManager.Instance.GetEggsActive(false) > 0;
		int  allActiveEggs        = MonetizationManager.Instance.GetEggsActive(true);
		bool hasCharactersForEggs = GameManager.Instance.CharactersLeftToUnlock(false) - allActiveEggs > 0;
		// showEggs also picks the GetEndscreenEntries arguments: (3, 3) without eggs and (1, 2)
		// with them. In that case the "EGGS" entry is shown whatever ids the list holds, e.g. 5
		// characters left and 3 eggs active give 5 - 3 = 2 > 0, so eggs are shown.
		bool showEggs = hasCharactersForEggs || hasActiveEggs;

		// Final
		List<string> entries = MonetizationManager.Instance.GetEndscreenEntries((showEggs == false) ? 3 : 1, (showEggs == false) ? 3 : 2);
		List<string> fallbackAlternatives = new List<string>(alternatives.Length);
		float yOffset = 0.0f;

		// Timers
		bool anyInteractable = false;
		// Clean refresh: every entry is hidden, then shown if its id is in entries. "EGGS" shows
		// when showEggs is set, but only if entries is non-empty, because that test sits inside
		// the loop over entries.
		if(cleanRefresh) {
			for(int i = 0; i < alternatives.Length; i++) {
				alternatives[i].gameObject.SetActive(false);

				for(int j = 0; j < entries.Count; j++) {
					if(entries[j] == alternatives[i].id || (alternatives[i].id == "EGGS" && showEggs)) {
						alternatives[i].gameObject.SetActive(true);
						moveInTimer = timeBetweenAlternatives;
					}
				}
			}
		}
		else {
			// Turn off old alternatives
			for(int i = 0; i < alternatives.Length; i++) {
				// Incremental refresh: only entries already active are checked, and those no
				// longer listed collect their non-empty fallback ids, then leave instantly or
				// through the animator.
				if(alternatives[i].gameObject.activeSelf) {
					bool stillIn = false;

					// Check te still in list
					for(int j = 0; j < entries.Count; j++) {
						if(entries[j] == alternatives[i].id || (alternatives[i].id == "EGGS" && showEggs)) {
							stillIn = true;
							break;
						}
					}

					// Remove if not in list
					if(stillIn == false) {
						// Add fall in chain
						for(int k = 0; k < alternatives[i].fallbackList.Count; k++) {
							if(!string.IsNullOrEmpty(alternatives[i].fallbackList[k])) {
								fallbackAlternatives.Add(alternatives[i].fallbackList[k]);
							}
						}

						if(instantAnimations) {
							alternatives[i].gameObject.SetActive(false);
						}
						else {
							alternatives[i].alternativeAnimator.SetBool("Active", false);
						}
					}
				}
			}

			// Turn on new
			for(int i = 0; i < entries.Count; i++) {
				// An entry is switched on here only if an entry just removed names it as a
				// fallback and it is in entries. For example, A removed with fallbacks [B, C] and
				// entries containing C switches C on.
				for(int j = 0; j < fallbackAlternatives.Count; j++) {
					if(fallbackAlternatives[j] == entries[i]) {
						for(int k = 0; k < alternatives.Length; k++) {
							if(alternatives[k].id == fallbackAlternatives[j]) {
								alternatives[k].gameObject.SetActive(true);
								moveInTimer = timeBetweenAlternatives;

								break;
							}
						}

						break;
					}
				}
			}
		}


		// Setup each
		for(int i = 0; i < alternatives.Length; i++) {
			// Entries leaving through the animator are still activeSelf here, so their heights
			// still count toward the offset.
			if(alternatives[i].gameObject.activeSelf) {
				// Adds up entry heights; for example entries of 100 and 120 give 220, times 0.45
				// is 99, the column's target height shift.
				yOffset += alternatives[i].yOffset;

				alternatives[i].Setup();
				if(alternatives[i].interactable) {
					anyInteractable = true;
				}
			}
		}

		// The menu animator's "Interactable" flag is true if at least one active entry is marked
		// interactable.
		menuAnimator.SetBool("Interactable", anyInteractable);


		// Animate forklift
		yOffset *= 0.45f;
		alternativesAnchorTarget = new Vector2(0.0f, yOffset);
		// Instant refreshes snap the column into place; otherwise Tick slides it there.
		if(instantAnimations) {
			offsetTransform.anchoredPosition = alternativesAnchorTarget;
		}
	}


	/// <summary>
	/// Plays the out animation on whichever pointer is visible; the tutorial state itself is not
	/// changed here.
	/// </summary>
	private void DisableTutorial() {
		if(forceClick.gameObject.activeSelf) {
			forceClick.SetBool("Active", false);
		}

		if(forceClickFullScreen.gameObject.activeSelf) {
			forceClickFullScreen.SetBool("Active", false);
		}
	}







	// ------------------------------------------ OTHER ---------------------------------------------

	private void OnLoggedInWithFacebook () {
		RefreshAlternatives(cleanRefresh:false, instantAnimations:false);
	}


	/// <summary>
	/// Editor context-menu action that refills the array from the grid's children;
	/// GetComponentsInChildren without arguments skips inactive children.
	/// </summary>
	[ContextMenu("Gather Alternatives")]
	public void GatherAlternatives() {
		alternatives = grid.GetComponentsInChildren<Menu_MainScreen_Alternative>();
	}






	// --------------------------------------- SELECTED CHARACTER -----------------------------------

	private void SetSelectedCharacter () {
		// Cleanup
		GameManager.Character newSelectedCharacter = GameManager.Instance.GetSelectedCharacter();
		// The old resource is released only when the selected character changed and a model was
		// loaded; either way the current character's model is requested again.
		if(selectedCharacter != newSelectedCharacter && selectedCharacterObject) {
			ResourceManager.Instance.ResetResource(selectedCharacterResource);
			selectedCharacterResource = null;
		}

		selectedCharacter = newSelectedCharacter;
		// The model goes under charactersButtonRoot at size 200, raised 152 units;
		// SelectedCharacterLoaded receives it when loading finishes.
		ResourceManager.Instance.GetResource("Characters/" + newSelectedCharacter.asset, 
			charactersButtonRoot.transform, 200.0f, new Vector3(0.0f, 152.0f, 0.0f), true, SelectedCharacterLoaded);
	}


	public void SelectedCharacterLoaded (ResourceManager.ResourceObject character) 
	{
		// A model still held from an earlier load is released before the new one is kept, then the
		// new model is moved to the UI layer.
		if(selectedCharacterObject) {
			ResourceManager.Instance.ResetResource(selectedCharacterResource);
		}

		selectedCharacterResource = character;
		selectedCharacterObject   = character.resource;
		selectedCharacterObject.GetComponent<Character>().SetToUILayer("UI");
		selectedCharacterObject.SetLayerRecursively("UI");
	}


	private void OnDisable() {
		// The held character resource is released whenever the screen is disabled.
		if(selectedCharacterObject != null) {
			ResourceManager.Instance.ResetResource(selectedCharacterResource);
		}
		selectedCharacterResource = null;
	}








	// -------------------------------------- EVENT HANDLERS ------------------------------------------

	private void OnGameEvent(GameEvent gameEvent) {
		// If dead...
		if((this == null || !gameObject.activeInHierarchy)) {
			return;
		}

		// Bought star pack
		if(gameEvent == GameEvent.BoughtStarterPack) {
			RefreshAlternatives(cleanRefresh:false, instantAnimations:false);
		}
		// Selected character
		else if(gameEvent == GameEvent.SelectedCharacter) {
			SetSelectedCharacter();
		}
	}
}
