/*
 * Points the TextMeshPro font asset's fallback list at the font set for the current language, at
 * start and whenever ChangedLanguage is called, and persists across scenes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FontHandler : MonoBehaviour {
	[Serializable]
	public class FontFallback {
		public LanguageCode languageCode;
		public string languageFont;
	}

	public TMP_FontAsset fontAsset;
	public List<FontFallback> fontFallbacks;

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		CheckFallbackFont();
	}

	public void ChangedLanguage(LanguageCode code) {
		CheckFallbackFont();
	}

	void CheckFallbackFont() {
		LanguageCode code = Language.CurrentLanguage();
		for(int i = 0; i < fontFallbacks.Count; i++) {
			if(fontFallbacks[i].languageCode == code) {
				// Only the first matching entry is used; with no match the existing fallbacks
				// stay.
				fontAsset.fallbackFontAssets.Clear();
				fontAsset.fallbackFontAssets.Add(Resources.Load("UI/Fonts/" + fontFallbacks[i].languageFont, typeof(TMP_FontAsset)) as TMP_FontAsset);
				return;
			}
		}
	}
}
