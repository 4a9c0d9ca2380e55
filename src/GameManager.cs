using UnityEngine;
using System.Collections.Generic;
using System;

public class GameManager : Manager {

	public enum Background {
		Forest = 0,
		Ocean = 1,
		Snow = 2,
		Space = 3
	}

	public enum SpecialRequirement {
		CollectCoinsAcc = 0,
		DailyReward = 1,
		JumpPlatformsAcc = 2,
		Highscore = 3
	}

	[System.Serializable]
	public class SpecialCharacterRequirement {
		public SpecialRequirement requirementType;
		/// <summary>
		/// A background name for the accumulated goals (empty counts every background), the
		/// character to play with for a highscore goal.
		/// </summary>
		public string requirementId;
		public int requirementAmount;
	}

	[System.Serializable]
	public class Character {
		public string id;
		public string name;
		public string asset;
		public bool isUnlocked;
		public bool isSpecialCharacter;
		public bool isCoinMultiplierCharacter;
		public bool ownsUnlockTip;
		public Color characterColor;
		public Background background;
		public SpecialCharacterRequirement specialCharacterRequirements = new SpecialCharacterRequirement ();
	}

	[System.Serializable]
	public class BackgroundData {
		public Background background;
		public int coinsCollected;
		public int platformsJumped;
	}

	[System.Serializable]
	public class RenderInfo {
		public Camera mainCamera;
		public Player player;
	}

	public static GameManager Instance { get; private set; }

	const string RANDOM = "RANDOM";

	public RenderInfo renderInfo;
	public BackgroundSwitch backgroundSwitch;
	//Index 0 is the "RANDOM" entry
	public List<Character> characters;
	public string gameUrl;

	//Progress
	private int m_coins;
	private int m_diamonds;
	private int m_highscore;
	private BackgroundData[] backgroundData;
	private Background currentBackground;

	//Characters
	private string selectedCharacterId;
	private Character randomCharacter;
	private string sharedCharacterId;
	private string specialCharacterUnlockId;
	private Queue<string> specialCharacterUnlocks = new Queue<string> ();

	//Settings
	private bool m_audioMuted;
	private bool m_musicMuted;
	private bool m_conserveEnergy;
	private bool m_disableBloom;

	public bool audioMuted {
		get {
			return m_audioMuted;
		}
		set {
			m_audioMuted = CloudManager.Instance.Save (value, "playerSettings=audioMuted");
			DarkTonic.MasterAudio.MasterAudio.MixerMuted = m_audioMuted;
		}
	}
	public bool musicMuted {
		get {
			return m_musicMuted;
		}
		set {
			m_musicMuted = CloudManager.Instance.Save (value, "playerSettings=musicMuted");
			DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted = m_musicMuted;
		}
	}
	public bool conserveEnergy {
		get {
			return m_conserveEnergy;
		}
		set {
			m_conserveEnergy = CloudManager.Instance.Save (value, "playerSettings=conserveEnergy");
		}
	}
	public bool disableBloom {
		get {
			return m_disableBloom;
		}
		set {
			m_disableBloom = CloudManager.Instance.Save (value, "playerSettings=disableBloom");
			BloomOptimized bloom = FindObjectOfType<BloomOptimized> ();
			if (bloom)
				bloom.bloomDisabled = m_disableBloom;
		}
	}
	public bool disableRecording;

	public override void Initialize () {
		Instance = this;
		LoadProgress ();
	}

	public override void Startup () {
		audioMuted = m_audioMuted;
		musicMuted = m_musicMuted;
		disableBloom = m_disableBloom;
		SetBackground (true);
		UIManager.Instance.PushIn ("MENU_PLAYSCREEN");
	}

