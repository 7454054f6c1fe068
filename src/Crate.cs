using UnityEngine;

/// <summary>
/// A litter mound holding a creature; a tap opens it into a creature at its place.
/// </summary>
public class Crate : MonoBehaviour
{
    void OnMouseDown()
    {
        // A level below maxCatOverTimeLevel: 0 when that is 0 or 1.
        int level = Random.Range(0, Model.maxCatOverTimeLevel);
        EventManager.RaiseCrateOpened(this);
        EventManager.RaiseCreateSubject(level, transform.localPosition);
        SoundManager.PlaySound(SoundEventType.MoundOpen);
        Destroy(gameObject);
    }
}
