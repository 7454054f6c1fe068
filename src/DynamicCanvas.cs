using UnityEngine;

/// <summary>
/// Empty behaviour; attaching it only tags an object with this type.
/// </summary>
public class DynamicCanvas : MonoBehaviour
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
