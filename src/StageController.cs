/*
 * Tracks which Stage in the list is on screen through the static currStageId and switches stages
 * in response to EventManager events. InitStages initialises every stage, which leaves each one
 * hidden, then shows the current one.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageController : DORMEZOSingleton<StageController>
{
    #region Stage stuff

    public List<Stage> stages;
    public static int currStageId;
    #endregion
    public static bool isLastStage
    {
        get
        {
            // True once the index reaches the last entry; with three stages, index 2 or more.
            return currStageId >= Instance.stages.Count - 1;
        }
    }

    void OnEnable()
    {
        EventManager.StageInit += InitStages;
        EventManager.MoveToStageNoAd += MoveToStage;
    }

    void OnDisable()
    {
        EventManager.StageInit -= InitStages;
        EventManager.MoveToStageNoAd -= MoveToStage;
    }

    public void InitStages() {
        foreach(Stage currStage in stages) {
            currStage.InitStage();
        }
        stages[currStageId].MoveToScreen();
        EventManager.RaiseUpdateGUI();
    }
    
    public static void ChangeStage(int changeDelta)
    {
        int targetStageId = currStageId + changeDelta;
        
        // Out-of-range targets are ignored, so from stage 0 a delta of -1 changes nothing.
        if (targetStageId < Instance.stages.Count && targetStageId >= 0)
        {
            //the original stage store transofrm pos
            Instance.stages[currStageId].MoveOffScreen();
            Instance.stages[targetStageId].MoveToScreen();
            
            //change the stage index
            currStageId = targetStageId;

            EventManager.RaiseUpdateGUI();
        }
    }

    void MoveToStage(int stageId)
    {
        // Converts an absolute stage index into a delta, e.g. going from 2 to 0 gives -2.
        ChangeStage(stageId - currStageId);
    }

    public Stage GetCurrentStage()
    {
        return Instance.stages[currStageId];
    }

}
