/*
 * Offers three random locked characters together for one diamond price. Setup chooses them once
 * per popup instance and closes the popup if fewer than three locked characters remain. When that
 * happens PopIn never shows it. Each model loads asynchronously and CharacterLoaded matches it
 * back to its slot by parent transform. A purchase spends the diamonds and unlocks every slot's
 * character. If there are too few diamonds, the diamond shop opens and this offer is queued again.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;

public class Popup_SpecialOffer : Popup
{
    /// <summary>
    /// Price in diamonds, shown on the buy label and deducted by OnClickPurchase.
    /// </summary>
    public int cost = 10;
    public TextMeshProUGUI costLabel;
    public List<OfferedCharacter> characters;

    private List<GameManager.Character> offeredCharacters;
    private Animator offerAnimator;
    /// <summary>
    /// Becomes true once three characters have been picked, so later openings reuse the same offer.
    /// </summary>
    private bool hasCharacters;

    public override void Initialize()
    {
        base.Initialize();
        offerAnimator = GetComponent<Animator>();
    }

    public override void Setup()
    {
        base.Setup();

        if (!hasCharacters)
        {
            offeredCharacters = GameManager.Instance.GetRandomLockedCharacters(3);

            //if there aren't 3 items left to offer, don't open
            if (offeredCharacters.Count < 3)
            {
                PopOut();
                return;
            }

            hasCharacters = true;
        }

        costLabel.text = Language.Get("BUTTON_BUYFOR").Replace("<AMOUNT>", cost + "<nobr> </nobr><sprite name=diamond>");

        // characters needs at least three slots, since one is indexed for each offered character.
        for(int i = 0; i < offeredCharacters.Count; ++i)
        {
            characters[i].character = offeredCharacters[i];
            characters[i].characterName.text = offeredCharacters[i].name;
            ResourceManager.Instance.GetResource("Characters/" + offeredCharacters[i].asset, characters[i].characterRoot, 300f, Vector3.zero, true, CharacterLoaded);
        }
    }

    public override void PopIn()
    {
        // Setup pops the offer out when fewer than three characters are left, so it stays out.
        if (hasCharacters)
        {
            base.PopIn();
        }
    }

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void CharacterLoaded(ResourceManager.ResourceObject loadedCharacter)
    {
        // If no slot's root matches the loaded model's parent, the model is assigned to slot 0.
        int characterIndex = 0;

        for(int i = 0; i < characters.Count; ++i)
        {
            if(characters[i].characterRoot == loadedCharacter.parent)
            {
                characterIndex = i;
                break;
            }
        }

        characters[characterIndex].characterObject = loadedCharacter.resource;
        characters[characterIndex].characterObject.GetComponent<Character>().SetToUILayer("Popup");
        characters[characterIndex].characterObject.SetLayerRecursively("Popup");

        characters[characterIndex].characterResource = loadedCharacter;
    }

    public void OnClickClose()
    {
        PopOut();
    }

    public void OnClickPurchase()
    {
        // ChangeDiamonds returns true only when the deduction happened. Unlocking, effects,
        // analytics and the save all depend on it.
        if (GameManager.Instance.ChangeDiamonds(-cost))
        {
            // Every slot's character is unlocked, whichever one the player taps later in
            // OnClickPlay.
            for (int i = 0; i < characters.Count; ++i)
                GameManager.Instance.UnlockCharacter(characters[i].character.id);

            PoolObject confetti = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_ConfettiPopup", null, new Vector3(0, 0, 0));
            confetti.transform.localScale = Vector3.one;

            MasterAudio.PlaySound("sfx_confetti");
            // The Purchased flag switches the animator to its bought state; the popup itself stays
            // open.
            offerAnimator.SetBool("Purchased", true);
            AnalyticsManager.Instance.BoughtSpecialOffer();
            CloudManager.Instance.SaveToDisk();
        }
        else
        {
            // The diamond shop is opened, then this offer is queued again with the extra true
            // argument.
            UIManager.Instance.PopIn("POPUP_BUYDIAMONDS");
            UIManager.Instance.PopIn("POPUP_SPECIALOFFER", true);
        }
    }

    public void OnClickPlay(int index)
    {
        GameManager.Instance.SelectCharacter(characters[index].character.id);
        PopOut();
    }

    public void OnClickGetMoreDiamonds()
    {
        UIManager.Instance.PopIn("POPUP_BUYDIAMONDS");
        UIManager.Instance.PopIn("POPUP_SPECIALOFFER", true);
    }

    [System.Serializable]
    public class OfferedCharacter
    {
        public Transform characterRoot;
        public TextMeshProUGUI characterName;
        [HideInInspector] public GameManager.Character character;
        [HideInInspector] public GameObject characterObject;
        [HideInInspector] public ResourceManager.ResourceObject characterResource;
    }

    private void OnDisable()
    {
        for(int i = 0; i < characters.Count; ++i)
        {
            // Only slots whose model has loaded are reset. The characterObject reference itself is
            // left in place.
            if (characters[i].characterObject)
            {
                ResourceManager.Instance.ResetResource(characters[i].characterResource);
                characters[i].characterResource = null;
            }
        }
    }
}
