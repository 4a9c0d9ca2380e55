/*
 * Explains how to unlock a special character. If the player owns the character's unlock tip, the
 * popup shows the goal with a matching icon or model; otherwise it offers the tip for coins or
 * diamonds. SetCharacter must come before Setup, which reads ownsUnlockTip and passes it to
 * SetupPopupState. A successful purchase unlocks the tip and reruns SetupPopupState with true.
 * OnDisable destroys the icon and returns any loaded model to ResourceManager.
 */
using System;
using UnityEngine;

// Application Loop
public class Popup_SpecialCharacterHelp : Popup
{
    public RectTransform iconRoot     = null;
    public Animator      mainAnimator = null;

    public Animator buyCoinsAnimator   = null;
    public Animator buyDiamondsAnimator = null;

    public TMPro.TextMeshProUGUI costCoinsLabel   = null;
    public TMPro.TextMeshProUGUI costDiamondsLabel = null;
    public TMPro.TextMeshProUGUI  goalLabel   = null;
    public TMPro.TextMeshProUGUI  payLabel    = null;

    /// <summary>
    /// Set by SetCharacter; Setup, the buy handlers and SetupPopupState read it without a null
    /// check.
    /// </summary>
    GameManager.Character character = null;

    GameObject icon                                    = null;
    GameObject characterInstance                       = null;
    ResourceManager.ResourceObject characterResource   = null;

    public override void Setup()
    {
        base.Setup();

        // The nobr tag wraps the space between the price and its TextMeshPro sprite.
        costCoinsLabel.text = MonetizationManager.Instance.tipCostCoins.ToString() + "<nobr> </nobr><sprite name=coin>";
        costDiamondsLabel.text = MonetizationManager.Instance.tipCostDiamonds.ToString() + "<nobr> </nobr><sprite name=diamond>";
        // Reset on every opening so an earlier not-enough message does not persist.
        payLabel.text = Language.Get("POPUP_SPECIALCHARACTERHELP_PAY");

        bool ownsTip = character.ownsUnlockTip;

        SetupPopupState(ownsTip);
    }

