using UnityEngine;

/// <summary>
/// The scene's one T, found on first use.
/// </summary>
public class TTUSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
