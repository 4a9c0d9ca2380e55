/*
 * Plays or stops a MasterAudio sound named by index in a list; indexes past the end and null names
 * are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaySound : MonoBehaviour
{
	public List<string> sounds;

	public void PlaySoundEffect (int index)
	{
		if (index < sounds.Count && sounds[index] != null) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound (sounds [index]);
		}
	}

	public void StopSoundEffect (int index)
	{
		if (index < sounds.Count && sounds [index] != null) {
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(sounds[index]);
		}
	}
}