    public override void Tick()
    {
        base.Tick();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void SetCharacter(GameManager.Character selectedCharacter)
    {
        character = selectedCharacter;
    }

    public void OnClickBuyCoins()
    {
        // ChangeCoins is given the negated cost and its result decides the outcome; on false the
        // tip stays locked and only the pay label changes.
        if (GameManager.Instance.ChangeCoins(-MonetizationManager.Instance.tipCostCoins, true, Vector2.zero))
        {
            GameManager.Instance.UnlockSpecialCharacterTip(character);

            SetupPopupState(true);

            AnalyticsManager.Instance.BoughtSecretInfo(character, "Coins");
        }
        else
        {
            payLabel.text = Language.Get("NOTENOUGHCOINS");
        }
    }
    
    /// <summary>
    /// Mirrors OnClickBuyCoins with the diamond price, analytics tag and message.
    /// </summary>
    public void OnClickBuyDiamonds()
    {
        if (GameManager.Instance.ChangeDiamonds(-MonetizationManager.Instance.tipCostDiamonds, true, Vector2.zero))
        {
            GameManager.Instance.UnlockSpecialCharacterTip(character);

            SetupPopupState(true);

            AnalyticsManager.Instance.BoughtSecretInfo(character, "Diamonds");
        }
        else
        {
            payLabel.text = Language.Get("NOTENOUGHDIAMONDS");
        }
    }

    public void OnClickClose()
    {
        PopOut();
    }

    private void SetupPopupState(bool ownsTip)
    {
        if (ownsTip)
        {
            // The owned view switches the main animator to the tip state and turns off both buy
            // buttons before filling in the goal.
            mainAnimator.SetBool("OwnsTip", true);

            buyCoinsAnimator.SetBool("Active", false);
            buyDiamondsAnimator.SetBool("Active", false);

            // Requirement types other than the four handled here leave goalLabel and the icon
            // unchanged.
            if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.CollectCoinsAcc)
            {
                GameManager.BackgroundData[] backgrounds = GameManager.Instance.GetBackgroundData();

                // With a background id only that background's coins count; with an empty id the
                // coins of every background are summed.
                if (!String.IsNullOrEmpty(character.specialCharacterRequirements.requirementId))
                {
                    int collected = 0;
                    for (int i = 0; i < backgrounds.Length; ++i)
                    {
                        // Matches by the background's enum name; if none matches, collected stays
                        // 0 and the full requirement is shown.
                        if (backgrounds[i].background.ToString() == character.specialCharacterRequirements.requirementId)
                        {
                            collected = backgrounds[i].coinsCollected;

                            break;
                        }
                    }

                    // The upper-cased requirement id doubles as the localisation key for the
                    // background name.
                    string background = Language.Get(character.specialCharacterRequirements.requirementId.ToUpper());
                    // Shows what remains: a requirement of 500 with 120 collected gives 380
                    // followed by the coin sprite.
                    string amount = (character.specialCharacterRequirements.requirementAmount - collected).ToString() + "<nobr> </nobr><sprite name=coin>";

                    string goalString = Language.Get("POPUP_SPECIALCHARACTERHELP_COINSGOAL").Replace("<BACKGROUND>", background).Replace("<AMOUNT>", amount);

                    goalLabel.text = goalString;

                    // The icon prefab is looked up by the same id under Backgrounds/Icon_.
                    icon = Instantiate(Resources.Load("Backgrounds/Icon_" + character.specialCharacterRequirements.requirementId, typeof(GameObject))) as GameObject;

                    icon.transform.SetParent(iconRoot);
                    icon.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    icon.transform.localPosition = new Vector3(0f, 80f, 0f);
                }
                else
                {
                    int collected = 0;
                    for(int i = 0; i < backgrounds.Length; ++i)
                    {
                        collected += backgrounds[i].coinsCollected;
                    }

                    string amount = (character.specialCharacterRequirements.requirementAmount - collected).ToString() + "<nobr> </nobr><sprite name=coin>";

                    goalLabel.text = Language.Get("POPUP_SPECIALCHARACTERHELP_COINSTOTALGOAL").Replace("<AMOUNT>", amount);
                    
                    icon = Instantiate(Resources.Load("Gifts/Coin", typeof(GameObject))) as GameObject;

                    icon.transform.SetParent(iconRoot);
                    icon.transform.localScale = new Vector3(220f, 220f, 220f);
                    icon.transform.localPosition = new Vector3(0f, -80f, 0f);
                }
            }
            else if(character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.DailyReward)
            {
                int days = 0;

                // Finds the reward day listed for this character; if it is not listed, days stays
                // 0.
                for (int i = 0; i < MonetizationManager.Instance.dailyRewardCharacters.Count; ++i)
                {
                    if (character.id == MonetizationManager.Instance.dailyRewardCharacters[i].characterId)
                    {
                        days = MonetizationManager.Instance.dailyRewardCharacters[i].day;

                        break;
                    }
                }

                string goalString = Language.Get("POPUP_SPECIALCHARACTERHELP_DAILYGOAL").Replace("<DAYS>", days.ToString());

                goalLabel.text = goalString;

                icon = Instantiate(Resources.Load("Gifts/DailyIcon", typeof(GameObject))) as GameObject;

                icon.transform.SetParent(iconRoot);
                icon.transform.localScale = Vector3.one;
                icon.transform.localPosition = new Vector3(0f, -25f, 0f);
            }
            else if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.JumpPlatformsAcc)
            {
                // Same lookup by background name as the coin goal, reading platformsJumped
                // instead; the remaining amount is plain text with no sprite.
                GameManager.BackgroundData[] backgrounds = GameManager.Instance.GetBackgroundData();

                int collected = 0;
                for (int i = 0; i < backgrounds.Length; ++i)
                {
                    if (backgrounds[i].background.ToString() == character.specialCharacterRequirements.requirementId)
                    {
                        collected = backgrounds[i].platformsJumped;

                        break;
                    }
                }

                string background = Language.Get(character.specialCharacterRequirements.requirementId.ToUpper());
                string amount = (character.specialCharacterRequirements.requirementAmount - collected).ToString();

                string goalString = Language.Get("POPUP_SPECIALCHARACTERHELP_PLATFORMSGOAL").Replace("<BACKGROUND>", background).Replace("<AMOUNT>", amount);

                goalLabel.text = goalString;

                icon = Instantiate(Resources.Load("Backgrounds/Icon_" + character.specialCharacterRequirements.requirementId, typeof(GameObject))) as GameObject;

                icon.transform.SetParent(iconRoot);
                icon.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                icon.transform.localPosition = new Vector3(0f, 80f, 0f);
            }
            else if (character.specialCharacterRequirements.requirementType == GameManager.SpecialRequirement.Highscore)
            {
                // For a highscore goal the requirement id names another character: it supplies the
                // label key and the model that is loaded into iconRoot through CharacterLoaded
                // instead of an icon.
                string characterName = Language.Get(character.specialCharacterRequirements.requirementId.ToUpper());
                string amount = character.specialCharacterRequirements.requirementAmount.ToString();
                string goalString = Language.Get("POPUP_SPECIALCHARACTERHELP_HIGHSCOREGOAL").Replace("<CHARACTER>", characterName).Replace("<AMOUNT>", amount);

                goalLabel.text = goalString;

                ResourceManager.Instance.GetResource("Characters/" + character.specialCharacterRequirements.requirementId, iconRoot, 450f, new Vector3(0f, -75f, 0f), true, CharacterLoaded);
            }
        }
        else
        {
            // Without the tip both buy buttons are active and no goal or icon is created.
            mainAnimator.SetBool("OwnsTip", false);
            
            buyCoinsAnimator.SetBool("Active", true);
            buyDiamondsAnimator.SetBool("Active", true);
        }
    }

    public void CharacterLoaded(ResourceManager.ResourceObject loadedCharacter)
    {
        // Receives the highscore-goal model; the resource is stored so OnDisable can hand it back
        // through ResetResource.
        characterInstance = loadedCharacter.resource;

        characterInstance.SetLayerRecursively("Popup");
        characterInstance.GetComponent<Character>().SetToUILayer("Popup");

        characterResource = loadedCharacter;
    }

    private void OnDisable()
    {
        // Clears what SetupPopupState created so a later opening starts without an old icon or
        // model.
        if (icon)
        {
            Destroy(icon);
        }

        if (characterInstance)
        {
            ResourceManager.Instance.ResetResource(characterResource);
            characterResource = null;
        }
    }
}
