/*
 * Shows the first friend in FacebookManager's beaten list with their cached picture and lets the
 * player send a request to that friend. Setup looks the picture up by friend id. Share sends a
 * request to that single id, and a non-null result closes the popup and records the share in
 * analytics. OnDisable clears the displayed texture.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Popup_BeatFriend : Popup 
{
	public Popup_BeatFriends_Entry entry;
	
	private FacebookManager.ScoreEntry beatenScore;
	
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
		// get the first beaten friend
		List<FacebookManager.ScoreEntry> beatenFriends = FacebookManager.Instance.beatenFriends;
		if (beatenFriends.Count > 0)
		{
			beatenScore = beatenFriends[0];
		}
		
		Texture image = null;
		// With no id, no image lookup is done and the entry is set up with a null texture.
		if (!string.IsNullOrEmpty(beatenScore.id))
		{
			FacebookManager.Instance.friendImages.TryGetValue(beatenScore.id, out image);
		}
		entry.Setup(image, beatenScore.name);
	}
	
	public void OnClickClose()
	{
		PopOut();
	}
	
	public void OnClickShare()
	{
		List<string> friends = new List<string>(1);
		friends.Add(beatenScore.id);
		FacebookManager.Instance.ShareToFriends(friends, Results);
	}
	
	private void Results(Facebook.Unity.IAppRequestResult results)
	{
		if (results != null)
		{
			OnClickClose();
			
			AnalyticsManager.Instance.SharedBeatFriend();
		}
	}

	private void OnDisable()
	{
		entry.profile.texture = null;
	}
}
