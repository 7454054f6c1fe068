/*
 * Holds the subjects of one level range and creates, merges, pushes apart and destroys them in
 * response to global EventManager events. Every enabled Stage subscribes to the same events, so
 * each handler first checks the subject level against its prototype's min and max levels and
 * ignores anything outside that range. InitStage must run after Awake has created the subject
 * list: it fills the stage with subjects and crates, then hides it. StageController later calls
 * MoveToScreen and MoveOffScreen to swap stages, which move the transform and toggle the children.
 * Each merge is handed to a SubjectMerger child created for that pair.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class Stage : MonoBehaviour
{
    public int stageId;
    public StagePrototype stageProt;
    public SpriteRenderer stageBoundsSprite;
    /// <summary>
    /// Distance below which two subjects count as close, used both to find a merge partner and to
    /// choose which subjects to push away.
    /// </summary>
    public float maxMergeRange = 10f;
    public int maxStageSubjectCount = 16;

    public UltiBeing ultimateBeing;

    /// <summary>
    /// Subjects this stage created, in creation order; DestroySubject removes entries, and crates
    /// and poop are not tracked here.
    /// </summary>
    protected List<Subject> subjects;
    /// <summary>
    /// World position captured in InitStage; MoveOffScreen returns the stage here, while
    /// MoveToScreen puts it at the world origin.
    /// </summary>
    public Vector3 origPos;
    public bool isOnScreen;

    void Awake()
    {
        subjects = new List<Subject>();
        // Makes the bounds sprite fully transparent; it still supplies the bounds used for random
        // placement.
        if (stageBoundsSprite)
            stageBoundsSprite.color = new Color(0, 0, 0, 0);
    }

    protected void OnEnable()
    {
        EventManager.SubjectPlaced += TryMerge;
        EventManager.CreateSubject += CreateSubject;
        EventManager.CreateSubjectRandomPos += CreateSubjectRand;
        EventManager.CreateCrate += CreateCrate;
        EventManager.DeleteSubject += DestroySubject;
        EventManager.SubjectPlaced += PushAwayCloseSubjects;
        EventManager.SubjectPooped += CreatePoop;
    }

    protected void OnDisable()
    {
        EventManager.CreateCrate -= CreateCrate;
        EventManager.SubjectPlaced -= TryMerge;
        EventManager.CreateSubjectRandomPos -= CreateSubjectRand;
        EventManager.CreateSubject -= CreateSubject;
        EventManager.DeleteSubject -= DestroySubject;
        EventManager.SubjectPlaced -= PushAwayCloseSubjects;
        EventManager.SubjectPooped -= CreatePoop;
    }

    #region PublicMethods
    public void InitStage()
    {
        // Looked up by stageId, so stageId must be set before this runs; every later handler reads
        // stageProt for its level range.
        stageProt = Settings.StagesPrototypes[stageId];
        origPos = transform.position;

        // Spawns Model.GetSubjectCountPerLevel(i) subjects for each level in the inclusive range,
        // e.g. min 0 and max 2 with counts 3, 1 and 0 give four subjects at random spots.
        for (int i = stageProt.stageMinLevel; i <= stageProt.stageMaxLevel; i++)
        {
            for (int j = 0; j < Model.GetSubjectCountPerLevel(i); j++)
            {
                CreateSubjectRand(i);
            }
        }

        for (int i = 0; i < Model.GetCrateCount(); i++)
        {
            CreateCrate();
        }
        
        // Children created above start active, and hiding them leaves only the stage
        // StageController shows visible.
        MoveOffScreen();
    }

    public void MoveToScreen()
    {
        isOnScreen = true;
        transform.position = Vector3.zero;

        // Iterates direct children only, which covers subjects, crates, poop and mergers, since
        // all are parented to this transform.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    public void MoveOffScreen()
    {
        isOnScreen = false;
        transform.position = origPos;

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
    #endregion

    protected void Update()
    {
        // Debug spawning, only on the visible stage: A adds the lowest level, S the lowest plus
        // two, D the highest, each at the local origin and only if Model allows another of that
        // level. Invoking the event reaches every stage, and the level filter picks the owner.
        if (isOnScreen) {
            if (Input.GetKeyDown(KeyCode.A)) {
                if (Model.CanAddSubjectToStage(stageProt.stageMinLevel)) {
                    EventManager.CreateSubject(stageProt.stageMinLevel, Vector3.zero);
                }
            }
            if (Input.GetKeyDown(KeyCode.S)) {
                if (Model.CanAddSubjectToStage(stageProt.stageMinLevel+2)) {
                    EventManager.CreateSubject(stageProt.stageMinLevel+2, Vector3.zero);
                }
            }
            if (Input.GetKeyDown(KeyCode.D)) {
                if (Model.CanAddSubjectToStage(stageProt.stageMaxLevel)) {
                    EventManager.CreateSubject(stageProt.stageMaxLevel, Vector3.zero);
                }
            }
        }
    }

    protected void TryMerge(Subject pSubj)
    {
        // A placed subject either starts a merge with a same-level neighbour or, when none is in
        // range, pays out a random coin amount from its coinOdds.
        if (!IsBelongToStage(pSubj.prot.level)) return;
        var closestMergableTarget = FindClosestMergableTarget(pSubj);
        if (closestMergableTarget != null)
        {
            // Each merge gets its own child object, so several pairs can merge at once; the merger
            // destroys itself when it finishes or is refused.
            GameObject subjectMergerGO = new GameObject("Subject Merger", typeof(SubjectMerger));
            subjectMergerGO.transform.SetParent(transform);
            SubjectMerger mergingCont = subjectMergerGO.GetComponent<SubjectMerger>();
            mergingCont.StartMerging(this, pSubj, closestMergableTarget);
        }
        else
        {
            Model.totalCoins += pSubj.prot.coinOdds.GetRandom();
        }
    }

    protected Subject FindClosestMergableTarget(Subject pSubj)
    {
        // Returns the first subject in list order that has the same level and a local distance
        // under maxMergeRange, so when several are in range the earliest created wins.
        foreach (Subject s in subjects)
        {
            if (pSubj != s && pSubj.prot.level == s.prot.level)
            {
                float distance;
                Vector3 dir = pSubj.transform.localPosition - s.transform.localPosition;
                distance = dir.magnitude;

                if (distance < maxMergeRange)
                {
                    return s;
                }
            }
        }
        return null;
    }

    private List<Subject> FindCloseSubjects(Subject s)
    {
        List<Subject> closeSubjs = new List<Subject>();
        foreach (Subject comp in subjects)
        {
            if (s != comp)
            {
                float dist = (s.transform.localPosition - comp.transform.localPosition).magnitude;
                // Level is ignored here, unlike in the merge search, so any subject within range
                // is pushed.
                if (dist < maxMergeRange)
                {
                    closeSubjs.Add(comp);
                }
            }
        }
        return closeSubjs;
    }

    protected void PushAwayCloseSubjects(Subject s)
    {
        if (!IsBelongToStage(s.prot.level)) return;
        List<Subject> closeSubjects = FindCloseSubjects(s);
        if (closeSubjects.Count < 1) return;
        foreach (Subject closeSubj in closeSubjects)
        {
            Vector2 pushDir;
            // Direction from the placed subject to each close one, flattened to 2D and normalised,
            // so pushes point outward.
            pushDir = (closeSubj.transform.localPosition - s.transform.position).normalized;
            closeSubj.SetNewDir(pushDir);
            closeSubj.SetMoveAwaySpeed();
        }
    }

    protected void CreateCrate()
    {
        // Crates count as level 0, so only the stage whose range includes 0 creates them.
        if(!IsBelongToStage(0)) return;
        float x;
        float y;

        x = UnityEngine.Random.Range(stageBoundsSprite.bounds.min.x, stageBoundsSprite.bounds.max.x);
        y = UnityEngine.Random.Range(stageBoundsSprite.bounds.min.y, stageBoundsSprite.bounds.max.y);

        // When this stage has no subjects counted, the crate goes to the origin instead of a
        // random point inside the bounds sprite's world bounds.
        if (Model.GetSubjectCountPerStage(stageId) < 1)
            CreateCrate(new Vector2(0, 0));
        else
            CreateCrate(new Vector3(x, y));
    }

    protected void CreateCrate (Vector3 pos)
    {
        if(!IsBelongToStage(0)) return;
        GameObject crateGo = Utils.LoadResourceUnderParent(Settings.cratePrefabPath, transform);
        crateGo.transform.position = pos;
        // Crates spawned while stage 0 is not shown start hidden, as MoveOffScreen would leave
        // them.
        if(StageController.currStageId != 0) crateGo.SetActive(false);
        SoundManager.PlaySound(SoundEventType.MoundAppear);
    }

    protected void CreatePoop(Subject pSubj, int pCoins)
    {
        if (!IsBelongToStage(pSubj.prot.level)) return;
        GameObject poopGo = Utils.LoadResourceUnderParent(Settings.PoopPrefabPath, transform);
        // Poop drops at the subject's world position and carries the coin value passed with the
        // event.
        poopGo.transform.position = pSubj.transform.position;
        poopGo.GetComponent<Poop>().SetCoinValue(pCoins);
    }

    private void CreateSubjectRand(int obj)
    {
        if(!IsBelongToStage(obj)) return;
        // Bounds corners are converted to local space because CreateSubject places subjects by
        // localPosition.
        Vector3 InverseBoundsMin = transform.InverseTransformPoint(stageBoundsSprite.bounds.min);
        Vector3 InverseBoundsMax = transform.InverseTransformPoint(stageBoundsSprite.bounds.max);
        
        float x = UnityEngine.Random.Range(InverseBoundsMin.x, InverseBoundsMax.x);
        float y = UnityEngine.Random.Range(InverseBoundsMin.y, InverseBoundsMax.y);
        CreateSubject(obj, new Vector3(x, y));
    }

    protected void CreateSubject(int pSubjLevel, Vector3 pLocPos)
    {
        if (!IsBelongToStage(pSubjLevel))
            return;
        // Levels past the last prototype have no prefab, so such a level raises the ultimate
        // being's level instead; this is reached only on a stage whose max level extends past the
        // prototype list.
        if (pSubjLevel < Settings.SubjectPrototypes.Count)
        {
            Subject s = Utils.LoadResourceUnderParent(Settings.SubjectPrototypes[pSubjLevel].prefab, transform).AddComponent<Subject>();
            s.prot = Settings.SubjectPrototypes[pSubjLevel];
            s.transform.localPosition = pLocPos;
            // Gives the subject the stage bounds in this stage's local space, with the centre
            // converted and the size kept in world units.
            s.containingStageBounds = new Bounds(transform.InverseTransformPoint(stageBoundsSprite.bounds.center), stageBoundsSprite.bounds.size);
            subjects.Add(s);
            SoundManager.PlaySound(SoundEventType.BabyCatAppear);
            // Subjects created for a stage that is not currently shown start hidden.
            if(stageId != StageController.currStageId)
                s.gameObject.SetActive(false);
        }
        else //we are the ultimate kitteh!
        {
            Debug.Log("Doing NOTHING because I'm a giant KITTEH");
            ultimateBeing.AddLevel();
        }
    }

    protected void DestroySubject(int pSubjLevel, Subject subj)
    {
        if (IsBelongToStage(pSubjLevel))
        {
            // Removing the subject from the list before destroying it keeps later merge and push
            // searches from finding it.
            subjects.Remove(subj);
            Destroy(subj.gameObject);
        }
    }

    protected bool IsBelongToStage(int pSubjLevel)
    {
        // Inclusive at both ends, e.g. min 3 and max 5 accept 3, 4 and 5 and reject 2 and 6.
        return pSubjLevel >= stageProt.stageMinLevel && pSubjLevel <= stageProt.stageMaxLevel;
    }

    public List<Subject> GetSubjects()
    {
        // Returns the live list itself, so callers see later additions and removals.
        return subjects;
    }
}
