/*
 * While enabled, writes the PopupVaacum profit into the coins label as "+" followed by Model's
 * formatted coin count.
 */
using UnityEngine;
using UnityEngine.UI;

public class VaacumPopup : MonoBehaviour
{
    public Text coins;

    void OnEnable()
    {
        EventManager.PopupVaacum += setCoins;
    }

    void OnDisable()
    {
        EventManager.PopupVaacum -= setCoins;
    }

    void setCoins ( float calcProfit ){
        coins.text = "+"+Model.GetFormattedCoinCount(calcProfit);
    }
}
