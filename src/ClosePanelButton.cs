using UnityEngine;

/// <summary>
/// A popup's or panel's close button: hides the panel and tells who waits for it.
/// </summary>
public class ClosePanelButton : MonoBehaviour
{
    public GameObject panel;

    public void ClosePanel()
    {
        panel.SetActive(false);
        EventManager.RaiseClosingPanel(panel);
    }
}
