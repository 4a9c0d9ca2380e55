/*
 * Lists every achievement in a scrolling popup. Initialize builds one entry per achievement by
 * cloning a template into the template's parent, then hides the template. Setup fills the entries
 * in list order and counts the unlocked ones for the summary label. The entry count is fixed at
 * Initialize, so Setup expects the achievement list to be at least that long. OnDisable clears
 * each entry's icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_Achievements : Popup
{
	public ScrollRect scroller;
	public RectTransform grid;
	public Popup_Achievement_Entry entryTemplate;
	public Image nativeAchievementIcon;
	public TextMeshProUGUI completedLabel;
	public Transform androidBadgeRoot;
	
	private Popup_Achievement_Entry[] entries;
	
	public override void Initialize()
	{
		base.Initialize();
		
        nativeAchievementIcon.sprite = Resources.Load("UI/Achievements_GPG", typeof(Sprite)) as Sprite;

		// The badge prefab is spawned once under its root with unit scale and zero offset.
		GameObject badge = Instantiate(Resources.Load("UI/AndroidBadge", typeof(GameObject))) as GameObject;
		badge.transform.SetParent(androidBadgeRoot);
		badge.transform.localScale = Vector3.one;
		badge.transform.localPosition = Vector3.zero;

		int count = GameServiceManager.Instance.achievements.Count;
		entries = new Popup_Achievement_Entry[count];
		Transform parent = entryTemplate.transform.parent;
		
		for (int i = 0; i < count; ++i)
		{
			Popup_Achievement_Entry newEntry = Instantiate(entryTemplate);
			newEntry.transform.SetParent(parent);
			newEntry.transform.localScale = Vector3.one;
			entries[i] = newEntry;
		}
		
		// Hidden after cloning, so the clones start active while the template itself does not
		// show.
		entryTemplate.gameObject.SetActive(false);
	}
	
	public override void Tick()
	{
        base.Tick();
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
	}

	public override void Setup()
	{
		base.Setup();
		
		int achievementsEarned = 0;
		
		List<GameServiceManager.Achievement> achievements = GameServiceManager.Instance.achievements;
		for (int i = 0; i < entries.Length; ++i)
		{
			entries[i].Setup(achievements[i]);
			
			if (achievements[i].isUnlocked)
			{
				achievementsEarned ++;
			}
		}
		
		// With 4 of 12 unlocked, the label shows 4/12 in place of <AMOUNT>.
		completedLabel.text = Language.Get("POPUP_ACHIEVEMENTS_AMOUNT").Replace("<AMOUNT>", achievementsEarned + "/" + achievements.Count);
	}
	
	public void OnClickNativeAchievement()
	{
		GameServiceManager.Instance.ShowAchievements();
	}
	
	public void OnClickClose()
	{
		PopOut();
	}
	
	private void OnDisable()
	{
		// entries is null until Initialize runs.
		if (entries != null)
		{
			for (int i = 0; i < entries.Length; ++i)
			{
				entries[i].UnloadImage();
			}
		}
	}
}
