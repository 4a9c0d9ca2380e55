/*
 * One main-screen entry: its id is matched against the end-screen entry list, fallbackList names
 * the ids that may replace it, and Awake caches its LayoutElement min height as yOffset and its
 * Animator for the menu's stagger and column offset.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class Menu_MainScreen_Alternative : MonoBehaviour {
	public  string         id;
	public  List<string>   fallbackList;
	public  bool           interactable;

	[HideInInspector] public float yOffset;
	[HideInInspector] public Animator alternativeAnimator;


	void Awake() {
		yOffset = GetComponent<UnityEngine.UI.LayoutElement>().minHeight;
		alternativeAnimator = GetComponent<Animator>();
	}


	public virtual void Setup () {}


	public void DeactivateAlternative () {
		gameObject.SetActive(false);
	}
}