	//SYSTEM
	public void SessionEnded (int score, int coinsCollected, int powerupsUsed) {
		int lastHighscore = m_highscore;
		bool beatOwnScore = score > m_highscore;
		if (beatOwnScore)
			m_highscore = CloudManager.Instance.Save (score, "game=highscore", true);

		BackgroundData data = backgroundData [(int)currentBackground];
		data.coinsCollected = CloudManager.Instance.Save (data.coinsCollected + coinsCollected, "background=" + data.background + "coinsCollected", true);
		data.platformsJumped = CloudManager.Instance.Save (data.platformsJumped + score, "background=" + data.background + "platformsJumped", true);

		// Friends whose score lies between the old best and this run's score.
		List<FacebookManager.ScoreEntry> beatenFriends = new List<FacebookManager.ScoreEntry> ();
		// The entries come highest first.
		List<FacebookManager.ScoreEntry> entries = FacebookManager.Instance.GetScoreEntries (false, true);
		for (int i = 0; i < entries.Count; i++) {
			if (!entries [i].isInvite && entries [i].score > lastHighscore && entries [i].score < score)
				beatenFriends.Add (entries [i]);
		}
		FacebookManager.Instance.beatenFriends = beatenFriends;

		bool missionCompleted = MissionManager.Instance.CheckMission (score, coinsCollected, 0, powerupsUsed);

		GameServiceManager.Instance.ReportScore (score);
		GameServiceManager.Instance.IncreaseProgress (GameServiceManager.AchievementType.CollectCoins, coinsCollected);
		GameServiceManager.Instance.IncreaseProgress (GameServiceManager.AchievementType.JumpPlatforms, score);
		GameServiceManager.Instance.IncreaseProgress (GameServiceManager.AchievementType.PowerupsUsed, powerupsUsed);
		GameServiceManager.Instance.IncreaseProgress (GameServiceManager.AchievementType.ReachScore, m_highscore);

		CheckSpecialCharacters (score);

		MonetizationManager.Instance.SessionEnded (score, beatOwnScore, beatenFriends.Count > 0, missionCompleted);

		// A new random character for the next run, after the trial check above has read this one.
		if (selectedCharacterId == RANDOM)
			PickRandomCharacter ();

		CloudManager.Instance.SaveToDisk ();
	}

	void CheckSpecialCharacters (int score) {
		Character played = GetSelectedCharacter ();
		for (int i = 0; i < characters.Count; i++) {
			if (!characters [i].isSpecialCharacter || characters [i].isUnlocked || characters [i].isCoinMultiplierCharacter)
				continue;
			// Daily reward characters come with the daily gift, coin multiplier characters with a purchase.
			SpecialCharacterRequirement requirement = characters [i].specialCharacterRequirements;
			bool met = false;
			if (requirement.requirementType == SpecialRequirement.CollectCoinsAcc)
				met = GetBackgroundTotal (requirement.requirementId, true) >= requirement.requirementAmount;
			else if (requirement.requirementType == SpecialRequirement.JumpPlatformsAcc)
				met = GetBackgroundTotal (requirement.requirementId, false) >= requirement.requirementAmount;
			else if (requirement.requirementType == SpecialRequirement.Highscore)
				met = score >= requirement.requirementAmount && (string.IsNullOrEmpty (requirement.requirementId) || string.Equals (played.id, requirement.requirementId, StringComparison.OrdinalIgnoreCase));

			if (met)
				UnlockSpecialCharacter (characters [i].id);
		}
	}

	int GetBackgroundTotal (string backgroundId, bool coins) {
		int total = 0;
		for (int i = 0; i < backgroundData.Length; i++) {
			if (string.IsNullOrEmpty (backgroundId) || backgroundData [i].background.ToString () == backgroundId)
				total += coins ? backgroundData [i].coinsCollected : backgroundData [i].platformsJumped;
		}
		return total;
	}

	/// <summary>
	/// Each queued unlock popup takes the next id; later calls repeat the last one.
	/// </summary>
	public string GetSpecialCharacterUnlockId () {
		if (specialCharacterUnlocks.Count > 0)
			specialCharacterUnlockId = specialCharacterUnlocks.Dequeue ();
		return specialCharacterUnlockId;
	}

	public bool IsAnyInviteServiceAvailable () {
		return NPBinding.Sharing.IsTwitterShareServiceAvailable () || NPBinding.Sharing.IsFBShareServiceAvailable () || NPBinding.Sharing.IsMailServiceAvailable ()
			|| NPBinding.Sharing.IsMessagingServiceAvailable () || NPBinding.Sharing.IsWhatsAppServiceAvailable ();
	}

	public void ChangedLanguage () {
		PushManager.Instance.SetupPushNotes ();
	}

	//WALLET
	/// <summary>
	/// Returns false and changes nothing when a spend is larger than the balance. A gain is
	/// multiplied by the coin multiplier. No coin counter is on screen, so the source, position,
	/// radius and delay of the change are not used.
	/// </summary>
	public bool ChangeCoins (int change, bool uiSource = true, Vector2 position = default(Vector2), float randomRadius = 0, bool addDelay = false) {
		if (change > 0)
			change = Mathf.RoundToInt (change * MonetizationManager.Instance.coinMultiplier);
		if (m_coins + change < 0)
			return false;
		m_coins = CloudManager.Instance.ForceSave (m_coins + change, "game=coins", true);
		return true;
	}
	public bool ChangeDiamonds (int change, bool uiSource = true, Vector2 position = default(Vector2), float randomRadius = 0, bool addDelay = false) {
		if (m_diamonds + change < 0)
			return false;
		m_diamonds = CloudManager.Instance.ForceSave (m_diamonds + change, "game=diamonds", true);
		return true;
	}
	public int GetCoins () {
		return m_coins;
	}
	public int GetHighscore () {
		return m_highscore;
	}

