using UnityEngine;

public class DiamondPick : MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    /// <summary>
    /// Removes the whole game object, not just this component.
    /// </summary>
    public void AnimDestroy()
    {
        Destroy(this.gameObject);
    }
}
