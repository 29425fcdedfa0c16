/// <summary>
/// The character speaking in a dialog box; its name is part of the "ui_" localisation key.
/// </summary>
public enum TalkingHeadType
{
    InstructorBot,
    Cara
}
