/*
 * Shows the black full-screen overlay when the PopupAreaFull or PopupVaacum event fires, and hides
 * it when a panel whose name contains "Popup" closes; it listens only while enabled.
 */
using UnityEngine;

public class BlackFullScreenFlah : MonoBehaviour
{
    public GameObject blackFlah;

    void OnEnable()
    {
        EventManager.PopupAreaFull += EnableFullFlah;
        EventManager.PopupVaacum += EnableVaacumFlah;
        EventManager.ClosingPanel += DisableFlah;
    }

    void OnDisable()
    {
        EventManager.PopupAreaFull -= EnableFullFlah;
        EventManager.PopupVaacum -= EnableVaacumFlah;
        EventManager.ClosingPanel -= DisableFlah;
    }


    void EnableFullFlah ( int cost ){
        blackFlah.SetActive(true);
    }


    void EnableVaacumFlah ( float calcProfit ){
        blackFlah.SetActive(true);
    }

    void DisableFlah ( GameObject ob ){
        if (ob.name.Contains("Popup")) { 
            blackFlah.SetActive(false); 
        }
    }

}
