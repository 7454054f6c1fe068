using UnityEngine;

/// <summary>
/// The same singleton as TTUSingleton, so TTUSingleton&lt;T&gt;.Instance finds a DORMEZOSingleton&lt;T&gt;.
/// </summary>
public class DORMEZOSingleton<T> : TTUSingleton<T> where T : MonoBehaviour
{
}
