/*
 * Stores the most recently awakened instance in static i during Awake for global access.
 */
using UnityEngine;

public class MainCanvas : MonoBehaviour
{
    public static MainCanvas i;

	// Use this for initialization
    void Awake()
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
