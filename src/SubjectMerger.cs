/*
 * Animates two same-level subjects toward their midpoint and, once both arrive, replaces them with
 * one subject of the next level. StartMerging must be called first, and Update does nothing until
 * it has set both subjects. On arrival the merger raises create and delete events for the owning
 * Stage to handle, then destroys itself. When the new level belongs to another stage, a growth
 * effect plays, and the first such crossing out of a stage also moves the view there.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SubjectMerger : MonoBehaviour
{
    Stage parentStage;
    Subject subjA, subjB;
    Vector3 avgPos;
    private float mergingSpeed = 10f, mergingRadius = 1f;
    private List<int> unlockedStages = new List<int>();

    public void StartMerging(Stage pStage, Subject pSubjA, Subject pSubjB)
    {
        // If the next level has no room, the else branch shows a popup and destroys this merger.
        if (Model.CanMergeSubjectToStage(pSubjA.prot.level+1))
        {
            EventManager.RaiseMergingSubjects();
            
            parentStage = pStage;
            subjA = pSubjA;
            subjB = pSubjB;
            // Midpoint in local space, e.g. A at (0,0) and B at (4,2) give (2,1).
            avgPos = (subjB.transform.localPosition - subjA.transform.localPosition)/2 + subjA.transform.localPosition;
            
            // Stops the subjects' own movement so it does not compete with the merge animation.
            subjA.DisableMoving();
            subjB.DisableMoving();
        } else
        {
            Debug.Log("Stage1:" + Model.GetSubjectCountPerStage(0) + "Stage2:" +  Model.GetSubjectCountPerStage(1));
            EventManager.PopupAreaFull(pSubjA.prot.level + 1);
            Destroy(gameObject);
        }
    }
    void Update()
    {
        if (subjA == null || subjB == null) return;
        // Each subject moves at most mergingSpeed units per second, and the merge completes only
        // when both positions equal avgPos exactly.
        subjA.transform.position = Vector3.MoveTowards(subjA.transform.position, avgPos, Time.deltaTime*mergingSpeed);
        subjB.transform.position = Vector3.MoveTowards(subjB.transform.position, avgPos, Time.deltaTime * mergingSpeed);
       
        if (subjA.transform.position == avgPos && subjB.transform.position == avgPos)
        {
            // Crossing into the next stage's level range triggers the growth effect, while a merge
            // within one stage only plays the appear sound.
            if (Model.GetStageForSpecificLevel(subjA.prot.level) != Model.GetStageForSpecificLevel(subjA.prot.level + 1))
            {
                GameObject growth = Resources.Load<GameObject>("GeneratedObjects/MergeGrowth");
                GameObject nextLevelPrefab;
                if (Settings.SubjectPrototypes.Count > subjA.prot.level + 1)
                {
                    nextLevelPrefab = Resources.Load<GameObject>(Settings.SubjectPrototypes[subjA.prot.level + 1].prefab);
                    // The upMergeLevel counters move the view to the new subject's stage only on
                    // the first crossing out of stage 0 and the first out of stage 1.
                    if (Model.GetStageForSpecificLevel(subjA.prot.level) == 0 && Model.upMergeLevel1 <= 0)
                    {
                        Model.upMergeLevel1++;
                        EventManager.RaiseMoveToStageNoAd(Model.GetStageForSpecificLevel(subjA.prot.level + 1));
                    }
                    if (Model.GetStageForSpecificLevel(subjA.prot.level) == 1 && Model.upMergeLevel2 <= 0)
                    {
                        Model.upMergeLevel2++;
                        EventManager.RaiseMoveToStageNoAd(Model.GetStageForSpecificLevel(subjA.prot.level + 1));
                    }
                    SoundManager.PlaySound(SoundEventType.CatMergeGrow);
                }
                else
                {
                    // No prototype exists for the next level, so the effect reuses subject A's
                    // sprite, and the first such merge moves to the stage that holds that level.
                    if (Model.upMergeLevel3 <= 0)
                    {
                        Model.upMergeLevel3++;
                        EventManager.RaiseMoveToStageNoAd(Model.GetStageForSpecificLevel(subjA.prot.level + 1));
                    }
                    SoundManager.PlaySound(SoundEventType.CatMergeFinal);
                    nextLevelPrefab = subjA.gameObject;
                }
                GameObject merge = Instantiate(growth, transform.position, growth.transform.rotation) as GameObject;
                merge.GetComponent<SpriteRenderer>().sprite = nextLevelPrefab.GetComponent<SpriteRenderer>().sprite;
            }else
            {
               
                SoundManager.PlaySound(SoundEventType.CatMergeAppear);
            }

            // Create is raised before the deletes, and both delete calls read each subject's level
            // so the owning stage's filter accepts them.
            EventManager.RaiseCreateSubject(subjA.prot.level + 1, avgPos);
            EventManager.RaiseDeleteSubject(subjA.prot.level, subjA);
            EventManager.RaiseDeleteSubject(subjB.prot.level, subjB);
            CreateMergePoof();       
            EventManager.RaiseUpdateGUI();
            Model.totalMerges++;            
            Destroy(gameObject);
        }
    }
    IEnumerator DelayedMoveToStage()
    {
        // Waits one second, then moves the view to the stage that holds the next level.
        yield return new WaitForSeconds(1f);
        EventManager.RaiseMoveToStageNoAd(Model.GetStageForSpecificLevel(subjA.prot.level + 1));
    }
    void CreateMergePoof()
    {
        GameObject poof = Utils.LoadResourceUnderParent("MergePoofParticle",parentStage.transform);
        poof.transform.position = avgPos;
        SoundManager.PlaySound(SoundEventType.MergePoof);
    }
}
