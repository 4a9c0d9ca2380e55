/*
 * Entry that shows a coin amount from MonetizationManager in localized text, filled on Setup and
 * on language change.
 */
using UnityEngine;
using TMPro;

public class Menu_MainScreen_Alternative_CoinsLeft : Menu_MainScreen_Alternative {
	public  TextMeshProUGUI coinLabel;



	public override void Setup () {
		SetupText();
	}


	private void SetupText () {
		string label = Language.Get("ALTERNATIVES_COINSLEFTTOCOLLECT");
		// GetCoinsLeftToPrize's result is negated before display, e.g. -120 shows as 120; "<BR>"
		// markers become line breaks.
		int coinsLeft = -MonetizationManager.Instance.GetCoinsLeftToPrize();
		label = label.Replace("<AMOUNT>", coinsLeft.ToString() + "<nobr> </nobr><sprite name=coin>");
		label = label.Replace("<BR>", "\n");
		coinLabel.text = label;
	}


	public void ChangedLanguage(LanguageCode code) {
		if(MonetizationManager.Instance) {
			SetupText();
		}
	}
}
