/*
 * Hooks the sibling Button's click to play the exit sound when exitButton is set, otherwise the
 * click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour {
	public bool exitButton;

	private Button button;
	
	void Awake ()
	{
		GetComponent<Button>().onClick.AddListener (OnClick);
	}

	void OnClick ()
	{
		if(exitButton) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound("sfx_button_exit");
		} else {
			DarkTonic.MasterAudio.MasterAudio.PlaySound("sfx_button_click");
		}
	}
}