	//CHARACTERS
	public List<Character> GetCharacters () {
		return characters;
	}
	public Character GetCharacter (string id) {
		for (int i = 0; i < characters.Count; i++) {
			if (characters [i].id == id)
				return characters [i];
		}
		return null;
	}
	/// <summary>
	/// With "RANDOM" selected this gives the character picked for the run, unless raw.
	/// </summary>
	public Character GetSelectedCharacter (bool raw = false) {
		Character character = GetCharacter (selectedCharacterId);
		if (!raw && character.id == RANDOM)
			return randomCharacter;
		return character;
	}
	public void SelectCharacter (string id, bool allowLocked = false) {
		Character character = GetCharacter (id);
		if (character == null || (!character.isUnlocked && !allowLocked))
			return;
		selectedCharacterId = id;
		// A locked character on trial is not stored, so the next start goes back to the last own one.
		if (character.isUnlocked)
			CloudManager.Instance.ForceSave (id, "characters=selected", true);
		if (id == RANDOM)
			PickRandomCharacter ();
		Messenger.Broadcast<GameEvent> ("Game Event", GameEvent.SelectedCharacter);
	}
	/// <summary>
	/// Callers that sell the character write the save to disk themselves once the purchase is done.
	/// </summary>
	public void UnlockCharacter (string id, bool purchased = false) {
		Character character = GetCharacter (id);
		if (character == null)
			return;
		character.isUnlocked = CloudManager.Instance.Save (true, "characters=" + id + "Unlocked", true);
		if (character.isCoinMultiplierCharacter)
			MonetizationManager.Instance.coinMultiplier = 2;
		GameServiceManager.Instance.IncreaseProgress (GameServiceManager.AchievementType.UnlockCharacters, 1);
		Messenger.Broadcast<GameEvent> ("Game Event", GameEvent.UnlockedCharacter);
	}
	/// <summary>
	/// A secret character earned by its requirement or the daily gift, with its unlocked popup.
	/// </summary>
	public void UnlockSpecialCharacter (string id) {
		UnlockCharacter (id, false);
		specialCharacterUnlocks.Enqueue (id);
		UIManager.Instance.PopIn ("POPUP_SPECIALCHARACTERUNLOCKED", true);
	}
	public void UnlockSpecialCharacterTip (Character character) {
		character.ownsUnlockTip = CloudManager.Instance.Save (true, "characters=" + character.id + "Tip", true);
		CloudManager.Instance.SaveToDisk ();
	}

	/// <summary>
	/// Regular characters come from eggs and offers; special and coin multiplier characters are
	/// left out unless includeSpecial. "RANDOM" never counts.
	/// </summary>
	bool IsCounted (Character character, bool includeSpecial) {
		if (character.id == RANDOM)
			return false;
		return includeSpecial || (!character.isSpecialCharacter && !character.isCoinMultiplierCharacter);
	}
	public int GetCharacterCount (bool includeSpecial) {
		int count = 0;
		for (int i = 0; i < characters.Count; i++) {
			if (IsCounted (characters [i], includeSpecial))
				count ++;
		}
		return count;
	}
	public int GetCharactersUnlockedCount () {
		int count = 0;
		for (int i = 0; i < characters.Count; i++) {
			if (IsCounted (characters [i], true) && characters [i].isUnlocked)
				count ++;
		}
		return count;
	}
	public int CharactersLeftToUnlock (bool includeSpecial = false) {
		return GetLockedCharacters (includeSpecial).Count;
	}
	public bool AnyCharactersLeftToUnlock (bool includeSpecial) {
		return CharactersLeftToUnlock (includeSpecial) > 0;
	}
	List<Character> GetLockedCharacters (bool includeSpecial) {
		List<Character> locked = new List<Character> ();
		for (int i = 0; i < characters.Count; i++) {
			if (IsCounted (characters [i], includeSpecial) && !characters [i].isUnlocked)
				locked.Add (characters [i]);
		}
		return locked;
	}
	/// <summary>
	/// Up to count different locked regular characters in random order.
	/// </summary>
	public List<Character> GetRandomLockedCharacters (int count) {
		List<Character> locked = GetLockedCharacters (false);
		List<Character> picked = new List<Character> (count);
		while (picked.Count < count && locked.Count > 0) {
			int index = UnityEngine.Random.Range (0, locked.Count);
			picked.Add (locked [index]);
			locked.RemoveAt (index);
		}
		return picked;
	}
	/// <summary>
	/// A locked regular character; any regular one once all are unlocked.
	/// </summary>
	public Character GetRandomNewCharacter () {
		List<Character> locked = GetLockedCharacters (false);
		if (locked.Count == 0)
			return GetRandomCharacter ();
		return locked [UnityEngine.Random.Range (0, locked.Count)];
	}
	public Character GetRandomCharacter () {
		List<Character> regular = characters.FindAll (c => IsCounted (c, false));
		return regular [UnityEngine.Random.Range (0, regular.Count)];
	}
	void PickRandomCharacter () {
		List<Character> unlocked = characters.FindAll (c => c.id != RANDOM && c.isUnlocked);
		if (unlocked.Count > 0)
			randomCharacter = unlocked [UnityEngine.Random.Range (0, unlocked.Count)];
	}

