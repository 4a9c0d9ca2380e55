/*
 * Switches capture overlays and two capture cameras between character, highscore and GIF modes.
 * Awake hides everything, centers a square capture camera and makes the GIF camera full-screen;
 * SetState then picks the camera for the mode, shows the matching roots and loads badge and logo
 * sprites, or clears them when disabled. EnableGifCamera and DisableGifCamera toggle the GIF
 * camera and its roots on their own.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CaptureState : MonoBehaviour {
	public enum State {
		disabled,
		character,
		gif,
		gifPalette,		
		highscore
	}
	public Camera captureCamera; 
	public Camera gifCaptureCamera;
	public GameObject highscoreRoot;
	public GameObject characterRoot;
	public GameObject gifRoot;
	public GameObject gifPaletteRoot;
	public List<UnityEngine.UI.Image> logoSprites;
	public UnityEngine.UI.Image badge; 

	State currentState;
	Camera lastUsedCamera;

	void Awake() {
		captureCamera.enabled = false;
		gifCaptureCamera.enabled = false;
		highscoreRoot.SetActive(false);
		gifRoot.SetActive(false);
		gifPaletteRoot.SetActive(false);
		characterRoot.SetActive(false);

		// The square is 1000 pixels at screen width 1536 and scales with width; width 768 gives
		// 500 pixels, centered on screen.
		float scaleFactor = (float)Screen.width / 1536;
		int captureSize = Mathf.RoundToInt(1000 * scaleFactor);
		captureCamera.pixelRect = new Rect((Screen.width * 0.5f) - captureSize * 0.5f, (Screen.height * 0.5f) - captureSize * 0.5f, captureSize, captureSize);

		gifCaptureCamera.pixelRect = new Rect (0, 0, Screen.width, Screen.height);
	}

	/// <summary>
	/// cameraRect, when given, replaces the chosen camera's pixel rect and stays in effect for
	/// later calls.
	/// </summary>
	public void SetState(State state, Rect? cameraRect = null) {
		Camera cameraUsed;
		if (state == State.gif || state == State.gifPalette) {
			cameraUsed = gifCaptureCamera;
		} else {
			cameraUsed = captureCamera;
		}

		cameraUsed.enabled = true;
		if(cameraRect != null) {
			cameraUsed.pixelRect = (Rect)cameraRect;
		}

		// Disabling turns off only the square camera and its roots; the GIF camera and GIF roots
		// are left as they are.
		if(state == State.disabled) {
			captureCamera.enabled = false;
			highscoreRoot.SetActive(false);
			characterRoot.SetActive(false);
			badge.sprite = null;
			for(int i = 0; i < logoSprites.Count; i++) {
				logoSprites[i].sprite = null;
			}
		} else {
			cameraUsed.enabled = true;
			highscoreRoot.SetActive(state == State.highscore);
			characterRoot.SetActive(state == State.character);
			gifRoot.SetActive(state == State.gif || state == State.gifPalette);
			gifPaletteRoot.SetActive(state == State.gifPalette);
			string path = "UI/Badge_GooglePlay";
			badge.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
			string logoPath;
			// Chinese gets its own logo; every other language uses the default logo.
			if(Language.CurrentLanguage() == LanguageCode.ZH) {
				logoPath = "UI/fluffylogo_zh";
			} else {
				logoPath = "UI/fluffylogo";
			}
			for(int i = 0; i < logoSprites.Count; i++) {
				logoSprites[i].sprite = Resources.Load(logoPath, typeof(Sprite)) as Sprite;
			}
		}
	}

	public void DisableGifCamera() {
		gifRoot.SetActive(false);
		gifPaletteRoot.SetActive(false);
		gifCaptureCamera.enabled = false;
	}

	public void EnableGifCamera(bool palette) {
		gifRoot.SetActive(!palette);
		gifPaletteRoot.SetActive(palette);
		gifCaptureCamera.enabled = true;
	}

	public Camera GetCaptureCamera(bool gifCamera) {
		if(gifCamera) {
			return gifCaptureCamera;
		} else {
			return captureCamera;
		}
	}
}
