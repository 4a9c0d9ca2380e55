/*
 * Entry showing a live countdown to the next free gift. Setup loads the localized base text and
 * unit words and resets the cached time parts, so the next Update redraws. Update redraws the
 * label only when a displayed part changes. Once time runs out it asks the main screen for a
 * non-clean refresh.
 */
using UnityEngine;
using TMPro;
using System;

public class Menu_MainScreen_Alternative_CoundownFreeGift : Menu_MainScreen_Alternative {
	public  Menu_MainScreen  mainScreen;
	public  TextMeshProUGUI  timeLabel;

	private string baseText;
	private string hours;
	private string minutes;
	private string seconds;

	private int lastHours;
	private int lastMinutes;
	private int lastSeconds;





	public override void Setup () {
		SetupText();
		// 999 cannot match a real hour, minute or second part, so the next Update always sees a
		// change and redraws.
		lastHours   = 999;
		lastMinutes = 999;
		lastSeconds = 999;
	}



	private void Update () {
		TimeSpan timeLeft = MonetizationManager.Instance.GetTimeToNextGift();

		string time = string.Empty;
		string bottomStart = "<size=-30>";
		string bottomEnd = "</size>";

		bool changedHours   = timeLeft.Hours   != lastHours;
		bool changedMinutes = timeLeft.Minutes != lastMinutes;
		bool changedSeconds = timeLeft.Seconds != lastSeconds;

		// Should update?
		bool update = false;

		// Out of time
		if(timeLeft.TotalSeconds < 0.0) {
			mainScreen.RefreshAlternatives(cleanRefresh:false, instantAnimations:false);
		}
		// Hours left
		else if(timeLeft.Hours > 0) {
			// The format narrows as time falls: hours and minutes, then minutes and seconds, then
			// seconds only. Unit words are in a smaller font, e.g. 0:03:07 gives 3, minutes word,
			// 7, seconds word.
			if(changedHours || changedMinutes) {
				time = timeLeft.Hours + bottomStart + hours + bottomEnd + " " + timeLeft.Minutes + bottomStart + minutes + bottomEnd;
				update = true;
				SetTimes(timeLeft);
			}
		}
		// Minutes left
		else if(timeLeft.Minutes > 0) {
			if(changedMinutes || changedSeconds) {
				time = timeLeft.Minutes + bottomStart + minutes + bottomEnd + " " + timeLeft.Seconds + bottomStart + seconds + bottomEnd;
				update = true;
				SetTimes(timeLeft);
			}
		}
		// Seconds left
		else {
			if(changedSeconds) {
				time = timeLeft.Seconds + bottomStart + seconds + bottomEnd;
				update = true;
				SetTimes(timeLeft);
			}
		}

		if(update) {
			timeLabel.text = baseText.Replace("<TIME>", time);
		}
	}


	public void ChangedLanguage(LanguageCode code) {
		Setup();
	}

	private void SetupText() {
		if(MonetizationManager.Instance) {
			// The base text is set only if MonetizationManager exists, while the unit words are
			// always reloaded.
			baseText = Language.Get("ALTERNATIVES_TIMELEFTTOFREEGIFT").Replace("<BR>", "\n");
			timeLabel.text = baseText.Replace("<TIME>", string.Empty);
		}

		// Long text
		hours   = Language.Get("TIME_HOURS");
		minutes = Language.Get("TIME_MINUTES");
		seconds = Language.Get("TIME_SECONDS");
	}


	private void SetTimes(TimeSpan timeLeft) {
		lastHours   = timeLeft.Hours;
		lastMinutes = timeLeft.Minutes;
		lastSeconds = timeLeft.Seconds;
	}
}
