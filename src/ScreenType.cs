/// <summary>
/// Menu screen indices as UIManager uses them (ScreenHandlerBase.Index). The clan city opens on
/// top of the clan screen, so that index stays active while it is shown.
/// </summary>
public enum ScreenType
{
    ClanScreen = 1
}
