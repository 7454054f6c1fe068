using UnityEngine;

public class UltiBeing : MonoBehaviour
{
    public static float baseCoinOutput = 200000; //starting coin output
    public static float coinOnClick = 1000*1000; //coin output on click.
    /// <summary>
    /// A 1.10 multiplier compounds per level: two levels give 1.1 × 1.1 = 1.21 times the output.
    /// </summary>
    public static float coinMultiplier = 1.10f; // coin multiplier for each level (10% standard)
    /// <summary>
    /// Upper bound on levels for the ultimate being.
    /// </summary>
    public static int maxLevel = 25;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void AddLevel()
    {
    }
}
