/*
 * Base for a dialog box that types a message out letter by letter beside a talking head. Setup
 * stores the config and resets the message state, then places the box according to DialogPosition
 * and activates only the matching head. It lays out the name, tap hint, text and head on the side
 * given by HeadPosition, then starts typing. AppendNewMessage keeps that layout and only restarts
 * typing. Every mouse press raises OnScreenClick, which subclasses answer in HandleTouch.
 * IsFinished becomes true when the typing coroutine reference is cleared, either at the end of
 * typing or by SkipTextAnimation, and the tap hint switches between skip and continue text to
 * match.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public abstract class DialogBoxElementBase : UIMonoBehaviour
{
    /// <summary>
    /// The values form a grid of horizontal * 3 + vertical: indices 0..2 are the left side, 3..5
    /// are the right side, and Center (-1) lies outside the grid.
    /// </summary>
    public enum ElementPos
    {
        Center = -1,
        TopLeft = 0,
        Left = 1,
        BottomLeft = 2,
        TopRight = 3,
        Right = 4,
        BottomRight = 5
    }

    protected const string MSG_SKIP_LOCA_ID = "ui_dialog_box_skip";
    protected const string MSG_CONTINUE_LOCA_ID = "ui_dialog_box_taptocontinue";
    /// <summary>
    /// Seconds per letter, so 40 letters appear per second and a 100-letter message takes about 2.5
    /// s.
    /// </summary>
    protected const float SHOW_MSG_SPEED = 0.025f;
    protected const int TEXT_MSG_FONT_SIZE = 20;

    /// <summary>
    /// The empty delegate lets Update invoke the event even when nothing is subscribed.
    /// </summary>
    protected event System.Action OnScreenClick = () => { };
    /// <summary>
    /// Gets a value indicating whether this message is the last one.
    /// </summary>
    public bool WasLastMessage { get; private set; }
    /// <summary>
    /// Gets a value indicating whether this message is displayed completely.
    /// </summary>
    public bool IsFinished { get { return ShowTextCoroutine == null; } }

    public Text TxtMsgContent;
    public Text TxtInstructorName;
    public Text TxtClickMsg;
    public List<TalkingHead> TalkingHeads;

    /// <summary>
    /// Offsets are in unscaled canvas units; their x is mirrored when the head is on the right.
    /// </summary>
    protected readonly Vector2 HEAD_NAME_BORDER_DISTANCE = new Vector2(10f, 0f);
    protected readonly Vector2 CLICK_MSG_BORDER_DISTANCE = new Vector2(-50f, 0f);
    protected readonly Vector2 TEXTMSG_BORDER_DISTANCE = new Vector2(235f, -70f);

    protected string TargetMsg;
    protected Coroutine ShowTextCoroutine;

    private DialogBoxContentConfig CurrentConfig;

    /// <summary>
    /// Gets the skip localized text. Can be done for all instructor.
    /// </summary>
    /// <value>
    /// The skip localized text.
    /// </value>
    protected string MsgSkipLocalizedText
    {
        get
        {
            // Falls back to a fixed English label when no GlobalAppData instance exists.
            if (GlobalAppData.instance == null)
                return "SKIP";

            return StringUtility.GetLocalizedString(MSG_SKIP_LOCA_ID);
        }
    }

    /// <summary>
    /// Gets the Continue localized text. Has to be implemented for all instructor individually.
    /// </summary>
    /// <value>
    /// The Continue localized text.
    /// </value>
    protected string MsgContinueLocalizedText
    {
        get
        {
            if (GlobalAppData.instance == null)
                return "CONTINUE";

            return GetTabToContinueLocalizedText();
        }
    }

    #region Helper Methods (Positioning)
    /// <summary>
    /// Corners are measured from the box centre using half the box size; a 400x200 box has its
    /// TopLeftCorner at (-200, 100).
    /// </summary>
    protected Vector2 TopLeftCorner { get { return new Vector2(-RectTransform.rect.width / 2f, RectTransform.rect.height / 2f); } }
    protected Vector2 Left { get { return new Vector2(-RectTransform.rect.width / 2f, 0f); } }
    protected Vector2 BottomLeftCorner { get { return new Vector2(-RectTransform.rect.width / 2f, -RectTransform.rect.height / 2f); } }
    protected Vector2 TopRightCorner { get { return new Vector2(RectTransform.rect.width / 2f, RectTransform.rect.height / 2f); } }
    protected Vector2 Right { get { return new Vector2(RectTransform.rect.width / 2f, 0f); } }
    protected Vector2 BottomRightCorner { get { return new Vector2(RectTransform.rect.width / 2f, -RectTransform.rect.height / 2f); } }
    #endregion

    private TalkingHead CurrentTalkingHead
    {
        // Returns the first head whose Type matches the current config, or null if none matches.
        get { return TalkingHeads.Find(x => x.Type == CurrentConfig.HeadType); }
    }

    private Animator CurrentTalkingHeadAnimator
    {
        get
        {
            if (CurrentTalkingHead == null)
                return null;

            return CurrentTalkingHead.AniTalkingHead;
        }
    }

    /// <summary>
    /// Gets the localized "tap to continue" text.
    /// </summary>
    protected abstract string GetTabToContinueLocalizedText();

    public virtual void Setup(DialogBoxContentConfig config)
    {
        // CurrentConfig must be set first, because CurrentTalkingHead reads it in the next lines.
        CurrentConfig = config;
        Init(config);
        // Requires a TalkingHeads entry with the config's HeadType, since the head is used here
        // without a null check.
        SetInstructorName(CurrentTalkingHead.Name);

        //Initialize static values and positions
        TxtMsgContent.fontSize = TEXT_MSG_FONT_SIZE;
        Vector3 boxPosition = GetBoxPositionFromConfig(config);
        // The box is placed before its children, because their positions are computed from this
        // RectTransform's position.
        this.RectTransform.position = boxPosition;

        ActivateHeadForConfig(config);
        PositionHeadNameForConfig(config);
        PositionClickMsgForConfig(config);
        PositionTextMessageForConfig(config);
        PositionTalkingHeadForConfig(config);
        TxtClickMsg.gameObject.SetActive(config.ShowTapInfo);

        StartTalking();
    }

    private void PositionHeadNameForConfig(DialogBoxContentConfig config)
    {
        PositionTextElementForConfig(TxtInstructorName, HEAD_NAME_BORDER_DISTANCE, config, ContentVeritcalPosition.Top, true);
    }

    private void PositionClickMsgForConfig(DialogBoxContentConfig config)
    {
        PositionTextElementForConfig(TxtClickMsg, CLICK_MSG_BORDER_DISTANCE, config, ContentVeritcalPosition.Bottom, true, true);
    }

    private void PositionTextMessageForConfig(DialogBoxContentConfig config)
    {
        PositionTextElementForConfig(TxtMsgContent, TEXTMSG_BORDER_DISTANCE, config, ContentVeritcalPosition.Center, false);
    }

    private void PositionTalkingHeadForConfig(DialogBoxContentConfig config)
    {
        PositionUIElementForConfig(CurrentTalkingHead.GroupRootGO, Vector2.zero, config, ContentVeritcalPosition.Center);

        var headLocalScale = CurrentTalkingHead.GroupRootGO.transform.localScale;
        if (config.HeadPosition == ContentHorizontalPosition.Right)
        {
            // A negative x scale mirrors the head so it faces the other way on the right side.
            headLocalScale.x *= -1f;
        }
        CurrentTalkingHead.GroupRootGO.transform.localScale = headLocalScale;
    }

    public void AppendNewMessage(DialogBoxContentConfig config)
    {
        Init(config);
        StartTalking();
    }

    private void Init(DialogBoxContentConfig config)
    {
        // Each call adds another HandleTouch subscription; DialogBoxUIElementHandler removes one
        // when a finished message is tapped.
        OnScreenClick += HandleTouch;
        SetMsgContent(string.Empty);
        TargetMsg = config.Message;
        WasLastMessage = config.IsLastMsg;
    }

    private void ActivateHeadForConfig(DialogBoxContentConfig config)
    {
        foreach(var headConfig in TalkingHeads)
        {
            var headActive = false;
            if(headConfig.Type == config.HeadType)
            {
                headActive = true;
            }

            headConfig.GroupRootGO.SetActive(headActive);
        }
    }

    /// <summary>
    /// Handles the touch.
    /// </summary>
    protected abstract void HandleTouch();

    private void UpdateOnClickTxt()
    {
        if (IsFinished)
        {
            TxtClickMsg.text = MsgContinueLocalizedText;
        }
        else
        {
            TxtClickMsg.text = MsgSkipLocalizedText;
        }
    }

    private void SetMsgContent(string msg)
    {
        TxtMsgContent.text = msg;
    }

    private void SetInstructorName(string name)
    {
        TxtInstructorName.text = name;
    }

    private void StartTalking()
    {
        // Typing always restarts from the first character.
        ShowTextCoroutine = StartCoroutine(Co_ShowMsgLetterwise(0));

        CurrentTalkingHead.SetSpeakState(true);
        UpdateOnClickTxt();
    }

    void Update()
    {
        // Update on input
        if (Input.GetMouseButtonDown(0))
        {
            OnScreenClick();
        }
    }

    private IEnumerator Co_ShowMsgLetterwise(int startElement)
    {
        int shownCharacters = startElement;
        
        // Letters are counted from the total elapsed real time, not from the number of ticks, so
        // slow frames do not slow the typing, and Time.timeScale has no effect.
        var realtimeOnRoutineStart = Time.realtimeSinceStartup;
        while (shownCharacters < TargetMsg.Length)
        {
            yield return WaitRealTimeSeconds(SHOW_MSG_SPEED);

            var passedTime = Time.realtimeSinceStartup - realtimeOnRoutineStart; 
            // For example, after 0.1 s, 0.1 / 0.025 = 4 characters are shown.
            int charactersToShow = CalculateCharacterForPassedTime(passedTime, TargetMsg.Length, SHOW_MSG_SPEED);
            SetMsgContent(TargetMsg.Substring(0, charactersToShow));

            shownCharacters = charactersToShow;
        }
        
        // Clearing the reference is what makes IsFinished return true.
        ShowTextCoroutine = null;

        CurrentTalkingHead.SetSpeakState(false);
        UpdateOnClickTxt();
    }

    private int CalculateCharacterForPassedTime(float passedTime, int maxMsgLength, float timePerLetter)
    {
        // The result is truncated and then capped; 1.0 s on a 30-letter message gives 40, which is
        // capped to 30.
        int charactersToShow = (int)(passedTime / timePerLetter);

        if(charactersToShow > maxMsgLength)
            charactersToShow = maxMsgLength;


        return charactersToShow;
    }

    public void SkipTextAnimation()
    {
        // Shows the whole message at once and marks it finished; the subclass calls this only
        // while IsFinished is false.
        StopCoroutine(ShowTextCoroutine);
        ShowTextCoroutine = null;
        CurrentTalkingHead.SetSpeakState(false);

        SetMsgContent(TargetMsg);
        UpdateOnClickTxt();
    }

    private Vector3 GetBoxPositionFromConfig(DialogBoxContentConfig config)
    {
        var boxPosition = Vector3.zero;

        switch (config.DialogPosition)
        {
            case DialogBoxPosition.SpecifiedUIPos:
                // SpecifiedUIPos keeps the box wherever it already is, without canvas scaling.
                return RectTransform.position;
            case DialogBoxPosition.Top:
                // Fixed positions are given in unscaled units and multiplied by the canvas scale
                // below; an unlisted position returns zero unscaled.
                boxPosition = new Vector3(0, 300, 0);
                break;
            case DialogBoxPosition.Bottom:
                boxPosition = new Vector3(0, -300, 0);
                break;
            case DialogBoxPosition.Center:
                boxPosition = new Vector3(0, -10, 0);
                break;
            default:
                return Vector3.zero;
        }

        boxPosition.x *= ParentCanvas.transform.localScale.x;
        boxPosition.y *= ParentCanvas.transform.localScale.y;

        return boxPosition;
    }

    #region Helper Methods (Positioning)
    protected Vector2 GetCenterPositionForElementAtPos(Transform element, ElementPos pos)
    {
        return GetCenterPositionForElementAtPos(element as RectTransform, pos);
    }

    protected Vector2 GetCenterPositionForElementAtPos(RectTransform element, ElementPos pos)
    {
        // Dividing by the canvas scale puts the centre in the same unscaled units as the rect
        // sizes; PositionUIElementForConfig multiplies the result back.
        Vector2 centerPos = RectTransform.position;
        centerPos.x /= ParentCanvas.transform.localScale.x;
        centerPos.y /= ParentCanvas.transform.localScale.y;

        switch (pos)
        {
            case ElementPos.TopLeft:
                // Moves inward from the corner by half the element's size; for a 400x200 box and a
                // 100x40 element this gives (-200, 100) + (50, -20) = (-150, 80) from the box
                // centre.
                centerPos += TopLeftCorner + new Vector2(element.rect.width / 2f, -element.rect.height / 2f);
                break;
            case ElementPos.TopRight:
                centerPos += TopRightCorner + new Vector2(-element.rect.width / 2f, -element.rect.height / 2f);
                break;
            case ElementPos.BottomLeft:
                centerPos += BottomLeftCorner + new Vector2(element.rect.width / 2f, element.rect.height / 2f);
                break;
            case ElementPos.BottomRight:
                centerPos += BottomRightCorner + new Vector2(-element.rect.width / 2f, element.rect.height / 2f);
                break;
            case ElementPos.Left:
                centerPos += Left + new Vector2(element.rect.width / 2f, 0f);
                break;
            case ElementPos.Right:
                centerPos += Right + new Vector2(-element.rect.width / 2f, 0f);
                break;
            case ElementPos.Center:
            default:
                break;
        }
        
        return centerPos;
    }

    private ElementPos GetElemenetPosForHeadPos(ContentHorizontalPosition origHorizontalPosition, ContentVeritcalPosition origVerticalPos, bool invertHorizontally)
    {
        ContentHorizontalPosition horizontalPosition = origHorizontalPosition;
        if (invertHorizontally)
        {
            // 1 - value maps 0 to 1 and 1 to 0, swapping the side.
            horizontalPosition = (ContentHorizontalPosition)(1 - (int)origHorizontalPosition);
        }
        // For example, horizontal 1 and vertical 2 give 1 * 3 + 2 = 5, which is BottomRight.
        return (ElementPos)((int)horizontalPosition * 3 + (int)origVerticalPos);//One row is 3 Elements big
    }

    private void PositionTextElementForConfig(Text textObject, Vector2 origOffset, DialogBoxContentConfig config, ContentVeritcalPosition verticalPos, bool invertTextAlignment, bool invertHorizontal = false)
    {
        PositionUIElementForConfig(textObject, origOffset, config, verticalPos, invertHorizontal);

        // Only MiddleLeft and MiddleRight alignments are swapped; any other alignment is left as
        // it is.
        if (invertTextAlignment && config.HeadPosition == ContentHorizontalPosition.Right)
            InvertTextAlignmentForObject(textObject);
    }

    private void InvertTextAlignmentForObject(Text textObject)
    {
        if (textObject.alignment == TextAnchor.MiddleLeft)
            textObject.alignment = TextAnchor.MiddleRight;
        else if (textObject.alignment == TextAnchor.MiddleRight)
            textObject.alignment = TextAnchor.MiddleLeft;
    }

    private void PositionUIElementForConfig(GameObject uiGameObject, Vector2 origOffset, DialogBoxContentConfig config, ContentVeritcalPosition verticalPos, bool invertHorizontal = false)
    {
        PositionUIElementForConfig(uiGameObject.transform as RectTransform, origOffset, config, verticalPos, invertHorizontal);
    }

    private void PositionUIElementForConfig(UIBehaviour uiObject, Vector2 origOffset, DialogBoxContentConfig config, ContentVeritcalPosition verticalPos, bool invertHorizontal = false)
    {
        PositionUIElementForConfig(uiObject.transform as RectTransform, origOffset, config, verticalPos, invertHorizontal);
    }

    private void PositionUIElementForConfig(RectTransform uiRectTransform, Vector2 origOffset, DialogBoxContentConfig config, ContentVeritcalPosition verticalPos, bool invertHorizontal = false)
    {
        Vector2 offset = origOffset;
        if (config.HeadPosition == ContentHorizontalPosition.Right)
        {
            // Mirrors the offset for a head on the right; for example, (235, -70) becomes (-235,
            // -70).
            offset.x *= -1f;
        }

        var elementPos = GetElemenetPosForHeadPos(config.HeadPosition, verticalPos, invertHorizontal);
        var elementPosition = GetCenterPositionForElementAtPos(uiRectTransform, elementPos) + offset;
        // Converts back from unscaled units to the canvas's world scale before assigning the
        // position.
        elementPosition.x *= ParentCanvas.transform.localScale.x;
        elementPosition.y *= ParentCanvas.transform.localScale.y;
        uiRectTransform.position = elementPosition;
    }
    #endregion

    #region Static Helper Methods
    /// <summary>
    /// Waits in real time, ignoring Time.timeScale, and yields at least one frame, because the
    /// elapsed time starts at 0.
    /// </summary>
    private static IEnumerator WaitRealTimeSeconds(float seconds)
    {
        var timeMethodStarted = Time.realtimeSinceStartup;
        var timePassedSinceMethodStart = Time.realtimeSinceStartup - timeMethodStarted;
        while (timePassedSinceMethodStart < seconds)
        {
            timePassedSinceMethodStart = Time.realtimeSinceStartup - timeMethodStarted;
            yield return 0;
        }
    }
    #endregion
}
