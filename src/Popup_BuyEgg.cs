using UnityEngine;
using TMPro;

/// <summary>
/// Buys an egg for the selected slot: a regular egg for coins or a golden egg for diamonds. Serves
/// both POPUP_BUYEGG and POPUP_BUYEGGREMINDER; the reminder has no slot picked, so an empty one is
/// found.
/// </summary>
public class Popup_BuyEgg : Popup
{
    public TextMeshProUGUI regularCostLabel;
    public TextMeshProUGUI goldenCostLabel;

    public override void Setup()
    {
        base.Setup();

        // The tutorial's first egg is free.
        if (MonetizationManager.Instance.tutorialState == MonetizationManager.TutorialState.buyFirstEgg)
        {
            regularCostLabel.text = Language.Get("TUTORIAL_FREE");
        }
        else
        {
            regularCostLabel.text = Language.Get("BUTTON_BUYFOR").Replace("<AMOUNT>", MonetizationManager.Instance.regularEggCost + "<nobr> </nobr><sprite name=coin>");
        }

        goldenCostLabel.text = Language.Get("BUTTON_BUYFOR").Replace("<AMOUNT>", MonetizationManager.Instance.goldenEggCost + "<nobr> </nobr><sprite name=diamond>");
    }

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickRegular()
    {
        bool isFree = MonetizationManager.Instance.tutorialState == MonetizationManager.TutorialState.buyFirstEgg;
        if (isFree || GameManager.Instance.ChangeCoins(-MonetizationManager.Instance.regularEggCost))
        {
            BuyEgg(MonetizationManager.EggType.regular);
        }
        else
        {
            // Short of coins: the coin shop opens and this popup is requested again after it.
            UIManager.Instance.PopIn("POPUP_BUYCOINS");
            UIManager.Instance.PopIn(popupID, true);
        }
    }

    public void OnClickGolden()
    {
        if (GameManager.Instance.ChangeDiamonds(-MonetizationManager.Instance.goldenEggCost))
        {
            BuyEgg(MonetizationManager.EggType.golden);
        }
        else
        {
            UIManager.Instance.PopIn("POPUP_BUYDIAMONDS");
            UIManager.Instance.PopIn(popupID, true);
        }
    }

    public void OnClickClose()
    {
        // Every caller pushed its menu out before opening this popup.
        PopOut();
        UIManager.Instance.PushIn("MENU_MAINSCREEN");
    }

    private void BuyEgg(MonetizationManager.EggType eggType)
    {
        // A slot that is unset or already holds an egg is never overwritten while an empty one
        // is left.
        MonetizationManager.EggSlot egg = MonetizationManager.Instance.GetSelectedEgg();
        bool findEmptySlot = egg == null || egg.eggType != MonetizationManager.EggType.empty;
        MonetizationManager.Instance.BuySelectedEgg(eggType, findEmptySlot);
        OnClickClose();
    }
}
