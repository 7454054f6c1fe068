using UnityEngine;

/// <summary>
/// The tutorial's steps, in order; its one step is the player's first merge. The step reached is
/// Model.tutorialStageIndex, which Model saves.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public static Tutorial i;

    private int stepCount = 1;

    void Awake()
    {
        i = this;
    }

    void OnEnable()
    {
        EventManager.MergingSubjects += CompleteMergeStep;
    }

    void OnDisable()
    {
        EventManager.MergingSubjects -= CompleteMergeStep;
    }

    public bool IsTutorialFinished()
    {
        return Model.tutorialStageIndex >= stepCount;
    }

    void CompleteMergeStep()
    {
        if (IsTutorialFinished()) return;
        Model.tutorialStageIndex++;
        EventManager.RaiseTutorialStateComplete();
    }
}
