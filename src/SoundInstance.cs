using UnityEngine;

/// <summary>
/// Empty behaviour; it only marks objects with this component type.
/// </summary>
public class SoundInstance : MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
}
