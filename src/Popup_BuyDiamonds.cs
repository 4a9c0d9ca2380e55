using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Shop of the real-money products that pay diamonds, or coins when sellsCoins is set. Serves
/// POPUP_BUYDIAMONDS and POPUP_BUYCOINS. InAppManager grants the reward once a purchase succeeds.
/// </summary>
public class Popup_BuyDiamonds : Popup
{
    public bool sellsCoins;
    public List<ProductEntry> entries;

    [System.Serializable]
    public class ProductEntry
    {
        public GameObject root;
        public TextMeshProUGUI amountLabel;
        public TextMeshProUGUI priceLabel;
        [HideInInspector] public InAppManager.Product product;
    }

    public override void Setup()
    {
        base.Setup();

        // Products fill the entries in order; the starter pack also pays diamonds but is sold by
        // its own popup. Entries left over are hidden.
        InAppManager.Product[] products = InAppManager.Instance.GetProducts();
        int entryIndex = 0;
        for (int i = 0; i < products.Length && entryIndex < entries.Count; ++i)
        {
            int reward = sellsCoins ? products[i].coinReward : products[i].diamondReward;
            if (reward <= 0 || products[i].isStarterPack)
            {
                continue;
            }

            string amount;
            if (sellsCoins)
            {
                amount = Mathf.RoundToInt(reward * MonetizationManager.Instance.coinMultiplier) + "<nobr> </nobr><sprite name=coin>";
            }
            else
            {
                amount = reward + "<nobr> </nobr><sprite name=diamond>";
            }

            entries[entryIndex].product = products[i];
            entries[entryIndex].amountLabel.text = amount;
            entries[entryIndex].priceLabel.text = products[i].price;
            entries[entryIndex].root.SetActive(true);
            entryIndex++;
        }

        for (int i = entryIndex; i < entries.Count; ++i)
        {
            entries[i].root.SetActive(false);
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

    public void OnClickBuy(int index)
    {
        InAppManager.Instance.BuyProduct(entries[index].product, PurchaseSuccessful);
    }

    public void PurchaseSuccessful(InAppManager.Product product)
    {
        CloudManager.Instance.SaveToDisk();
        PopOut();
    }

    public void OnClickClose()
    {
        PopOut();
    }
}
