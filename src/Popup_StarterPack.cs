/*
 * Presents the starter pack purchase: three random locked characters plus the first
 * coin-multiplier character, with a diamond reward and price taken from InAppManager's product.
 * Setup stores those four characters in InAppManager.offeredCharacters and requests all four
 * models. It also caches the localized time strings that Tick uses for the countdown to
 * MonetizationManager's end time. Buying goes through InAppManager.BuyProduct, whose callback
 * PurchaseSuccessful selects the multiplier character, saves, celebrates and closes the popup.
 * OnDisable returns every model that has loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;
using System;

public class Popup_StarterPack : Popup
{
    public TextMeshProUGUI characterLabel;
    public TextMeshProUGUI percentOffLabel;
    public TextMeshProUGUI diamondAmountLabel;
    public TextMeshProUGUI offerEndsInLabel;
    public TextMeshProUGUI purchaseLabel;
    public TextMeshProUGUI multiplyCharacterTitle;
    /// <summary>
    /// Public, but Setup replaces it with the first coin-multiplier character it finds.
    /// </summary>
    public GameManager.Character multiplyCharacter;

    public int percentOff = 50;
    public List<Transform> characterRoots;
    public Transform multiplyCharacterRoot;
    public string starterPackId = "starterpack";

    private List<GameManager.Character> offeredCharacters;
    private List<ResourceManager.ResourceObject> characterInstances;
    private DateTime offerEndTimer;
    /// <summary>
    /// Remaining seconds from the previous update; Tick compares the rounded values to decide when
    /// to redraw.
    /// </summary>
    private double lastSecondsLeft;
    private string offerEndsString;
    private string hours;
    private string minutes;
    private string seconds;
    private string lastChance;
    private int diamondsOffered;

    public override void Setup()
    {
        base.Setup();

        
        InAppManager.Product product = InAppManager.Instance.GetProduct(starterPackId);
        offeredCharacters = GameManager.Instance.GetRandomLockedCharacters(3);

        List<GameManager.Character> characters = GameManager.Instance.GetCharacters();
        // Takes the first multiplier character in list order. If none exists, the value that was
        // already assigned is kept.
        for(int i = 0; i < characters.Count; ++i)
        {
            if(characters[i].isCoinMultiplierCharacter)
            {
                multiplyCharacter = characters[i];
                break;
            }
        }

        InAppManager.Instance.offeredCharacters.Clear();
        // The list is rebuilt from the three offered characters, and the multiplier character is
        // added last, making four entries.
        InAppManager.Instance.offeredCharacters = new List<GameManager.Character>(offeredCharacters);
        InAppManager.Instance.offeredCharacters.Add(multiplyCharacter);

        offerEndTimer = MonetizationManager.Instance.GetStarterPackEndTime();
        offerEndsString = Language.Get("POPUP_STARTERPACK_ENDSIN");
        // Each size tag shrinks its unit word. Hours and minutes end with a space because seconds
        // may follow them.
        hours = "<size=-20>" + Language.Get("TIME_HOURS") + " </size>";
        minutes = "<size=-20>" + Language.Get("TIME_MINUTES") + " </size>";
        seconds = "<size=-20>" + Language.Get("TIME_SECONDS") + "</size>";
        lastChance = Language.Get("POPUP_STARTERPACK_LASTCHANCE");

        diamondsOffered = product.diamondReward;
        diamondAmountLabel.text = diamondsOffered.ToString();
        // The count text is fixed at 3, matching the three characters requested above.
        characterLabel.text = Language.Get("POPUP_STARTERPACK_CHARACTERS").Replace("<AMOUNT>", "3");
        percentOffLabel.text = Language.Get("POPUP_STARTERPACK_OFF").Replace("<PERCENT>", percentOff + "%");
        purchaseLabel.text = Language.Get("BUTTON_BUYFOR").Replace("<AMOUNT>", product.price);
        multiplyCharacterTitle.text = Language.Get(multiplyCharacter.id);

        TimeSpan countdown = offerEndTimer - System.DateTime.UtcNow;
        // Seeding with the current time means the label is first written at the first
        // rounded-second change, within about a second of opening.
        lastSecondsLeft = countdown.TotalSeconds;

        // This is only a capacity. CharacterLoaded adds both the offered models and the multiplier
        // model, so the list can reach four.
        characterInstances = new List<ResourceManager.ResourceObject>(offeredCharacters.Count);
        for (int i = 0; i < offeredCharacters.Count; ++i)
        {
            // characterRoots needs one entry per offered character, so at least three.
            ResourceManager.Instance.GetResource("Characters/" + offeredCharacters[i].asset, characterRoots[i], 170f, Vector3.zero, true, CharacterLoaded);
        }

        ResourceManager.Instance.GetResource("Characters/" + multiplyCharacter.asset, multiplyCharacterRoot, 250f, Vector3.zero, true, CharacterLoaded);
    }

    public void CharacterLoaded(ResourceManager.ResourceObject loadedCharacter)
    {
        loadedCharacter.resource.SetLayerRecursively("Popup");
        loadedCharacter.resource.GetComponent<Character>().SetToUILayer("Popup");
        characterInstances.Add(loadedCharacter);
    }

    public override void Tick()
    {
        base.Tick();
        TimeSpan countdown = offerEndTimer - System.DateTime.UtcNow;

        // Comparing rounded seconds rebuilds the label about once a second instead of every frame.
        // For example, 3600.4 to 3599.4 rounds 3600 to 3599 and triggers a redraw.
        if(Mathf.RoundToInt((float)lastSecondsLeft) != Mathf.RoundToInt((float)countdown.TotalSeconds))
        {
            if (countdown.TotalSeconds > 0d)
            {
                string countString = string.Empty;
                // Parts equal to zero are left out. A countdown of 2 h 0 m 30 s becomes "2" with
                // the hours unit, then "30" with the seconds unit.
                if (countdown.Hours > 0)
                    countString += countdown.Hours + hours;

                if (countdown.Minutes > 0)
                    countString += countdown.Minutes + minutes;

                if (countdown.Seconds > 0)
                    countString += countdown.Seconds + seconds;

                offerEndsInLabel.text = offerEndsString.Replace("<COUNTDOWN>", "\n" + countString);
            }
            else
            {
                // Once the end time has passed, the last-chance text replaces the countdown.
                offerEndsInLabel.text = lastChance;
            }

            lastSecondsLeft = countdown.TotalSeconds;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void PurchaseSuccessful(InAppManager.Product product)
    {
        // The callback ignores any product that is not the starter pack.
        if (product.universalId == starterPackId)
        {
            GameManager.Instance.SelectCharacter(multiplyCharacter.id);
            CloudManager.Instance.SaveToDisk();

            // The background transition runs only when the active menu is not the main screen.
            if (UIManager.Instance.GetActiveMenu().menuID != "MENU_MAINSCREEN")
            {
                GameManager.Instance.TransitionBackground();
            }

            PoolObject confetti = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_ConfettiPopup", null, new Vector3(0, 0, 0));
            confetti.transform.localScale = Vector3.one;

            MasterAudio.PlaySound("sfx_confetti");

            Messenger.Broadcast<GameEvent>("Game Event", GameEvent.BoughtStarterPack);
            PopOut();
        }
    }

    public void OnClickBuy()
    {
        InAppManager.Product product = InAppManager.Instance.GetProduct(starterPackId);
        InAppManager.Instance.BuyProduct(product, PurchaseSuccessful);
    }

    public void OnClickClose()
    {
        PopOut();
    }

    private void OnDisable()
    {
        // Null until Setup runs, which the check allows for when the popup is disabled before ever
        // being set up.
        if(characterInstances != null)
        {
            for (int i = 0; i < characterInstances.Count; ++i)
            {
                ResourceManager.Instance.ResetResource(characterInstances[i]);
            }

            characterInstances.Clear();
        }
    }
}
