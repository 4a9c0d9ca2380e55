/*
 * Shows up to three locked characters that the player can try from the main screen. Setup keeps
 * the same picks for a whole session and draws new ones when the session count changes or the list
 * is empty; otherwise it drops any picks unlocked since. Models load asynchronously through
 * ResourceManager, and CharacterLoaded matches each loaded object back to its slot by its parent
 * transform. Clicking a slot passes that character's id to the main screen. Loaded models are
 * released in Setup and OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Menu_MainScreen_Alternative_TestCharacter : Menu_MainScreen_Alternative 
{
	[Serializable]
	public class TestCharacter 
	{
		public GameObject root;
		[HideInInspector]
		public GameObject characterInstance;
		[HideInInspector]
		public GameManager.Character character;
		[HideInInspector]
		public ResourceManager.ResourceObject characterResource;
	}
	
	public Menu_MainScreen mainScreen;
	public List<TestCharacter> testCharacters;

	/// <summary>
	/// Picks carried across Setup calls within one session.
	/// </summary>
	private List<GameManager.Character> characters = new List<GameManager.Character>(3);
	private int lastSessionCount;
	
	public override void Setup()
	{
		int sessionCount = MonetizationManager.Instance.sessionCount;
		if (lastSessionCount != sessionCount || characters.Count == 0)
		{
			// get new random characters
			lastSessionCount = sessionCount;
			characters = GameManager.Instance.GetRandomLockedCharacters(3);
		}
		else 
		{
			// remove any unlocked characters
			for (int i = 0; i < characters.Count; ++i)
			{
				GameManager.Character character = GameManager.Instance.GetCharacter(characters[i].id);
				if (character.isUnlocked)
				{
					characters.RemoveAt(i);
					// Steps back so the item shifted into index i still gets checked. With [A,B,C]
					// and B unlocked, C moves to index 1 and is visited next.
					--i;
				}
			}
		}
		
		if (characters.Count == 0)
		{
			// skip this alternative
			gameObject.SetActive(false);
		}
		
		// Clear out the old characters
		for (int i = 0; i< testCharacters.Count; ++i)
		{
			// Releases through the resource manager rather than destroying; both references are
			// cleared, so a later call or OnDisable does not release the slot again.
			if (testCharacters[i].characterInstance != null)
			{
				ResourceManager.Instance.ResetResource(testCharacters[i].characterResource);
				testCharacters[i].characterResource = null;
				testCharacters[i].characterInstance = null;
			}
		}
		
		// load the new characters
		for (int i = 0; i < 3; ++i)
		{
			if (i < characters.Count)
			{
				testCharacters[i].root.SetActive(true);
				
				
				testCharacters[i].character = characters[i];
                // Results arrive in CharacterLoaded, which fills characterResource and
                // characterInstance.
                ResourceManager.Instance.GetResource("Characters/" + characters[i].asset, testCharacters[i].root.transform, 280, Vector3.zero, true, CharacterLoaded);
	    	}
			else 
			{
				testCharacters[i].root.SetActive(false);
			}
		}
	}
	
	public void CharacterLoaded(ResourceManager.ResourceObject loadedCharacter)
	{
		int index = 0;
		for (int i = 0; i < testCharacters.Count; ++i)
		{
			// The loaded object's parent is the root transform passed to GetResource, which
			// identifies the slot.
			if (testCharacters[i].root.transform == loadedCharacter.parent)
			{
				index = i;
				break;
			}
		}		
		
		testCharacters[index].characterResource = loadedCharacter;
		testCharacters[index].characterInstance = loadedCharacter.resource;
		testCharacters[index].characterInstance.GetComponent<Character>().SetToUILayer("UI");
		testCharacters[index].characterInstance.SetLayerRecursively("UI");
	}
	
	public void OnClickCharacter(GameObject characterRoot)
	{
		for (int i = 0; i < testCharacters.Count; ++i)
		{
			if (characterRoot == testCharacters[i].root)
			{
				mainScreen.TestCharacter(testCharacters[i].character.id);
				return;
			}
		}
	}
	
	/// <summary>
	/// Releases the loaded models through ResourceManager and clears both references, so Setup does
	/// not release them a second time.
	/// </summary>
	private void OnDisable()
	{
		for (int i = 0; i < testCharacters.Count; ++i)
		{
			if (testCharacters[i].characterInstance != null)
			{
				ResourceManager.Instance.ResetResource(testCharacters[i].characterResource);
				testCharacters[i].characterResource = null;
				testCharacters[i].characterInstance = null;
			}
		}
	}
}