	public void ShareCharacter (string id) {
		sharedCharacterId = id;
		UIManager.Instance.PopIn ("POPUP_SHARECHARACTER");
	}
	public Character GetSharedCharacter () {
		return GetCharacter (sharedCharacterId);
	}

	//BACKGROUNDS
	public Background GetCurrentBackground () {
		return currentBackground;
	}
	public BackgroundData[] GetBackgroundData () {
		return backgroundData;
	}
	/// <summary>
	/// Fades to the selected character's background when it differs; BackgroundSwitch then calls
	/// SetBackground, which restarts the run. False when nothing changes.
	/// </summary>
	public bool TransitionBackground () {
		if (GetSelectedCharacter ().background == currentBackground)
			return false;
		backgroundSwitch.FadeIn ();
		return true;
	}
	/// <summary>
	/// Builds the platform pool for the selected character's background. Outside startup the level
	/// is reset first, so no coin or powerup is left on a platform that gets destroyed, and the run
	/// restarts.
	/// </summary>
	public void SetBackground (bool startup) {
		if (!startup)
			LevelManager.Instance.ResetLevel ();
		currentBackground = GetSelectedCharacter ().background;
		LevelManager.Instance.SetupPlatformPool ();
		if (!startup)
			GameplayManager.Instance.SetState (GameplayState.restart);
	}

	void LoadProgress () {
		m_coins = CloudManager.Instance.LoadInt ("game=coins", true);
		m_diamonds = CloudManager.Instance.LoadInt ("game=diamonds", true);
		m_highscore = CloudManager.Instance.LoadInt ("game=highscore", true);

		m_audioMuted = CloudManager.Instance.LoadBool ("playerSettings=audioMuted", false);
		m_musicMuted = CloudManager.Instance.LoadBool ("playerSettings=musicMuted", false);
		m_conserveEnergy = CloudManager.Instance.LoadBool ("playerSettings=conserveEnergy", false);
		m_disableBloom = CloudManager.Instance.LoadBool ("playerSettings=disableBloom", false);

		// Unlocks stored earlier add to the ones set in the scene.
		for (int i = 0; i < characters.Count; i++) {
			if (CloudManager.Instance.LoadBool ("characters=" + characters [i].id + "Unlocked", true))
				characters [i].isUnlocked = true;
			if (CloudManager.Instance.LoadBool ("characters=" + characters [i].id + "Tip", true))
				characters [i].ownsUnlockTip = true;
		}
		// Without a stored, still unlocked selection the first unlocked character is used.
		selectedCharacterId = CloudManager.Instance.LoadString ("characters=selected", true);
		Character selected = GetCharacter (selectedCharacterId);
		if (selected == null || !selected.isUnlocked)
			selectedCharacterId = characters.Find (c => c.id != RANDOM && c.isUnlocked).id;
		PickRandomCharacter ();

		Array backgrounds = Enum.GetValues (typeof(Background));
		backgroundData = new BackgroundData[backgrounds.Length];
		for (int i = 0; i < backgrounds.Length; i++) {
			BackgroundData data = new BackgroundData ();
			data.background = (Background)backgrounds.GetValue (i);
			data.coinsCollected = CloudManager.Instance.LoadInt ("background=" + data.background + "coinsCollected", true);
			data.platformsJumped = CloudManager.Instance.LoadInt ("background=" + data.background + "platformsJumped", true);
			backgroundData [i] = data;
		}
		currentBackground = GetSelectedCharacter ().background;
	}
}
