/*
 * Drives one store row for a subject prototype: it fills the texts and icon and enables the buy
 * buttons from Model values. InitButton must run first to set the prototype, and after that every
 * UpdateGUI event refreshes the row. The buy methods raise a purchase event and then a GUI
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class SubjStoreBtnCont : MonoBehaviour
{
    public Text subjName;
    public Text subjCoinPrice;
    public Text subjGemPrice;
    public Text subjBoughtAmt;
    public Text CPSAmount;
    public Image subjIcon;
    public Button buyCoinsButton;
    public Button buyGemsButton;
    public Image newItemNotification;

    public SubjectPrototype subjProt;
    public float currSubjPrice;
    public GameObject freeVideoIcon;

    void OnEnable()
    {
        EventManager.UpdateGUI += UpdateButtonData;
    }

    void OnDisable()
    {
        EventManager.UpdateGUI -= UpdateButtonData;
    }

    public void InitButton(SubjectPrototype pProt)
    {
        subjProt = pProt;
        subjIcon.sprite = Resources.Load<Sprite>(subjProt.storeIcon);

        UpdateButtonData();
    }

    void Update()
    {
    }

    void UpdateButtonData()
    {
        subjName.text = subjProt.name;

        subjBoughtAmt.text = "bought:" + Model.GetSubjectBoughtAmt(subjProt.level).ToString("0");
        subjCoinPrice.text = FormatForStore(Model.GetSubjPriceForLevel(subjProt.level));
        subjGemPrice.text = Model.GetSubjGemPriceForLevel(subjProt.level).ToString("0");
        CPSAmount.text = "+" + subjProt.subjIncome.ToString("#.#") + " coins/sec";

        freeVideoIcon.SetActive(false);
        // Only the row whose level equals SubjectStoreCont.RVCatLevel shows the free video icon,
        // and -1 matches no row.
        if (subjProt.level == SubjectStoreCont.RVCatLevel)
        {
            freeVideoIcon.SetActive(true);
        }
        buyCoinsButton.interactable = (Model.totalCoins >= Model.GetSubjPriceForLevel(subjProt.level)) ? true : false;
        buyGemsButton.interactable = Model.CanBuySubjectForGems(subjProt.level);

        newItemNotification.gameObject.SetActive(false);
    }

    public void BuyWithCoins()
    {
        EventManager.RaiseBuySubject(subjProt.level);
        EventManager.RaiseUpdateGUI();
    }

    public void BuyWithGems()
    {
        EventManager.RaiseBuySubjectWithGems(subjProt.level);
        EventManager.RaiseUpdateGUI();
    }
   
    public static string FormatForStore(float num)
    {
        string formatedStr;
        KeyValuePair<float, string> currSuffix = new KeyValuePair<float, string>(1f, string.Empty);
        foreach (KeyValuePair<float, string> suffix in Settings.NumericSuffixesForStore)
        {
            // Keeps the last suffix whose key is not above num, which depends on the list being in
            // ascending key order; e.g. with keys 1000 "K" and 1000000 "M", 25000 picks "K".
            if(num < suffix.Key) break;
            currSuffix = suffix;
        }
        
        // Only values above 10000 are divided and suffixed, so 25000 shows as "25K" while 9500
        // stays whole with the current culture's group separators.
        if (num > 10000)
        {
            formatedStr = (num / currSuffix.Key).ToString("N0");
            formatedStr += currSuffix.Value;
        }
        else
        {
            formatedStr = num.ToString("N0");
        }
        return formatedStr;
    }

    public void DeactivateNewNotification()
    {
        newItemNotification.gameObject.SetActive(false);
    }
}
