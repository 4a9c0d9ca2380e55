/*
 * Runs a daily mission system: one mission is drawn from the configured list, copied into
 * currentMission, and written field by field under "mission=" keys through CloudManager.
 * SetNewMission sets the mission's active window to one UTC calendar day. Startup must run before
 * anything else here, because it creates collectedStats and then loads any saved mission. After
 * that, CheckMission takes each run's results. It adds them to lifetime counters, tests the active
 * mission, and draws the next mission once one is completed. GetCurrentMissionText turns the
 * mission into display text with localized templates and the <FRIEND> and <AMOUNT> placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : Manager
{
	[Serializable]
	public class Mission
	{
		public string missionId;

		public MissionType missionType;

		[HideInInspector]
		public int missionTargetAmount;

		[HideInInspector]
		public int missionStartAmount;

		[HideInInspector]
		public string friendId;
	}

	public class CollectedStats
	{
		public int jumpedPlatforms;

		public int hatchedEggs;

		public int collectedCoins;

		public int collectedPowerups;
	}

	public enum MissionType
	{
		beatOwnScore,
		beatRandomScore,
		beatFriendsScore,
		jumpTotalPlatforms,
		hatchEggs,
		collectCoins,
		usePowerups
	}

	public List<Mission> missions;

	/// <summary>
	/// Holds copied fields, not a reference into missions, so changing it never alters the
	/// configured list.
	/// </summary>
	private Mission currentMission = new Mission();

	private DateTime currentMissionStart;

	private DateTime currentMissionEnd;

	private string lastMissionText;

	/// <summary>
	/// Lifetime totals shared by every mission. It stays null until Startup, so CheckMission and
	/// GetCurrentMissionText need Startup to have run first.
	/// </summary>
	private CollectedStats collectedStats;

	public static MissionManager Instance { get; private set; }

	public override void Initialize()
	{
		Instance = this;
	}

	public override void Startup()
	{
		base.Startup();
		collectedStats = new CollectedStats();
		LoadProgress(false);
		CheckMission(0, 0, 0, 0);
	}

	public bool HasActiveMission()
	{
		// An empty id means no mission has been drawn or loaded yet.
		if (string.IsNullOrEmpty(currentMission.missionId))
		{
			return false;
		}
		// Both bounds are strict. A mission drawn with addOneDay starts at the next UTC midnight,
		// so it stays inactive until then.
		if (currentMissionEnd > DateTime.UtcNow && currentMissionStart < DateTime.UtcNow)
		{
			return true;
		}
		return false;
	}

	public string GetCurrentMissionText(bool showFullMission, bool completed)
	{
		string key = currentMission.missionId;
		if (completed)
		{
			key += "_COMPLETED";
		}
		// When completed, the key gets "_COMPLETED", and a "_SINGLE" lookup below builds on that
		// suffixed key.
		string text = Language.Get(key);
		bool isCounterMission = currentMission.missionType == MissionType.jumpTotalPlatforms || currentMission.missionType == MissionType.collectCoins || currentMission.missionType == MissionType.usePowerups || currentMission.missionType == MissionType.hatchEggs;
		if (currentMission.missionType == MissionType.beatFriendsScore)
		{
			text = text.Replace("<FRIEND>", currentMission.friendId).Replace("<AMOUNT>", currentMission.missionTargetAmount.ToString());
		}
		else if (isCounterMission && !showFullMission)
		{
			int currentTotal;
			switch (currentMission.missionType)
			{
			case MissionType.collectCoins:
				currentTotal = collectedStats.collectedCoins;
				break;
			case MissionType.hatchEggs:
				currentTotal = collectedStats.hatchedEggs;
				break;
			case MissionType.jumpTotalPlatforms:
				currentTotal = collectedStats.jumpedPlatforms;
				break;
			default:
				currentTotal = collectedStats.collectedPowerups;
				break;
			}
			// Shows how many are still needed. For example, a target of 150 with 120 coins
			// collected gives 30.
			int amountLeft = currentMission.missionTargetAmount - currentTotal;
			if (amountLeft == 1)
			{
				// Switches to a singular template when exactly one is left.
				text = Language.Get(key + "_SINGLE");
			}
			text = text.Replace("<AMOUNT>", amountLeft.ToString());
		}
		else
		{
			// Shows the full size of the mission. For example, target 170 minus start 100 gives
			// 70. For score missions the start is 0, so the target itself is shown.
			text = text.Replace("<AMOUNT>", (currentMission.missionTargetAmount - currentMission.missionStartAmount).ToString());
		}
		return text;
	}

	public string GetCompletedMissionText()
	{
		return lastMissionText;
	}

	public void SetNewMission(bool addOneDay)
	{
		// No mission is drawn during a player's first session until they have played at least
		// twice.
		if (MonetizationManager.Instance.sessionCount == 1 && MonetizationManager.Instance.GetPlayCount() < 2)
		{
			return;
		}
		bool hasFriendScores = FacebookManager.Instance.IsLoggedIn() && FacebookManager.Instance.HasRealFriendScores();
		FacebookManager.ScoreEntry randomFriendScore = FacebookManager.Instance.GetRandomFriendScore();
		List<Mission> availableMissions = new List<Mission>(missions.Count);
		for (int i = 0; i < missions.Count; i++)
		{
			// Leaving out the current id stops the same mission from being drawn twice in a row.
			if (missions[i].missionId == currentMission.missionId)
			{
				continue;
			}
			// A friend mission is only a candidate when the player is logged in, has real friend
			// scores, and a random friend score exists.
			if (missions[i].missionType == MissionType.beatFriendsScore && hasFriendScores && randomFriendScore != null)
			{
				availableMissions.Add(missions[i]);
			}
			else if (missions[i].missionType == MissionType.hatchEggs)
			{
				// Egg missions need characters still left to unlock. Own-score missions need a
				// nonzero highscore.
				if (GameManager.Instance.AnyCharactersLeftToUnlock(false))
				{
					availableMissions.Add(missions[i]);
				}
			}
			else if (missions[i].missionType == MissionType.beatOwnScore)
			{
				if (GameManager.Instance.GetHighscore() != 0)
				{
					availableMissions.Add(missions[i]);
				}
			}
			else if (missions[i].missionType != MissionType.beatFriendsScore && missions[i].missionType != MissionType.hatchEggs && missions[i].missionType != MissionType.beatOwnScore)
			{
				availableMissions.Add(missions[i]);
			}
		}
		// Unity's integer Random.Range leaves out its upper bound, so every candidate has an equal
		// chance.
		int index = UnityEngine.Random.Range(0, availableMissions.Count);
		currentMission.missionId = availableMissions[index].missionId;
		currentMission.missionType = availableMissions[index].missionType;
		currentMission.friendId = string.Empty;
		currentMission.missionTargetAmount = 0;
		currentMission.missionStartAmount = 0;
		if (currentMission.missionType == MissionType.beatFriendsScore)
		{
			currentMission.friendId = randomFriendScore.name;
			currentMission.missionTargetAmount = randomFriendScore.score;
		}
		else if (currentMission.missionType == MissionType.beatOwnScore)
		{
			currentMission.missionTargetAmount = GameManager.Instance.GetHighscore();
		}
		else if (currentMission.missionType == MissionType.beatRandomScore)
		{
			int highscore = GameManager.Instance.GetHighscore();
			// For example, a highscore of 40 picks from 30 to 44. A highscore of 0 picks from -10
			// to 4, and the clamp raises that to 10.
			currentMission.missionTargetAmount = Mathf.Clamp(UnityEngine.Random.Range(highscore - 10, highscore + 5), 10, 100);
		}
		else if (currentMission.missionType == MissionType.collectCoins)
		{
			// Targets are relative to the current lifetime total. Coins need 50 to 90 more in
			// steps of 10, and platforms need 100 to 290 more. Eggs below need 2 or 3 more, and
			// powerups 5 to 24 more.
			currentMission.missionTargetAmount = collectedStats.collectedCoins + UnityEngine.Random.Range(5, 10) * 10;
			currentMission.missionStartAmount = collectedStats.collectedCoins;
		}
		else if (currentMission.missionType == MissionType.jumpTotalPlatforms)
		{
			currentMission.missionTargetAmount = collectedStats.jumpedPlatforms + UnityEngine.Random.Range(10, 30) * 10;
			currentMission.missionStartAmount = collectedStats.jumpedPlatforms;
		}
		else if (currentMission.missionType == MissionType.hatchEggs)
		{
			currentMission.missionTargetAmount = collectedStats.hatchedEggs + UnityEngine.Random.Range(2, 4);
			currentMission.missionStartAmount = collectedStats.hatchedEggs;
		}
		else if (currentMission.missionType == MissionType.usePowerups)
		{
			currentMission.missionTargetAmount = collectedStats.collectedPowerups + UnityEngine.Random.Range(5, 25);
			currentMission.missionStartAmount = collectedStats.collectedPowerups;
		}
		// Each field is saved on its own key, and LoadProgress reads these same keys back.
		CloudManager.Instance.ForceSave(currentMission.missionId, "mission=missionId", true);
		CloudManager.Instance.ForceSave((int)currentMission.missionType, "mission=missionType", true);
		CloudManager.Instance.ForceSave(currentMission.missionTargetAmount, "mission=missionTargetAmount", true);
		CloudManager.Instance.ForceSave(currentMission.missionStartAmount, "mission=missionStartAmount", true);
		CloudManager.Instance.ForceSave(currentMission.friendId, "mission=friendId", true);
		SaveStats();
		DateTime now = DateTime.UtcNow;
		if (addOneDay)
		{
			now = now.AddDays(1.0);
		}
		// The window runs from midnight of that UTC date to the next midnight. With addOneDay the
		// whole window moves one day ahead.
		currentMissionStart = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
		currentMissionEnd = currentMissionStart.AddDays(1.0);
		CloudManager.Instance.ForceSave(currentMissionStart, "mission=missionStart", true);
		CloudManager.Instance.ForceSave(currentMissionEnd, "mission=missionEnd", true);
	}

	public DateTime GetNewMissionTime()
	{
		return currentMissionEnd;
	}

	public bool CheckMission(int score, int coinsCollected, int eggsHatched, int powerupsUsed = 0)
	{
		if (!HasActiveMission())
		{
			// A first-session player on their second play gets their first mission here, which is
			// the first call that gets past SetNewMission's gate.
			if (MonetizationManager.Instance.sessionCount == 1 && MonetizationManager.Instance.GetPlayCount() == 2)
			{
				SetNewMission(false);
				return false;
			}
			return false;
		}
		if (currentMissionEnd < DateTime.UtcNow)
		{
			SetNewMission(false);
			return false;
		}
		bool missionCompleted = false;
		bool isScoreMission = currentMission.missionType == MissionType.beatFriendsScore || currentMission.missionType == MissionType.beatOwnScore || currentMission.missionType == MissionType.beatRandomScore;
		bool isCoinMission = currentMission.missionType == MissionType.collectCoins;
		bool isEggMission = currentMission.missionType == MissionType.hatchEggs;
		bool isPowerupMission = currentMission.missionType == MissionType.usePowerups;
		bool isPlatformMission = currentMission.missionType == MissionType.jumpTotalPlatforms;
		// Only the counter that matches the active mission's type grows. Results from runs with no
		// active mission, or with a different mission type, are not added.
		int currentTotal = 0;
		if (isCoinMission)
		{
			collectedStats.collectedCoins += coinsCollected;
			currentTotal = collectedStats.collectedCoins;
		}
		else if (isEggMission)
		{
			collectedStats.hatchedEggs += eggsHatched;
			currentTotal = collectedStats.hatchedEggs;
		}
		else if (isPlatformMission)
		{
			// For platform missions the score passed in is counted as platforms jumped.
			collectedStats.jumpedPlatforms += score;
			currentTotal = collectedStats.jumpedPlatforms;
		}
		else if (isPowerupMission)
		{
			collectedStats.collectedPowerups += powerupsUsed;
			currentTotal = collectedStats.collectedPowerups;
		}
		// Score missions need to strictly beat the target. Counter missions complete on reaching
		// it. For example, a target of 40 needs a score of 41, but 40 coins meet a coin target of
		// 40.
		if (isScoreMission && currentMission.missionTargetAmount < score)
		{
			missionCompleted = true;
		}
		else if (!isScoreMission && currentMission.missionTargetAmount <= currentTotal)
		{
			missionCompleted = true;
		}
		SaveStats();
		if (missionCompleted)
		{
			// The completed text is captured before SetNewMission replaces the mission it
			// describes.
			lastMissionText = GetCurrentMissionText(true, true);
			UIManager.Instance.PopIn("POPUP_MISSIONCOMPLETE", true);
			// The next mission starts at the following UTC midnight, so no further progress counts
			// today.
			SetNewMission(true);
			return true;
		}
		return false;
	}

	private void SaveStats()
	{
		// Each counter is written under its key and then reassigned to the value returned by Save.
		collectedStats.collectedCoins = CloudManager.Instance.Save(collectedStats.collectedCoins, "mission=collectedCoins", true);
		collectedStats.collectedPowerups = CloudManager.Instance.Save(collectedStats.collectedPowerups, "mission=collectedPowerups", true);
		collectedStats.hatchedEggs = CloudManager.Instance.Save(collectedStats.hatchedEggs, "mission=hatchedEggs", true);
		collectedStats.jumpedPlatforms = CloudManager.Instance.Save(collectedStats.jumpedPlatforms, "mission=jumpedPlatforms", true);
	}

	public void LoadProgress(bool reload)
	{
		// Missing keys are loaded with whatever LoadInt returns for them. The counters are loaded
		// before the mission so that its target and start line up with them.
		collectedStats.collectedCoins = CloudManager.Instance.LoadInt("mission=collectedCoins", true);
		collectedStats.collectedPowerups = CloudManager.Instance.LoadInt("mission=collectedPowerups", true);
		collectedStats.hatchedEggs = CloudManager.Instance.LoadInt("mission=hatchedEggs", true);
		collectedStats.jumpedPlatforms = CloudManager.Instance.LoadInt("mission=jumpedPlatforms", true);
		string savedMissionId = CloudManager.Instance.LoadString("mission=missionId", true);
		if (!string.IsNullOrEmpty(savedMissionId))
		{
			currentMission.missionId = savedMissionId;
			currentMission.missionType = (MissionType)CloudManager.Instance.LoadInt("mission=missionType", true);
			currentMission.missionTargetAmount = CloudManager.Instance.LoadInt("mission=missionTargetAmount", true);
			currentMission.missionStartAmount = CloudManager.Instance.LoadInt("mission=missionStartAmount", true);
			currentMission.friendId = CloudManager.Instance.LoadString("mission=friendId", true);
			// Missing dates fall back to now. An end of now is already past at the check below, so a
			// new mission is set.
			currentMissionStart = CloudManager.Instance.LoadDateTime("mission=missionStart", DateTime.UtcNow, true);
			currentMissionEnd = CloudManager.Instance.LoadDateTime("mission=missionEnd", DateTime.UtcNow, true);
		}
		else
		{
			// With no saved mission id, a fresh mission is drawn, subject to the first-session
			// gate in SetNewMission.
			SetNewMission(false);
		}
		// A mission loaded past its end is replaced right away instead of waiting for the next
		// CheckMission.
		if (currentMissionEnd < DateTime.UtcNow)
		{
			SetNewMission(false);
		}
	}
}
