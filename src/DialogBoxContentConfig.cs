/// <summary>
/// Carries the settings for one dialog message: its text, which talking head speaks and on which
/// side, where the box appears, whether it is the last message and whether the tap hint is shown.
/// CreateConfig copies its arguments straight onto these fields.
/// </summary>
public struct DialogBoxContentConfig
{
    public string Message;
    public TalkingHeadType HeadType;
    public ContentHorizontalPosition HeadPosition;
    public DialogBoxPosition DialogPosition;
    public bool IsLastMsg;
    public bool ShowTapInfo;

    public static DialogBoxContentConfig CreateConfig(string msg, TalkingHeadType instrType, ContentHorizontalPosition headPos, DialogBoxPosition showPos, bool endMsg, bool showTapInfo)
    {
        return new DialogBoxContentConfig()
        {
            Message = msg,
            HeadType = instrType,
            HeadPosition = headPos,
            DialogPosition = showPos,
            IsLastMsg = endMsg,
            ShowTapInfo = showTapInfo
        };
    }
}
