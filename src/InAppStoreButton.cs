/*
 * Fills one store row from a StoreItemPrototype and keeps its buy controls current. InitButton
 * stores the template, sets the icon, title and description, and then calls UpdatePrices.
 * UpdatePrices also runs on every UpdateGUI event while the row is enabled. It hides every price
 * button and shows again the ones the template's prices call for, each enabled only when the item
 * is affordable and its prerequisites are met. Buy sends money-priced items to
 * InAppStoreCont.HandleMoneyPurchase and all others to HandleInAppPurchase, then refreshes the
 * row.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class InAppStoreButton : MonoBehaviour
{
    public enum Type
    {
        TemporaryProductionBoost,
        CreaturesOverTime,
        CoinsOffline,
        CurrentCoinsMultiplier,
        DiamondPurchase,
        ConstantCoinMultiplier,
        RemoveAds
    }

    public Text title;
    public Text description;
    public Image icon;
    public Button buy;

    public StoreItemPrototype template;

    public Text coinPrice;
    public Text gemPrice;
    public Text moneyPrice;
    public Button FreeVidBuyBtn;
    public Button CoinsBuyBtn;
    public Button MoneyBuyBtn;
    public Button GemsBuyBtn;
    public GameObject BoughtMarker;

    void OnEnable()
    {
        EventManager.UpdateGUI += UpdatePrices;
    }

    void OnDisable()
    {
        EventManager.UpdateGUI -= UpdatePrices;
    }

    public void InitButton(StoreItemPrototype temp)
    {
        template = temp;
        this.icon.sprite = Resources.Load<Sprite>(temp.iconPath);
        
        this.title.text = temp.title;
        this.description.text = temp.description;
        
        UpdatePrices();
    }

    void UpdatePrices()
    {
        // Skips rows bound to no real item id, so the Model and stock lookups below never receive
        // that id.
        if (template.id == "TEMPLATE" || template.id == string.Empty)
        {
            return;
        }

        bool canAfford = Model.CanBuyItem(template.id);
        bool preReqSatisfied = true;
        // Every listed prerequisite needs at least one recorded purchase; a single missing one
        // disables every buy button.
        foreach (string s in template.prerequisites)
        {
            if (Model.purchases[s] < 1)
            {
                preReqSatisfied = false;
            }
        }

        // For every item except kittylitter, buying also waits for the tutorial to finish.
        if (template.id != "kittylitter")
        {
            preReqSatisfied = preReqSatisfied && Tutorial.i.IsTutorialFinished();
        } 


        // Each refresh starts with every button hidden, so only the ones the current state calls
        // for end up visible.
        CoinsBuyBtn.gameObject.SetActive(false);
        GemsBuyBtn.gameObject.SetActive(false);
        MoneyBuyBtn.gameObject.SetActive(false);
        FreeVidBuyBtn.gameObject.SetActive(false);
        BoughtMarker.SetActive(false);

        // An out-of-stock item shows only the bought marker and no buy buttons.
        if (!InAppStoreCont.IsInStock(template.id)) 
        {
            BoughtMarker.SetActive(true);
            return;
        }

        if (template.coinPrice > 0)
        {
            CoinsBuyBtn.gameObject.SetActive(true);
            CoinsBuyBtn.interactable = canAfford && preReqSatisfied;
            coinPrice.text = SubjStoreBtnCont.FormatForStore(template.coinPrice);
        }
        
        if (template.gemPrice > 0)
        {
            GemsBuyBtn.gameObject.SetActive(true);
            GemsBuyBtn.interactable = canAfford && preReqSatisfied;
            gemPrice.text = template.gemPrice.ToString();
        }

        if (template.moneyPrice > 0)
        {
            MoneyBuyBtn.gameObject.SetActive(true);
            MoneyBuyBtn.interactable = canAfford && preReqSatisfied;
            moneyPrice.text = PSDKManager.GetPriceForItem(template.unibillID);
        }
        
        // The video button appears only for items with no coin, gem or money price, and only while
        // a video reward is available. It ignores affordability and prerequisites and is gated
        // only on the tutorial.
        if (template.coinPrice == 0 && template.moneyPrice == 0 && template.gemPrice == 0 && InAppStoreCont.isVideoRewardAvailable)
        {
            FreeVidBuyBtn.gameObject.SetActive(true);
            FreeVidBuyBtn.interactable = Tutorial.i.IsTutorialFinished();
        }
    }

    public void Buy()
    {
        if (template.moneyPrice > 0)
        {
            InAppStoreCont.HandleMoneyPurchase(template.id);
        }
        else
        {
            InAppStoreCont.HandleInAppPurchase(template.id);
        }
        
        UpdatePrices();
    }

    public bool CanAfford()
    {
        return Model.CanBuyItem(template.id);
    }
}
