/*
 * Calls Model.Reset in any frame where the R key goes down.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Model.Reset();
        }
    }
}
