/*
 * Entry showing the daily mission: a localized heading between medal sprites and, when
 * MissionManager exists, the current mission text on the next line.
 */
using UnityEngine;
using TMPro;

public class Menu_MainScreen_Alternative_DailyMission : Menu_MainScreen_Alternative {
	public  TextMeshProUGUI missionLabel;



	public override void Setup () {
		SetupText();
	}


	public void ChangedLanguage(LanguageCode code) {
		SetupText();
	}


	private void SetupText () {
		if(MonetizationManager.Instance) {
			// Nothing is written until MonetizationManager exists, so a language change before
			// then leaves the label as it was.
			string label = "<sprite name=medal><nobr> </nobr>" + Language.Get("ALTERNATIVES_DAILYMISSION") + "<nobr> </nobr><sprite name=medal>\n";
			if(MissionManager.Instance) {
				label += MissionManager.Instance.GetCurrentMissionText(false, false);
			}
			missionLabel.text = label;
		}
	}
}
