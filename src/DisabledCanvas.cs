/*
 * Publishes the most recently awakened instance as static i during Awake.
 */
using UnityEngine;

public class DisabledCanvas : MonoBehaviour
{
	public static DisabledCanvas i;

	// Use this for initialization
	void Awake ()
    {
        i = this;
	}
	
	void Start () 
    {
	}

    void Update()
    {
        
    }
}
