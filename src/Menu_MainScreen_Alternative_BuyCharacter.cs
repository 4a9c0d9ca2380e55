/*
 * Entry offering to buy the character currently being tested, for diamonds plus bonus coins. Setup
 * releases any previously loaded model, requests the test character's model asynchronously under
 * characterRoot and fills the labels; CharacterLoaded keeps the result and moves it to the UI
 * layer. A click forwards cost and extraCoins to the main screen's BuyTestCharacter, which
 * refreshes the entries on success.
 */
using UnityEngine;
using TMPro;

public class Menu_MainScreen_Alternative_BuyCharacter : Menu_MainScreen_Alternative {
	public  int              extraCoins = 1000;

	public  Menu_MainScreen  mainScreen;
	public  TextMeshProUGUI  titleLabel;
	public  TextMeshProUGUI  extraLabel;
	public  TextMeshProUGUI  costLabel;
	public  Transform        characterRoot;
	public  int              cost;

	private ResourceManager.ResourceObject characterResource;
	private GameManager.Character testCharacter;
	private GameObject character;




	public override void Setup () {
		// The model from the previous Setup is released before a new one is requested.
		if(character) {
			ResourceManager.Instance.ResetResource(characterResource);
			characterResource = null;
		}
        InstantiateCharacter(characterRoot.transform, 0.0f);

		SetupText();
	}


	// ------------------------------------- CHARACTER STUFF ----------------------------------------

	private void InstantiateCharacter(Transform characterRoot, float xPos) {
		// Get character
		string testCharacterId = MonetizationManager.Instance.GetTestCharacterId();
		// The character is looked up from the id MonetizationManager reports as under test, so a
		// change there changes the model after the next Setup.
		testCharacter          = GameManager.Instance.GetCharacter(testCharacterId);
		string characterAsset  = testCharacter.asset;

		// Instantiate new
		ResourceManager.Instance.GetResource("Characters/" + characterAsset, 
			characterRoot, 260f, new Vector3(xPos, 0f), true, CharacterLoaded);
    }


    public void CharacterLoaded (ResourceManager.ResourceObject loadedCharacter) 
    {
		character = loadedCharacter.resource;
		character.GetComponent<Character>().SetToUILayer("UI");
		character.SetLayerRecursively("UI");

		characterResource = loadedCharacter;
    }


	private void OnDisable() {
		if(character) {
			ResourceManager.Instance.ResetResource(characterResource);
			characterResource = null;
		}
	}






	// ------------------------------------------ TEXT ----------------------------------------------

	private void SetupText() {
		int testingLeftAmount = MonetizationManager.Instance.GetTestsLeft();
		if(testingLeftAmount > 1) {
			// The title depends on tests left: above 1 uses the plural text, exactly 1 the
			// singular, 0 or less the final text without an amount.
			titleLabel.text = Language.Get("ALTERNATIVES_BUYCHARACTER").Replace("<AMOUNT>", testingLeftAmount.ToString());
		}
		else if(testingLeftAmount == 1) {
			titleLabel.text = Language.Get("ALTERNATIVES_BUYCHARACTER_ONE").Replace("<AMOUNT>", testingLeftAmount.ToString());
		}
		else {
			titleLabel.text = Language.Get("ALTERNATIVES_BUYCHARACTERFINAL");
		}

		costLabel .text = Language.Get("ALTERNATIVES_BUYCHARACTER_COST")
			.Replace("<COST>", cost.ToString() + "<nobr> </nobr><sprite name=diamond>");
		extraLabel.text = Language.Get("ALTERNATIVES_COINS")
			.Replace("<AMOUNT>", "\n" + (extraCoins * MonetizationManager.Instance.coinMultiplier).ToString() + "<nobr> </nobr><sprite name=coin>");
	}


	public void OnClickBuyCharacterAndCoin() {
		mainScreen.BuyTestCharacter(cost, extraCoins);
	}


	public void ChangedLanguage(LanguageCode code) {
		// Text is rebuilt only once MonetizationManager exists, since SetupText reads test counts
		// from it.
		if(MonetizationManager.Instance) {
			SetupText();
		}
	}
}
