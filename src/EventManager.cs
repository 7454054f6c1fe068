/*
 * A static hub through which scripts announce game events: a subscriber combines its handler into
 * one of the public delegate fields, and a publisher calls the matching Raise method, which passes
 * its arguments on unchanged. Because the fields are public, code can also assign one outright,
 * which drops every handler combined before. Handlers of one event run in the order they were
 * combined, and an exception thrown by one skips the rest and reaches the code that raised the
 * event. Subscriptions are static, so they outlive the scripts that made them unless those scripts
 * remove their handlers.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's events: one static delegate per event, invoked through its Raise method; raising an
/// event that has no handler does nothing.
/// </summary>
public static class EventManager
{
    public static Action StageInit;
    public static Action UpdateGUI;
    public static Action UpdateCoinLabel;
    /// <summary>
    /// The int is a creature level; BuySubjectWithGems takes the same argument.
    /// </summary>
    public static Action<int> BuySubject;
    public static Action<int> BuySubjectWithGems;
    /// <summary>
    /// Level plus a world position; CreateSubjectRandomPos takes the level alone.
    /// </summary>
    public static Action<int, Vector3> CreateSubject;
    public static Action<int> CreateSubjectRandomPos;
    /// <summary>
    /// Carries both the level and the creature, so handlers need not read the level from the
    /// object.
    /// </summary>
    public static Action<int, Subject> DeleteSubject;
    public static Action CreateCrate;
    public static Action<Crate> CrateOpened;
    /// <summary>
    /// The Bought events with a string carry a product id, while BoughtDiamonds carries an amount
    /// and BoughtNoAds nothing.
    /// </summary>
    public static Action<string> BoughtVaacum;
    public static Action<string> BoughtConstantCoinMultiplier;
    public static Action<string> BoughtCurrentCoinMultiplier;
    public static Action<int> BoughtDiamonds;
    public static Action BoughtNoAds;
    public static Action<string> BoughtInAppItem;
    public static Action<string> BoughtCatOverTime;
    public static Action<string> BoughtProductionBoost;
    /// <summary>
    /// Grab, move and release each carry the creature and a world point; raised in that order they
    /// make up one drag.
    /// </summary>
    public static Action<Subject, Vector3> GrabSubject;
    public static Action<Subject, Vector3> MoveSubject;
    public static Action<Subject, Vector3> ReleaseSubject;
    public static Action<Subject> SubjectPlaced;
    /// <summary>
    /// The int is the number of coins.
    /// </summary>
    public static Action<Subject, int> SubjectPooped;
    public static Action TouchUltimateBeing;
    public static Action<int> PopupAreaFull;
    /// <summary>
    /// Takes a coin amount as a float, where the area-full popup gets an int level instead.
    /// </summary>
    public static Action<float> PopupVaacum;
    /// <summary>
    /// Receives the panel object that is being closed.
    /// </summary>
    public static Action<GameObject> ClosingPanel;
    public static Action TutorialStateComplete;
    public static Action StartTutorialStateOver;
    public static Action MergingSubjects;
    public static Action<int> MoveToStageNoAd;
    public static Action NewItemsAvailableInStore;
    public static Action NewItemsAvailableInItemStore;
    /// <summary>
    /// The flag is passed to handlers as finished.
    /// </summary>
    public static Action<bool> VideoEnded;

    /// <summary>
    /// Every Raise method tests its field for null and then calls it, so all handlers have run
    /// before Raise returns.
    /// </summary>
    public static void RaiseStageInit()
    {
        if (StageInit != null) StageInit();
    }

    public static void RaiseUpdateGUI()
    {
        if (UpdateGUI != null) UpdateGUI();
    }

    public static void RaiseUpdateCoinLabel()
    {
        if (UpdateCoinLabel != null) UpdateCoinLabel();
    }

    public static void RaiseBuySubject(int level)
    {
        if (BuySubject != null) BuySubject(level);
    }

    public static void RaiseBuySubjectWithGems(int level)
    {
        if (BuySubjectWithGems != null) BuySubjectWithGems(level);
    }

    public static void RaiseCreateSubject(int level, Vector3 pos)
    {
        if (CreateSubject != null) CreateSubject(level, pos);
    }

    public static void RaiseCreateSubjectRandomPos(int level)
    {
        if (CreateSubjectRandomPos != null) CreateSubjectRandomPos(level);
    }

    public static void RaiseDeleteSubject(int level, Subject subject)
    {
        if (DeleteSubject != null) DeleteSubject(level, subject);
    }

    public static void RaiseCreateCrate()
    {
        if (CreateCrate != null) CreateCrate();
    }

    public static void RaiseCrateOpened(Crate crate)
    {
        if (CrateOpened != null) CrateOpened(crate);
    }

    public static void RaiseBoughtVaacum(string id)
    {
        if (BoughtVaacum != null) BoughtVaacum(id);
    }

    public static void RaiseBoughtConstantCoinMultiplier(string id)
    {
        if (BoughtConstantCoinMultiplier != null) BoughtConstantCoinMultiplier(id);
    }

    public static void RaiseBoughtCurrentCoinMultiplier(string id)
    {
        if (BoughtCurrentCoinMultiplier != null) BoughtCurrentCoinMultiplier(id);
    }

    public static void RaiseBoughtDiamonds(int amount)
    {
        if (BoughtDiamonds != null) BoughtDiamonds(amount);
    }

    public static void RaiseBoughtNoAds()
    {
        if (BoughtNoAds != null) BoughtNoAds();
    }

    public static void RaiseBoughtInAppItem(string id)
    {
        if (BoughtInAppItem != null) BoughtInAppItem(id);
    }

    public static void RaiseBoughtCatOverTime(string id)
    {
        if (BoughtCatOverTime != null) BoughtCatOverTime(id);
    }

    public static void RaiseBoughtProductionBoost(string id)
    {
        if (BoughtProductionBoost != null) BoughtProductionBoost(id);
    }

    public static void RaiseGrabSubject(Subject subject, Vector3 pos)
    {
        if (GrabSubject != null) GrabSubject(subject, pos);
    }

    public static void RaiseMoveSubject(Subject subject, Vector3 pos)
    {
        if (MoveSubject != null) MoveSubject(subject, pos);
    }

    public static void RaiseReleaseSubject(Subject subject, Vector3 pos)
    {
        if (ReleaseSubject != null) ReleaseSubject(subject, pos);
    }

    public static void RaiseSubjectPlaced(Subject subject)
    {
        if (SubjectPlaced != null) SubjectPlaced(subject);
    }

    public static void RaiseSubjectPooped(Subject subject, int coins)
    {
        if (SubjectPooped != null) SubjectPooped(subject, coins);
    }

    public static void RaiseTouchUltimateBeing()
    {
        if (TouchUltimateBeing != null) TouchUltimateBeing();
    }

    public static void RaisePopupAreaFull(int level)
    {
        if (PopupAreaFull != null) PopupAreaFull(level);
    }

    /// <summary>
    /// The vacuum popup's script is kept active outside the hidden overlay (see Scene.BuildPopups),
    /// so it is subscribed when this is raised.
    /// </summary>
    public static void RaisePopupVaacum(float coins)
    {
        if (PopupVaacum != null) PopupVaacum(coins);
    }

    public static void RaiseClosingPanel(GameObject panel)
    {
        if (ClosingPanel != null) ClosingPanel(panel);
    }

    public static void RaiseTutorialStateComplete()
    {
        if (TutorialStateComplete != null) TutorialStateComplete();
    }

    public static void RaiseStartTutorialStateOver()
    {
        if (StartTutorialStateOver != null) StartTutorialStateOver();
    }

    public static void RaiseMergingSubjects()
    {
        if (MergingSubjects != null) MergingSubjects();
    }

    public static void RaiseMoveToStageNoAd(int stageId)
    {
        // The stage id goes to handlers as given, with no range check here.
        if (MoveToStageNoAd != null) MoveToStageNoAd(stageId);
    }

    public static void RaiseNewItemsAvailableInStore()
    {
        if (NewItemsAvailableInStore != null) NewItemsAvailableInStore();
    }

    public static void RaiseNewItemsAvailableInItemStore()
    {
        if (NewItemsAvailableInItemStore != null) NewItemsAvailableInItemStore();
    }

    public static void RaiseVideoEnded(bool finished)
    {
        if (VideoEnded != null) VideoEnded(finished);
    }
}
