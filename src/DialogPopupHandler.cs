/// <summary>
/// Enums for where a dialog shows, its head side and instructor choice.
/// </summary>
public enum DialogShowPosition
{
	Center,
	Top,
	Bottom
}

public enum DialogHeadPosition
{
	Left,
	Right
}

public enum InstructorType
{
	Kara,
	Kroslov,
	TutorialBot
}
