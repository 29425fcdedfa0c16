/*
 * Manages a list of dialog boxes on a UI canvas, plus a dark backdrop that is visible while any
 * box exists. Awake sets the static Instance, and Setup must run before ShowDialogBox because
 * Setup creates the list. ShowDialogBox instantiates and configures a prefab box, and
 * AddNextStepMsg appends messages to the first box. ProcessNextStep raises
 * OnCurrentDialogMessageFinished. When the given box reports its last message, Hide destroys every
 * box, hides the backdrop and raises OnHideDialogBoxes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogUIHandler : MonoBehaviour
{
    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check even
    /// when nothing has subscribed.
    /// </summary>
    public event Action OnCurrentDialogMessageFinished = () => { };
    public event Action OnHideDialogBoxes = () => { };

    public GameObject DarkBackground;
    public GameObject DialogBoxPrefab;

    /// <summary>
    /// Stays null until Setup runs; index 0 is the box that AddNextStepMsg writes to.
    /// </summary>
    private List<DialogBoxUIElementHandler> DialogBoxes;

    public static DialogUIHandler Instance;

    /// <summary>
    /// Returns the earliest added box, not the newest; reading it while the list is empty throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    DialogBoxUIElementHandler CurrentDialogBox { get { return DialogBoxes[0]; } }

    #region Unity Methods
    public void Awake()
    {
        Instance = this;
    }

    public void Setup()
    {
        // Calling Setup again replaces the list, so boxes already on screen are no longer tracked
        // or destroyed by Hide.
        DialogBoxes = new List<DialogBoxUIElementHandler>();
    }
    #endregion

    #region Public Interface
    public void ShowDialogBox(DialogBoxContentConfig config)
    {
        DialogBoxUIElementHandler element = CreateDialogBoxElement();
        element.Setup(config);
        DialogBoxes.Add(element);
        // Recomputed after the Add, so the backdrop turns on as soon as the first box exists.
        TestForBackgroundVisibility();
    }

    public void AddNextStepMsg(DialogBoxContentConfig config)
    {
        CurrentDialogBox.AppendNewMessage(config);
    }

    public void ProcessNextStep(DialogBoxUIElementHandler dialogBoxUIElementHandler)
    {
        // The event fires before the last-message check, so listeners hear about the finished
        // message even when the boxes are about to close.
        OnCurrentDialogMessageFinished();

        if(dialogBoxUIElementHandler.WasLastMessage)
        {
            Hide();
        }
    }

    public void Hide()
    {
        foreach (var dialogBox in DialogBoxes)
        {
            Destroy(dialogBox.gameObject);
        }

        // The list is cleared after the destroy loop, so the Count check below sees zero and hides
        // the backdrop.
        DialogBoxes.Clear();
        TestForBackgroundVisibility();
        OnHideDialogBoxes();
    }
    #endregion

    private void TestForBackgroundVisibility()
    {
        DarkBackground.SetActive(DialogBoxes.Count>0);
    }

    #region Helper Methods
    private DialogBoxUIElementHandler CreateDialogBoxElement()
    {
        GameObject element = Instantiate(DialogBoxPrefab);
        // SetParent keeps the world position by default, so scale and anchored position are reset
        // right after to put the box at the parent's anchor with unit scale.
        element.transform.SetParent(transform);
        RectTransform rect = element.transform as RectTransform;
        rect.localScale = new Vector3(1, 1, 1);
        rect.anchoredPosition = new Vector3(0, 0, 0);
        return element.GetComponent<DialogBoxUIElementHandler>();
    }

    
    #endregion

    #region Debug Methods
    public void ShowTestMessage()
    {
        // Setup creates a fresh list, so ShowDialogBox has one to add to even if Setup was never
        // called before.
        Setup();

        DialogBoxContentConfig contentConfig = new DialogBoxContentConfig()
        {
            Message = "Blahkeks und so weiter echt jetzt wie lang soll das hier gehen?",
            HeadType = TalkingHeadType.Cara,
            HeadPosition = ContentHorizontalPosition.Left,
            DialogPosition = DialogBoxPosition.Center,
            IsLastMsg = true
        };

        ShowDialogBox(contentConfig);
    }
    #endregion
}
