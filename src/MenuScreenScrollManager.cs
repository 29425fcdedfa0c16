/*
 * A horizontally sliding menu whose screens sit side by side 1000 local units apart. Navigation
 * indices run from -2 to 2 when swiping, and the canvas-group index is the navigation index plus
 * 2. Setup builds the canvas-group list from the screens and must run before dragging or
 * navigation, because the drag and visibility code index that list directly. Footer buttons or a
 * released swipe call OnNavigationButtonPressed, which shows the old and new groups and sets a
 * tween target. Update then eases the object along the curve, reinitialises the screen through
 * UIManager and hides the old group. Escape opens a quit confirmation popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Warzone.Systems;

public class MenuScreenScrollManager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Distance between neighbouring screens. Navigation index n puts the panel at x = -n*1000, so
    /// index 2 targets -2000.
    /// </summary>
    private const float screenAnchorDistance = 1000;

    /// <summary>
    /// currentScreenIndex is the last navigation target. newScreenIndex and oldScreenIndex let
    /// Update hide the screen that was left once the tween ends.
    /// </summary>
    private int currentScreenIndex = 0;
    private int newScreenIndex = 0;
    private int oldScreenIndex = 0;
    private bool bAnimating = false;
    private bool AllowDrag = true;
    [SerializeField]
    private AnimationCurve  screenAnimCurve;
    [SerializeField]
    private float           animTime = 0.5f;
    private float           LerpVal = 0;
    private Vector3         startPos;
    private Vector3         endPos;
    private float           dragStartX;
    private float           dragEndX;

    private float           distanceUntilDraggingStarts;

    private void Awake()
    {
        // Screen.width is an int, so this is integer division: a 1080-pixel-wide screen gives a
        // 54-pixel dead zone before the panel follows the finger.
        distanceUntilDraggingStarts = Screen.width / 20;
    }

    [SerializeField]
    private ScreenHandlerBase[] screens;
    [SerializeField]
    private FooterButtonHandler[] footerButtons;

    private float dragDistance;
    private bool activateDragging;

    /// <summary>
    /// When set, the finished tween skips ReinitialiseScreen. This happens on a non-forced
    /// navigation to the screen already shown, such as a swipe that snaps back.
    /// </summary>
    private bool bBlockScreenInitialise = false;

    [SerializeField]
    private AudioSource swipeSound;

    //Replacing the active/inactive explicit screen states as they are going to be part of the same layout but only one active group (canvas) needs to update at any one time
    private List<CanvasGroup> ScreenViewCanvasGroups;

    [SerializeField]
    private LocalisationEntry closeGameHeader;
    [SerializeField]
    private LocalisationEntry closeGameBody;

    [SerializeField]
    Animator footerAnim;

    public void Setup()
    {
        // The list keeps the order of the screens array, which is what the +2 index offset relies
        // on.
        ScreenViewCanvasGroups = new List<CanvasGroup>();
      
        for (int i = 0; i < screens.Length; ++i)
        {
            CanvasGroup cGroup = screens[i].GetComponent<CanvasGroup>();
            ScreenViewCanvasGroups.Add(cGroup);
        }

        InitialiseFooterButton();
        newScreenIndex = 0;
        oldScreenIndex = 0;

        // Shows only group 2, i.e. navigation index 0. currentScreenIndex itself is not reset
        // here.
        this.SetActiveCanvasGroup(2, 2);
    }

    public void InitialiseFooterButton()
    {
        for (int i = 0; i < footerButtons.Length; ++i)
        {
            // The footer button uses the same +2 offset as the canvas groups, so button i is
            // active for navigation index i-2.
            footerButtons[i].SetAnimator(i == currentScreenIndex+2);
        }

        // The footer animator receives the raw navigation index, without the offset.
        footerAnim.SetInteger("ScreenID", currentScreenIndex);
    }

    public void OnNavigationButtonPressed(int index, bool bForce = false)
    {   
        // The groups are computed before newScreenIndex is overwritten, so the previous target
        // stays visible while the panel slides toward the new one.
        this.SetActiveCanvasGroup(this.GetCanvasGroupIndexForNavIndex(index), this.GetCanvasGroupIndexForNavIndex(this.newScreenIndex));

        oldScreenIndex = this.newScreenIndex;
        newScreenIndex = index;
        this.TransitionToNewScreen(bForce);
        InitialiseFooterButton();
        UIManager.instance.ScreenClickedAnalytics(index.ToString());

        UIManager.instance.currentActiveScreen = index;
    }

    private int GetCanvasGroupIndexForNavIndex(int index)
    {
        return index + 2; // screen index is offset by 2 in this array as the first two screens are dynamic, positive offset onto the static group index
    }

    private void SetCanvasGroupVisibility(int index, bool bActive)
    {
        this.ScreenViewCanvasGroups[index].gameObject.SetActive(bActive);
    }

    private void SetActiveCanvasGroup(int index, int oldIndex)
    {
        if(this.ScreenViewCanvasGroups != null)
        {
            for (int i = 0; i < this.ScreenViewCanvasGroups.Count; ++i)
            {
                if(i == index || i == oldIndex)
                {
                    this.ScreenViewCanvasGroups[i].gameObject.SetActive(true);
                } else
                {
                    this.ScreenViewCanvasGroups[i].gameObject.SetActive(false);
                }
            }
        } 
    }

    private void TransitionToNewScreen(bool bForce = false)
    {
        float distance = newScreenIndex * screenAnchorDistance;
		// The tween starts from the current position, which may be partway through a drag, so the
		// motion continues from where the finger left off.
		startPos = gameObject.transform.localPosition;

        // Example: index -1 gives endPos x = 1000, and index 1 gives -1000.
        endPos = new Vector3(-distance, 0, 0);

        bBlockScreenInitialise = bForce ? false : currentScreenIndex == newScreenIndex;

        currentScreenIndex = newScreenIndex;
        // LerpVal is reset only when a tween completes, so a navigation during a running tween
        // continues from the progress already reached.
        bAnimating = true;

        if(swipeSound != null)
        {
            swipeSound.Play();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!AllowDrag)
            return;

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Only the left button starts a tracked drag; the drag distance and the dead-zone flag
            // are reset for each drag.
            dragStartX = eventData.pointerCurrentRaycast.screenPosition.x;
            dragDistance = 0;
            activateDragging = false;
        }
    }  

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!AllowDrag)
            return;

        dragEndX = eventData.pointerCurrentRaycast.screenPosition.x;    

        // A release under 30% of the screen width snaps back to the current screen, e.g. under 324
        // pixels on a 1080-pixel screen. A release at the start position also lands here.
        if (Mathf.Abs(dragStartX - dragEndX) < Screen.width * 0.3f)
        {
            OnNavigationButtonPressed(currentScreenIndex);
        }
        else if (dragEndX < dragStartX)
        {
            // Swiping left moves to the next index, capped at 2, so the last screen snaps back
            // instead.
            if (currentScreenIndex == 2)
            {
                OnNavigationButtonPressed(currentScreenIndex);
            }
            else {
                OnNavigationButtonPressed(currentScreenIndex + 1);
            }          
        } 
        else if (dragEndX > dragStartX)
        {
            // Swiping right moves to the previous index, capped at -2.
            if (currentScreenIndex == -2)
            {
                OnNavigationButtonPressed(currentScreenIndex);
            }
            else {
                OnNavigationButtonPressed(currentScreenIndex - 1);
            }         
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!AllowDrag)
            return;

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // The delta accumulates from the drag start, but the panel only moves once the total
            // passes the dead zone. Movement made before that is never applied, so the panel
            // trails the finger by that amount.
            dragDistance += eventData.delta.x;

            if (!activateDragging)
            {
                if (Mathf.Abs(dragDistance) > distanceUntilDraggingStarts)
                {
                    activateDragging = true;
                }
            } 
            else
            {
                this.gameObject.transform.localPosition += new Vector3(eventData.delta.x, 0, 0);

                int index = this.GetCanvasGroupIndexForNavIndex(this.currentScreenIndex);
                // Picks the neighbour that the drag uncovers. A positive (rightward) drag reveals
                // the lower index, so from index 0 (group 2) it shows group 1, while a leftward
                // drag shows group 3.
                index -= (int)Mathf.Sign(this.dragDistance);
                float signedDistance = Mathf.Abs(this.dragDistance);

                // At the edges the neighbour index falls outside the list and no group is touched.
                if (index >= 0 && index < this.ScreenViewCanvasGroups.Count)
                {
                    float emergenceValue = FloatExtensions.Remap(signedDistance, 0, 100, 0, 1);
                    this.SetCanvasGroupVisibility(index, emergenceValue > 0);
                }
            }
        }      
    }

    void Update()
    {
        if (bAnimating)
        {
            // Progress rises by Time.deltaTime/animTime per frame, so the default 0.5 seconds
            // completes in about that long regardless of frame rate. The curve then shapes the
            // easing.
            LerpVal += Time.deltaTime / animTime;
            LerpVal = Mathf.Clamp01(LerpVal);
            float time = screenAnimCurve.Evaluate(LerpVal);

            this.gameObject.transform.localPosition = Vector3.Lerp(startPos, endPos, time);

            if (LerpVal >= 1)
            {
                // Snaps exactly to the target to remove any leftover interpolation error.
                this.gameObject.transform.localPosition = endPos;

                if(!bBlockScreenInitialise)
                {
                    UIManager.instance.ReinitialiseScreen(currentScreenIndex);
                }              

                LerpVal = 0;
                bAnimating = false;

                // When the screen did not change, the shown group is the same as the old one and
                // must not be hidden.
                if(this.newScreenIndex != this.oldScreenIndex)
                {
                    this.SetCanvasGroupVisibility(this.GetCanvasGroupIndexForNavIndex(this.oldScreenIndex), false);
                }
            }
        }

        // Escape is checked every frame, including during a tween.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            this.ShowCloseConfirmationPopup();
        }
    }

    private void ShowCloseConfirmationPopup()
    {
        PopupData confirmClosePopupData = new PopupData();
        confirmClosePopupData.headerText = closeGameHeader.localisedString;
        confirmClosePopupData.bodyText = closeGameBody.localisedString;
        confirmClosePopupData.bCancel = true;
        // The popup has a cancel option, and the callback quits only when the player confirms.
        confirmClosePopupData.callback = ClosePopupCallback;

        if (GlobalAppData.instance != null)
        {
            GlobalAppData.instance.ShowPopup(confirmClosePopupData);
        }
    }

    private void ClosePopupCallback(bool bConfirm)
    {
        if (bConfirm)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// With dragging off, all three drag handlers return early; a drag already in progress then
    /// ends without a snap or navigation.
    /// </summary>
    public void SetAllowDragging(bool newState)
    {
        this.AllowDrag = newState;
    }
}
