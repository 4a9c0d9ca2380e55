/*
 * Runs the title screen shown before a run. Setup works out from play count and session count
 * whether this is a new user and hides the logo, options, news and login controls for them; it
 * also prepares the starter pack countdown and the cannon label. Tick checks sign-in state once a
 * second, quits on Escape when no popup is open, and refreshes the countdown when its rounded
 * seconds change. Jump and hold input go to the Player found in Initialize, and a game event hides
 * the starter pack once it is bought.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class Menu_PlayScreen : Menu
{
	public GameObject logo;
    public Image logoSprite;
	public GameObject optionsButtonRoot;
	public GameObject starterPackButton;
	public GameObject cannonButton;
	public TextMeshProUGUI cannonLabel;
	public ParticleSystem changeParticle;
	public TextMeshProUGUI starterPackCountdownLabel;
	public GameObject loginButton;
	public GameObject logoutButton;

	public GameObject noodleNewsMoreGamesButtonRoot;
	
	private string endsInString;
	private string hours;
	private string minutes;
	private string seconds;
	private string lastChance;

	private bool starterPackEnabled;
	private DateTime starterPackEndTime;
	/// <summary>
	/// Seconds left at the last label refresh; compared after rounding so the label changes about
	/// once a second.
	/// </summary>
	private double lastSecondsLeft;
	
	/// <summary>
	/// Starts at 0, so the first Tick checks sign-in state at once.
	/// </summary>
	private float gpgsPollTimer;
	private Player player;

    public override void Initialize()
    {
        base.Initialize();

        // Jump, hold and cancel use this reference, so Initialize must run before them.
        player = FindObjectOfType<Player>();
    }

    private void Start()
    {
		// OnGameEvent guards against being called while this screen is destroyed or inactive.
		Messenger.AddListener<GameEvent>("Game Event", OnGameEvent);

        LoadLogo();
    }
    
	public override void Setup()
	{
        base.Setup();

        bool playingFirstTime = MonetizationManager.Instance.GetPlayCount() == 0;
        // A new user is one with no plays in the first session. Play count 0 with session 1
        // counts; play count 0 with session 2 does not, so the controls still show.
        bool newUser = playingFirstTime && MonetizationManager.Instance.sessionCount == 1;
        logo.SetActive(!(newUser));
        
		optionsButtonRoot.SetActive(!(newUser));
		
		noodleNewsMoreGamesButtonRoot.SetActive(!(newUser));
		
		starterPackEnabled = MonetizationManager.Instance.IsStarterPackAvailable();
		starterPackButton.SetActive(starterPackEnabled);
		if (starterPackEnabled) 
		{
			starterPackEndTime = MonetizationManager.Instance.GetStarterPackEndTime();
			endsInString = Language.Get("POPUP_STARTERPACK_ENDSINSHORT");
			// Unit suffixes are built only when the pack is on offer, which is the only case in
			// which Tick reads them.
			hours = "<size=-20>" + Language.Get("TIME_HOURS") + " </size>";
			minutes = "<size=-20>" + Language.Get("TIME_MINUTES") + " </size>";
			seconds = "<size=-20>" + Language.Get("TIME_SECONDS") + "</size>";	
			lastChance = Language.Get("POPUP_STARTERPACK_LASTCHANCE");
		}
		
		MonetizationManager.Cannon cannon = MonetizationManager.Instance.GetCannon();
		// The cannon button shows only with a positive range. The label prefers the first-use
		// hint, then the range-increase notice, then the plain range.
		bool canUseCannon = cannon.cannonRange > 0;
		cannonButton.SetActive(canUseCannon);
		if (!cannon.hasUsedCannon)
		{
			cannonLabel.text = Language.Get("MENU_PLAYSCREEN_CANNONTUTORIAL");
			changeParticle.Play();
		}
		else if (cannon.justIncreasedRange)
		{
			cannonLabel.text = Language.Get("MENU_PLAYSCREEN_CANNONINCREASE");
			changeParticle.Play();
		}
		else 
		{
			cannonLabel.text = Language.Get("BUTTON_CANNON").Replace("<AMOUNT>", cannon.cannonRange.ToString());
		}
		
		CheckLoggedInState(newUser);
	}
    
    public override void Tick()
	{
        base.Tick();

		gpgsPollTimer -= Time.deltaTime;
		if (gpgsPollTimer <= 0)
		{
			bool playingFirstTime = MonetizationManager.Instance.GetPlayCount() == 0;
			bool newUser = playingFirstTime && MonetizationManager.Instance.sessionCount == 1;
			CheckLoggedInState(newUser);
			
			gpgsPollTimer = 1.0f;
		}      
		
		// Escape quits only when no popup is open, leaving Escape to any open popup.
		if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsAnyPopupActive())
		{
			Application.Quit();
		}
		
		if (starterPackEnabled)
		{
			TimeSpan timeLeft = starterPackEndTime - DateTime.UtcNow;
			
			// update countdown timer on our ui is it changed.
            if (Mathf.RoundToInt((float)lastSecondsLeft) != Mathf.RoundToInt((float)timeLeft.TotalSeconds))
            {
				if (timeLeft.TotalSeconds > 0)
            	{
            	    string remainingTime = string.Empty;
					// Zero units are left out: 1h 0m 5s shows only the hours and seconds parts.
					// Hours, Minutes and Seconds are components of the span, not totals.
					if (timeLeft.Hours > 0)
					{
						remainingTime += timeLeft.Hours.ToString() + hours;
					}
					if (timeLeft.Minutes > 0)
            	    {
            	        remainingTime += timeLeft.Minutes.ToString() + minutes;
            	    }
					if (timeLeft.Seconds > 0)
					{
						remainingTime += timeLeft.Seconds.ToString() + seconds;
					}
					starterPackCountdownLabel.text = endsInString.Replace("<COUNTDOWN>", "\n" + remainingTime);
            	}
            	else
            	{
					// Once the end time passes, the last-chance text replaces the countdown.
					starterPackCountdownLabel.text = lastChance;
				}
			   
				lastSecondsLeft = timeLeft.TotalSeconds;
            }
		}
	}
   
    public void OnClickOptions()
    {
		UIManager.Instance.PopIn("POPUP_OPTIONS", false);
    }
    
	public void OnClickLogin()
	{
		// After login or logout, CheckButtonState refreshes the buttons without the new-user rule
		// that CheckLoggedInState applies.
		GameServiceManager.Instance.Login(CheckButtonState);
	}
	
	public void OnClickLogout()
	{
		GameServiceManager.Instance.Logout(CheckButtonState);
	}
	
	private void CheckButtonState()
	{
		bool isLoggedIn = GameServiceManager.Instance.IsLoggedIn();
		loginButton.SetActive(!isLoggedIn);
		logoutButton.SetActive(isLoggedIn);
	}

	public void OnClickNoodleNewsMoreGames()
    {
        AdManager.Instance.ShowNoodleNewsMoreGames();
    }
    
    public void OnClickStarterPack()
    {
		UIManager.Instance.PopIn("POPUP_STARTERPACK", false);
	}
	
	public void OnClickSkipTo()
	{
		UIManager.Instance.PopIn("POPUP_USECANNON", false);
	}

	public void OnClickJump()
	{
		player.Jump();

		HUD.Instance.ShowDailyMission();

		PushOut();
	}

	public void OnHold()
	{
		player.Hold(true);
	}

	public void OnCancel()
	{
		player.Hold(false);
	}

    /// <summary>
    /// Refreshes only the ends-in text and the logo; the unit suffixes are rebuilt on the next
    /// Setup.
    /// </summary>
    public void ChangedLanguage(LanguageCode code)
    {
		endsInString = Language.Get("POPUP_STARTERPACK_ENDSINSHORT");

        LoadLogo();
    }
    
    private void CheckLoggedInState(bool tutorialIsActive)
	{
		bool isLoggedIn = GameServiceManager.Instance.IsLoggedIn();
        // For a new user both buttons are hidden.
        loginButton.SetActive(!isLoggedIn && !tutorialIsActive);
        logoutButton.SetActive(isLoggedIn && !tutorialIsActive);
	}

    private void LoadLogo()
    {
        string spritePath;
        // Chinese uses its own logo sprite.
        if (Language.CurrentLanguage() == LanguageCode.ZH)
        {
            spritePath = "UI/fluffylogo_zh";

        }
        else
        {
            spritePath = "UI/fluffylogo";
        }

        logoSprite.sprite = Resources.Load(spritePath, typeof(Sprite)) as Sprite;
    }

	private void OnGameEvent(GameEvent gameEvent)
	{
		// this == null uses Unity's overloaded check, which catches a destroyed object that is
		// still subscribed.
		if (this == null || !gameObject.activeInHierarchy) return;

		if (gameEvent == GameEvent.BoughtStarterPack)
		{
			starterPackEnabled = false;
			starterPackButton.SetActive(false);
		}
	}
}
