using UnityEngine;

/// <summary>
/// Holds no state; OpenSettingsPanel returns without doing anything when invoked.
/// </summary>
public class MainMenuPanel : MonoBehaviour
{ 
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void OpenSettingsPanel ()
    {
    }

}
