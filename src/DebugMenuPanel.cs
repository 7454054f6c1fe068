using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the times that Model reads when it restores the game.
/// </summary>
public class DebugMenuPanel : MonoBehaviour
{
    public static DebugMenuPanel i;

    public Text currentTime;
    public Text lastTime;
    public Text rewardTime;

    void Awake()
    {
        i = this;
    }
}
