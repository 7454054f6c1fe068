using UnityEngine;

/// <summary>
/// A stage arrow: shows the next (changeDelta 1) or previous (-1) stage.
/// </summary>
public class StageArrow : MonoBehaviour
{
    public int changeDelta = 1;

    public void ChangeStage()
    {
        StageController.ChangeStage(changeDelta);
    }
}
