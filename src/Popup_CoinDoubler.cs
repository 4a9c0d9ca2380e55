using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Sells the coin-multiplier character for real money. InAppManager grants nothing for this
/// product, so a successful purchase unlocks the character here.
/// </summary>
public class Popup_CoinDoubler : Popup
{
    public TextMeshProUGUI characterLabel;
    public TextMeshProUGUI purchaseLabel;
    public string coinDoublerId = "coindoubler";

    private GameManager.Character multiplyCharacter;

    public override void Setup()
    {
        base.Setup();

        // Takes the first coin-multiplier character, as the starter pack does.
        List<GameManager.Character> characters = GameManager.Instance.GetCharacters();
        for (int i = 0; i < characters.Count; ++i)
        {
            if (characters[i].isCoinMultiplierCharacter)
            {
                multiplyCharacter = characters[i];
                break;
            }
        }

        InAppManager.Product product = InAppManager.Instance.GetProduct(coinDoublerId);
        characterLabel.text = Language.Get(multiplyCharacter.id);
        purchaseLabel.text = Language.Get("BUTTON_BUYFOR").Replace("<AMOUNT>", product.price);
    }

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void PurchaseSuccessful(InAppManager.Product product)
    {
        if (product.universalId == coinDoublerId)
        {
            GameManager.Instance.UnlockCharacter(multiplyCharacter.id, true);
            GameManager.Instance.SelectCharacter(multiplyCharacter.id);
            CloudManager.Instance.SaveToDisk();
            OnClickClose();
        }
    }

    public void OnClickBuy()
    {
        InAppManager.Product product = InAppManager.Instance.GetProduct(coinDoublerId);
        InAppManager.Instance.BuyProduct(product, PurchaseSuccessful);
    }

    public void OnClickClose()
    {
        PopOut();
        // The main screen pushes itself out before opening this popup; the character menu stays.
        if (!UIManager.Instance.IsAnyMenuActive())
        {
            UIManager.Instance.PushIn("MENU_MAINSCREEN");
        }
    }
}
