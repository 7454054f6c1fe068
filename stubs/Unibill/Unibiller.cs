// Stand-in for the billing plug-in (Unibill): not the plug-in's code, written from the game's
// calls. The products are the game's billing inventory (Resources/unibillInventory.txt: a product
// id and its price a line). It is ready on the next frame after Initialise and answers unpaid: a
// purchase completes no payment and GetPurchaseCount stays 0; restoring finds nothing and reports
// success. Only a test's own call completes a purchase (CompletePurchase).
using System;
using System.Collections.Generic;
using UnityEngine;
using Unibill;

namespace Unibill
{
    public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }
}

public class PurchasableItem
{
    public string Id;
    public string localizedPriceString;
    public decimal priceInLocalCurrency;
    public string isoCurrencySymbol;
}

public static class Unibiller
{
    public static Action<PurchasableItem> onPurchaseComplete;
    public static Action<UnibillState> onBillerReady;
    public static Action<bool> onTransactionsRestored;
    static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

    public static void Initialise()
    {
        foreach (string line in Resources.Load<TextAsset>("unibillInventory").text.Split('\n'))
        {
            string[] parts = line.Trim().Split(' ');
            if (parts.Length < 3) continue;
            items[parts[0]] = new PurchasableItem
            {
                Id = parts[0],
                priceInLocalCurrency = decimal.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
                isoCurrencySymbol = parts[2],
                localizedPriceString = parts[1] + " " + parts[2]
            };
        }
        new GameObject("Unibiller", typeof(BillerReady));
    }

    public static PurchasableItem GetPurchasableItemById(string id)
    {
        return items.ContainsKey(id) ? items[id] : null;
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        Debug.Log("Unibiller stand-in: no payment is made for " + (item == null ? "an unknown item" : item.Id));
    }

    public static void restoreTransactions()
    {
        if (onTransactionsRestored != null) onTransactionsRestored(true);
    }

    public static int GetPurchaseCount(string id)
    {
        return 0;
    }

    /// <summary>For tests only: completes a purchase as the store would once it is paid.</summary>
    public static void CompletePurchase(string id)
    {
        if (onPurchaseComplete != null) onPurchaseComplete(items[id]);
    }

    class BillerReady : MonoBehaviour
    {
        void Update()
        {
            if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
            Destroy(gameObject);
        }
    }
}
