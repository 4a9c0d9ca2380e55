/*
 * Handles in-app purchases through Prime31.IAP for a fixed list of products set in the inspector.
 * Startup starts the plugin with androidKey and asks the store for every product's data, and the
 * reply copies the store's price strings onto the matching products. BuyProduct remembers one
 * completion callback and starts a consumable purchase. On success, PurchaseComplete grants the
 * product's diamonds, coins or starter-pack characters, marks the user as paying and calls that
 * callback.
 */
using System.Collections.Generic;
using Prime31;
using System;
using UnityEngine;

public class InAppManager : Manager
{

    public static InAppManager Instance { get; private set; }

    /// <summary>
    /// Matched to store ids by either iOSid or androidId. GetProduct looks them up by universalId
    /// instead.
    /// </summary>
    public Product[] products;
    public string androidKey;


    /// <summary>
    /// Holds only the most recent BuyProduct callback, so a second purchase started before the
    /// first completes replaces it.
    /// </summary>
    private Action<Product> inAppFinishedCallback;

    /// <summary>
    /// Unlocked in full when a starter-pack product is bought.
    /// </summary>
    public List<GameManager.Character> offeredCharacters;


    [Serializable]
    public class Product
    {
        public string universalId;
        public string iOSid;
        public string androidId;
        public int diamondReward;
        public int coinReward;
        public bool isStarterPack;
        public float defaultPrice;
        /// <summary>
        /// Store-formatted price, filled when the product list arrives. It is left unchanged when
        /// the store returns none.
        /// </summary>
        public string price;
    }

    public override void Initialize()
    {
        Instance = this;

    }

    public override void Startup()
    {
        base.Startup();
        Prime31.IAP.init(androidKey);

        // Builds two parallel arrays, one per platform, in the same order as products.
        string[] android = new string[products.Length];
        string[] ios = new string[products.Length];

        for (int i = 0; i < products.Length; i++)
        {
            android[i] = products[i].androidId;
            ios[i] = products[i].iOSid;
        }

        Prime31.IAP.requestProductData(ios, android, (List<IAPProduct> productList) =>
        {
            DidRecieveProductList(productList);
        });

    }

    public void BuyProduct(Product product, Action<Product> callback)
    {
        inAppFinishedCallback = callback;
        // The Android id is always used for the purchase.
        string productId = product.androidId;

        Prime31.IAP.purchaseConsumableProduct(productId, (bool didSucceed, string error) => { PurchaseComplete(productId, didSucceed, error); });

    }

    public Product[] GetProducts()
    {
        return products;
    }

    public Product GetProduct(string universalId)
    {
        for (int i = 0; i < products.Length; i++)
        {
            if (universalId == products[i].universalId)
            {
                return products[i];
            }
        }

        // Returns null when no product has that universalId.
        return null;
    }

    void PurchaseComplete(string productId, bool didSucceed, string error)
    {
        // A failed purchase does nothing, so the stored callback is never invoked.
        if (didSucceed)
        {
            for (int i = 0; i < products.Length; i++)
            {
                // Only the first matching product is rewarded, because the method returns after
                // handling it.
                if (productId == products[i].iOSid || productId == products[i].androidId)
                {
                    if (products[i].diamondReward > 0)
                    {
                        // Rewards are granted before the callback runs, so the caller sees the
                        // updated balances.
                        GameManager.Instance.ChangeDiamonds(products[i].diamondReward, true, Vector2.zero, 800f, true);
                    }

                    if (products[i].coinReward > 0)
                    {
                        GameManager.Instance.ChangeCoins(products[i].coinReward, true, Vector2.zero, 800f, true);
                    }

                    if (products[i].isStarterPack)
                    {
                        MonetizationManager.Instance.starterPackBought = true;
                        if(offeredCharacters.Count > 0)
                        {
                            for (int x = 0; x < offeredCharacters.Count; x ++)
                            {
                                GameManager.Instance.UnlockCharacter(offeredCharacters[x].id, true);

                            }
                        }
                    }

                    AnalyticsManager.Instance.AndroidPurchaseComplete(products[i]);
                    MonetizationManager.Instance.payingUser = true;
                    inAppFinishedCallback(products[i]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Compares every store entry with every local product. An empty price leaves that product
    /// unchanged and stops scanning local products for that store entry.
    /// </summary>
    void DidRecieveProductList(List<IAPProduct> productList)
    {
        for (int i = 0; i < productList.Count; i++)
        {
            for (int x = 0; x < products.Length; x++)
            {
                if (productList[i].productId == products[x].iOSid || productList[i].productId == products[x].androidId)
                {
                    if (!string.IsNullOrEmpty(productList[i].price))
                    {
                        products[x].price = productList[i].price;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }

}
