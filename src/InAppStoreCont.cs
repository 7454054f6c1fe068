/*
 * Builds and maintains the in-app store list. StageInit calls InitButtons, which clones the
 * template row once for each eligible prototype, stacks the rows downward and sizes the container
 * to fit. Non-money purchases go through HandleInAppPurchase, whose BoughtInAppItem event lets
 * PayForPurchase hand the item to the Model and rebuild the list. Money purchases start in
 * HandleMoneyPurchase and return through HandleSuccessfulPurchase, which counts the purchase,
 * raises the reward event and rebuilds through the static instance set in OnEnable. Each rebuild
 * destroys every row and runs InitButtons again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Describes one store item. A price above zero offers that currency. When all three prices are
/// zero, the item gets a video button if a video reward is available. For DiamondPurchase items,
/// param1 holds the diamond count.
/// </summary>
[System.Serializable]
public class StoreItemPrototype
{
    public string id;
    public string title;
    public string description;
    public int coinPrice;
    public int gemPrice;
    public int moneyPrice;
    public InAppStoreButton.Type type;
    /// <summary>
    /// Ids that each need at least one purchase before this item is listed or can be bought.
    /// </summary>
    public List<string> prerequisites;
    public string iconPath;
    /// <summary>
    /// Product id sent to PSDKManager for pricing and purchase, and matched in
    /// HandleSuccessfulPurchase to find the item again.
    /// </summary>
    public string unibillID;
    
    public float param1;
    public float param2;
}


public class InAppStoreCont : MonoBehaviour
{
    public RectTransform buttonContainer;
    public RectTransform buttonTemplate;
    public List<InAppStoreButton> buttons;
    /// <summary>
    /// Read by each row's UpdatePrices to decide whether free items show a video button.
    /// </summary>
    public static bool isVideoRewardAvailable;

    /// <summary>
    /// Set in OnEnable so the static HandleSuccessfulPurchase can rebuild this store's rows.
    /// </summary>
    private static InAppStoreCont instance;

    private float buttonSpacing;

    void OnEnable()
    {
        instance = this;
        EventManager.StageInit 				+= InitButtons;
        EventManager.BoughtInAppItem		+= PayForPurchase;
        EventManager.UpdateCoinLabel        += CheckIfNewItems;
    }
    
    void OnDisable()
    {
        EventManager.StageInit 				-= InitButtons;
        EventManager.BoughtInAppItem		-= PayForPurchase;
        EventManager.UpdateCoinLabel        -= CheckIfNewItems;
    }

    /// <summary>
    /// The counter advances only for listed items, so rows stay gapless. The height is the row
    /// count times the row height plus a third of one row, so 4 rows of 90 give 4*90 + 30 = 390.
    /// </summary>
    private void InitButtons()
    {
        int _itemsCountRef = 0;
        foreach (KeyValuePair<string, StoreItemPrototype> _item in Settings.StoreItemPrototypes)
        {
            if (!MeetsRequirements(_item.Value)) 
                continue;

            // Once Model.boughtAnything is 1, the removeads item is left out of the list.
            if (_item.Key == "removeads" && Model.boughtAnything == 1)
                continue;

            CreateButton(_item.Value, _itemsCountRef);
            _itemsCountRef ++;
        }
        
        float height = _itemsCountRef * buttonTemplate.rect.height + (buttonTemplate.rect.height / 3);
        buttonContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height );
        // CreateButton activates each clone itself, so hiding the template here does not hide rows
        // made in later rebuilds.
        buttonTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clones the template under the same parent, copies its anchoring and moves it down by index
    /// rows. With 90-unit rows and zero spacing, index 2 sits 180 below the template.
    /// </summary>
    private void CreateButton(StoreItemPrototype prot, int index)
    {
        GameObject sub = Utils.InstantiateUnderParent(buttonTemplate.gameObject, buttonTemplate.parent);
        sub.SetActive(true);
        sub.name = prot.id + " Btn";
        RectTransform t = sub.transform as RectTransform;
        
        // Copying the anchor and offsets puts the clone on the template's spot before the downward
        // shift is applied.
        t.anchoredPosition = buttonTemplate.anchoredPosition;
        t.offsetMin = buttonTemplate.offsetMin;
        t.offsetMax = buttonTemplate.offsetMax;
        
        Vector2 pos = t.anchoredPosition;
        pos.y -= (index * (buttonTemplate.rect.height + buttonSpacing));
        t.anchoredPosition = pos;
        
        InAppStoreButton b = sub.GetComponent<InAppStoreButton>();
        b.InitButton(prot);
        buttons.Add(b);
    }

    private void CreateButtonInBetween(StoreItemPrototype prot, int index)
    {
        string s = "BEFORE ::: ";
        foreach (InAppStoreButton b in buttons)
        {
            s += "[" + b.name + "|" + (b.transform as RectTransform).anchoredPosition.y / buttonTemplate.rect.height + "]";
        }
        Debug.Log(s);

        // Moves every row from index onward down by one row height plus spacing, opening a slot.
        for (int i = index; i < buttons.Count; i ++ )
        {
            GameObject button = buttons[i].gameObject;
            RectTransform t = button.transform as RectTransform;
            Vector2 pos = t.anchoredPosition;
            pos.y -= (buttonTemplate.rect.height + buttonSpacing);
            t.anchoredPosition = pos;
        }
        
        index = 0;
        
        CreateButton(prot, index);
        
        s = "AFTER ::: ";
        foreach (InAppStoreButton b in buttons)
        {
            s += "[" + b.name + "|" + (b.transform as RectTransform).anchoredPosition.y / buttonTemplate.rect.height + "]";
        }
        Debug.Log(s);
    }

    /// <summary>
    /// Unknown ids only log a message. A known item raises the reward event for its type, then
    /// BoughtInAppItem, which PayForPurchase uses to pass the item to the Model and rebuild the
    /// list.
    /// </summary>
    public static void HandleInAppPurchase(string id)
    {
        if (!Settings.StoreItemPrototypes.ContainsKey(id)) 
        {
            Debug.Log("Requested item ID does not exist in the store");
            return;
        }

        StoreItemPrototype _item = Settings.StoreItemPrototypes[id];
        Debug.Log("Bought for virtual coin => " + _item.id);

        if (_item.type == InAppStoreButton.Type.CoinsOffline)
        {
            EventManager.RaiseBoughtVaacum(id);
        }
        if (_item.type == InAppStoreButton.Type.CreaturesOverTime)
        {
            EventManager.RaiseBoughtCatOverTime(id);
        }
        if (_item.type == InAppStoreButton.Type.DiamondPurchase)
        {
            // The float param1 goes through its text form to an int, so 50 becomes "50" and then
            // 50.
            EventManager.RaiseBoughtDiamonds(int.Parse(_item.param1.ToString()));
        }
        if (_item.type == InAppStoreButton.Type.TemporaryProductionBoost)
        {
            EventManager.RaiseBoughtProductionBoost(id);
        }

        EventManager.RaiseBoughtInAppItem(id);
    }

    /// <summary>
    /// Only starts the platform purchase. No reward or purchase count changes until
    /// HandleSuccessfulPurchase runs with the same unibillID.
    /// </summary>
    public static void HandleMoneyPurchase(string id)
    {
        if (!Settings.StoreItemPrototypes.ContainsKey(id)) 
        {
            Debug.Log("Requested item ID does not exist in the store");
            return;
        }
        
        StoreItemPrototype _item = Settings.StoreItemPrototypes[id];
        Debug.Log("Trying to buy item with actual coin => " + _item.id);

        PSDKManager.MakePurchase(Settings.StoreItemPrototypes[id].unibillID);
    }

	/// <summary>
	/// Finds the first prototype whose unibillID matches; no match yields a null item and nothing
	/// else happens. Otherwise the item's purchase count rises by one, the event for its type is
	/// raised, and the list is rebuilt so stock and prerequisites reflect the new count.
	/// </summary>
	public static void HandleSuccessfulPurchase(string unibillId)
    {
        Debug.Log("Purchase => " + unibillId + " is succesful. InAppStore is processing reward...");

        StoreItemPrototype _item;
        _item = Settings.StoreItemPrototypes.FirstOrDefault(n => n.Value.unibillID == unibillId).Value;
        
        if (_item == null) return;

        Debug.Log("Bought " + _item.id);
        
        Model.purchases[_item.id]++;
        if (_item.type == InAppStoreButton.Type.CoinsOffline)
        {
            EventManager.RaiseBoughtVaacum(_item.id);
        }
        if (_item.type == InAppStoreButton.Type.ConstantCoinMultiplier)
        {
            EventManager.RaiseBoughtConstantCoinMultiplier(_item.id);
        }
        if (_item.type == InAppStoreButton.Type.CreaturesOverTime)
        {
            EventManager.RaiseBoughtCatOverTime(_item.id);
        }
        if (_item.type == InAppStoreButton.Type.CurrentCoinsMultiplier)
        {
            EventManager.RaiseBoughtCurrentCoinMultiplier(_item.id);
        }
        if (_item.type == InAppStoreButton.Type.DiamondPurchase)
        {
            EventManager.RaiseBoughtDiamonds(int.Parse(_item.param1.ToString()));
        }
        if (_item.type == InAppStoreButton.Type.RemoveAds)
        {
            EventManager.RaiseBoughtNoAds();
        }
        if (_item.type == InAppStoreButton.Type.TemporaryProductionBoost)
        {
            EventManager.RaiseBoughtProductionBoost(_item.id);
        }
            
        instance.ReorganizeShopItems();
	}

    /// <summary>
    /// Runs on BoughtInAppItem, after HandleInAppPurchase has raised the type's reward event. It
    /// passes the id to Model.PayForItem and then rebuilds the list.
    /// </summary>
    private void PayForPurchase(string obj)
    {
        Debug.Log("Just bought..." + obj);
        Model.PayForItem(obj);


        ReorganizeShopItems();
    }

    /// <summary>
    /// On each coin label update, raises the new-items event once for every listed, affordable,
    /// coin- or gem-priced item that has never been bought, so three such items raise it three
    /// times.
    /// </summary>
    private void CheckIfNewItems()
    {
        var items = buttons.Where(b => b.CanAfford()).Where(b => b.template.coinPrice > 0 || b.template.gemPrice > 0);

        foreach (var v in items)
        {
            if (Model.purchases[v.template.id] == 0)
            {
                EventManager.RaiseNewItemsAvailableInItemStore();
            }
        }
    }

    /// <summary>
    /// The first matching rule decides. CoinsOffline, ConstantCoinMultiplier, CreaturesOverTime and
    /// RemoveAds are out of stock after one purchase. CurrentCoinsMultiplier and DiamondPurchase
    /// are always in stock. TemporaryProductionBoost is out of stock while
    /// Model.CPSMultiplierTimeLeft is above zero. Every other case is in stock.
    /// </summary>
    public static bool IsInStock(string id)
    {
        StoreItemPrototype _item = Settings.StoreItemPrototypes[id];

        if (_item.type == InAppStoreButton.Type.CoinsOffline && Model.purchases[id] > 0)
        {
            return false;
        }
        if (_item.type == InAppStoreButton.Type.ConstantCoinMultiplier && Model.purchases[id] > 0)
        {
            return false;
        }
        if (_item.type == InAppStoreButton.Type.CreaturesOverTime && Model.purchases[id] > 0)
        {
            return false;
        }
        if (_item.type == InAppStoreButton.Type.CurrentCoinsMultiplier)
        {
            return true;
        }
        if (_item.type == InAppStoreButton.Type.DiamondPurchase)
        {
            return true;
        }
        if (_item.type == InAppStoreButton.Type.RemoveAds && Model.purchases[id] > 0)
        {
            return false;
        }
        if (_item.type == InAppStoreButton.Type.TemporaryProductionBoost && Model.CPSMultiplierTimeLeft > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An empty prerequisite list passes, and any prerequisite with zero purchases fails.
    /// </summary>
    private bool MeetsRequirements(StoreItemPrototype prot)
    {
        foreach (string key in prot.prerequisites)
        {
            if (Model.purchases[key] == 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Walks the eligible prototypes in order and creates a row at that slot for any that has none.
    /// It then rebuilds through ReorganizeShopItems and resizes the container for the number of
    /// eligible items counted.
    /// </summary>
    private void RefreshButtonContainer()
    {
        int index = 0;
        foreach (KeyValuePair<string, StoreItemPrototype> s in Settings.StoreItemPrototypes)
        {
            if (MeetsRequirements(s.Value))
            {
                if (buttons.Count(b => b.template.id == s.Key) == 0)
                {
                    CreateButton(s.Value, index);
                }

                index ++;
            }
        }
        
        ReorganizeShopItems();
        float height = index * buttonTemplate.rect.height + (buttonTemplate.rect.height / 3);
        buttonContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height );
        buttonTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the list is cleared first, so new rows
    /// never mix with old ones in buttons.
    /// </summary>
    private void ReorganizeShopItems()
    {
        foreach (InAppStoreButton i in buttons)
        {
            Destroy(i.gameObject);
        }
        
        buttons.Clear();
        
        InitButtons();
    }
}
