/*
 * Builds the subject store list from a hidden template button and adds one row per subject level
 * as the player's progress unlocks them. On StageInit it starts a fresh list and creates rows up
 * to the unlocked level. Each UpdateGUI adds any newly unlocked rows, announces them once the
 * first build is done, and resizes the container to fit. The static RVCatLevel picks which row
 * offers a free video, with -1 meaning none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SubjectStoreCont : MonoBehaviour
{
    public RectTransform buttonContainer;
    public RectTransform origStoreButt;
    public List<SubjStoreBtnCont> buttons;

    private float buttonSpacing;
    private int deltaLevelToOpenStoreButtons = 4;
    private float startingOffset = 35f;
    private bool firstInit = true;

    public static int RVCatLevel = -1;

    #region EventRegion
    void OnEnable()
    {
        EventManager.StageInit += InitButtons;
        EventManager.UpdateGUI += UpdateButtons;
        EventManager.ClosingPanel += EraseNewStatusOnButtons;
    }

    void OnDisable()
    {
        EventManager.StageInit -= InitButtons;
        EventManager.UpdateGUI -= UpdateButtons;
        EventManager.ClosingPanel -= EraseNewStatusOnButtons;
    }
    #endregion

    private void InitButtons()
    {
        buttons = new List<SubjStoreBtnCont>();
        // Unlocked rows run from level 0 up to the highest level plus the ultimate level minus
        // four, clamped between 0 and the last prototype; e.g. highest 7 and ultimate 0 give
        // levels 0 to 3.
        int maxBtnLevel = Mathf.Max(0, Model.highestSubjectLevel + Model.ultimateBeingLevel - deltaLevelToOpenStoreButtons);
        if (maxBtnLevel > Settings.SubjectPrototypes.Count - 1) maxBtnLevel = Settings.SubjectPrototypes.Count - 1;
        // The list is new and empty here, so Count - 1 is -1 and at least the level 0 row is
        // always built.
        if (maxBtnLevel > buttons.Count - 1)
        {
            CreateButtons(maxBtnLevel);
            ResizeButtonContainer(origStoreButt.rect.height);
        }
        firstInit = false;
    }
    
    private void UpdateButtons()
    {
        int maxBtnLevel = Mathf.Max(0, Model.highestSubjectLevel + Model.ultimateBeingLevel - deltaLevelToOpenStoreButtons);
        if (maxBtnLevel > Settings.SubjectPrototypes.Count - 1) maxBtnLevel = Settings.SubjectPrototypes.Count - 1;
        if (maxBtnLevel > buttons.Count - 1)
        {
            if(!firstInit) EventManager.RaiseNewItemsAvailableInStore();
            CreateButtons(maxBtnLevel);
            ResizeButtonContainer(origStoreButt.rect.height);
        }
    }

    private void CreateButtons(int newBtnLevel)
    {
        origStoreButt.gameObject.SetActive(false);
        // Starts at the current row count, so existing rows are kept and only missing levels are
        // added; each row's index equals its subject level.
        for (int i = buttons.Count; i <= newBtnLevel; i++)
        {
            RectTransform newButt = CreateNewButton();
            PositionButtonRect(newButt, i);
            InitButtonCont(newButt, i);
        }
    }

    private RectTransform CreateNewButton()
    {
        GameObject butt = Utils.InstantiateUnderParent(origStoreButt.gameObject, origStoreButt.parent);
        butt.SetActive(true);
        return butt.transform as RectTransform;
    }

    private void PositionButtonRect(RectTransform newButt, int idx)
    {
        newButt.anchoredPosition = origStoreButt.anchoredPosition;

        newButt.offsetMin = origStoreButt.offsetMin;
        newButt.offsetMax = origStoreButt.offsetMax;

        Vector2 tmp = newButt.anchoredPosition;
        // Rows stack downward from the template, e.g. with height 100 and no spacing, row 2 sits 2
        // * 100 + 35 = 235 units below it.
        tmp.y -= idx * (origStoreButt.rect.height + buttonSpacing) + startingOffset;

        newButt.anchoredPosition = tmp;
    }

    private void InitButtonCont(RectTransform newButt, int i)
    {
        SubjStoreBtnCont newButtCont = newButt.GetComponent<SubjStoreBtnCont>();
        newButtCont.InitButton(Settings.SubjectPrototypes[i]);
        buttons.Add(newButtCont);
    }

    private void LockButtons()
    {
        foreach (SubjStoreBtnCont ssbc in buttons)
        {
            // Shows only rows at or below the highest level minus four (at least 0), without the
            // ultimate level term that row creation adds.
            bool buttonState = (ssbc.subjProt.level <= Math.Max(0, Model.highestSubjectLevel - deltaLevelToOpenStoreButtons));
            ssbc.gameObject.SetActive(buttonState);
        }      
    }

    private void ResizeButtonContainer(float buttHeight)
    {
        // Leaves room for every row plus one extra row height, e.g. four rows of height 100 with
        // no spacing give 500.
        var size = buttons.Count * (buttHeight + buttonSpacing) + buttHeight;
        buttonContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
    }

    private void EraseNewStatusOnButtons(GameObject obj)
    {
        // Runs for any closing panel but acts only when that panel carries this store component.
        if (!obj.GetComponent<SubjectStoreCont>()) return;

        foreach (SubjStoreBtnCont ssbc in buttons)
        {
            ssbc.DeactivateNewNotification();
        }
    }

    public static void EnableRewardVideoOnCat()
    {
        int maxLvl = Model.highestSubjectLevel;
        // Picks a level from max(1, highest - 2) to highest inclusive, since the int Range
        // excludes its upper bound; e.g. highest 5 gives 3 to 5, and highest 2 gives 1 or 2.
        int minLvl = maxLvl - 2 < 1 ? 1 : maxLvl - 2;
        RVCatLevel = UnityEngine.Random.Range(minLvl, maxLvl + 1);
        Debug.Log("Video for the cat is READY. Level: " + RVCatLevel);
    }
    public static void DisableRewardVideoOnCat()
    {
        Debug.Log("Video for the cat is disabled");
        RVCatLevel = -1;
    }
}
