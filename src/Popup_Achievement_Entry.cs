/*
 * Fills one achievement row from GameServiceManager data. Localization keys are built from the
 * achievement's description plus a finished or unfinished suffix, with a singular variant when
 * unlocking a single character. Locked rows show a shared locked icon, a generic title and the
 * coin reward; unlocked rows show their own title and icon and no reward. UnloadImage drops the
 * loaded icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_Achievement_Entry : MonoBehaviour
{
	public Image progress;
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI descriptionLabel;
	public TextMeshProUGUI rewardLabel;
	public Image completed;
	public Image icon;
	
	public void Setup(GameServiceManager.Achievement achievement)
	{
		string titleText = string.Empty;
		string descriptionText = string.Empty;
		string rewardText = string.Empty;
		string iconPath = "UI/" + achievement.id;
		
		string single = string.Empty;
		// The singular form is used only for unlocking exactly one character. For a description
		// KEY with amount 1 that is still locked, the lookup is KEY_UNFINISHED_SINGLE.
		if (achievement.achievementType == GameServiceManager.AchievementType.UnlockCharacters && achievement.achievementAmount == 1)
		{
			// singular
			single = "_SINGLE";
		}
		
		if (!achievement.isUnlocked)
		{

			iconPath = "UI/ACHIEVEMENT_LOCKED";
			
			titleText = Language.Get("POPUP_ACHIEVEMENTS_LOCKED");
			descriptionText = Language.Get(achievement.description + "_UNFINISHED" + single);
			// The reward shown is value times the coin multiplier on a new line before the coin
			// sprite; 50 with a multiplier of 2 shows 100.
			rewardText = Language.Get("POPUP_ACHIEVEMENTS_GET").Replace("<AMOUNT>", "\n" + (achievement.value * MonetizationManager.Instance.coinMultiplier).ToString()) + "<nobr> </nobr><sprite name=coin>";
		}
		else
		{
			titleText = Language.Get(achievement.id);
			descriptionText = Language.Get(achievement.description + "_FINISHED" + single);
			rewardText = string.Empty;
		}

		descriptionText = descriptionText.Replace("<AMOUNT>", achievement.achievementAmount.ToString());
			
		titleLabel.text = titleText;
		descriptionLabel.text = descriptionText;
		rewardLabel.text = rewardText;
		completed.enabled = achievement.isUnlocked;
		// fillAmount reads 0 to 1, so progress is expected as a fraction.
		progress.fillAmount = (float)achievement.progress;
		
        Sprite loadedSprite = Resources.Load<Sprite>(iconPath);

        // overrideSprite takes precedence over the image's own sprite, so clearing it in
        // UnloadImage shows that sprite again.
        icon.overrideSprite = loadedSprite;
	}
	
	public void UnloadImage()
	{
		icon.overrideSprite = null;
	}
}
