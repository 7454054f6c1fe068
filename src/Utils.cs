using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Instantiates the prefab at a Resources path under the parent, keeping its local placement.
    /// </summary>
    public static GameObject LoadResourceUnderParent(string path, Transform parent)
    {
        return InstantiateUnderParent(Resources.Load<GameObject>(path), parent);
    }

    public static GameObject InstantiateUnderParent(GameObject original, Transform parent)
    {
        GameObject go = Object.Instantiate(original) as GameObject;
        go.transform.SetParent(parent, false);
        return go;
    }
}
