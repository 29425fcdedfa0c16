/// <summary>
/// Menu steps of the new user flow, as the match number GlobalAnalyticsManager.PostMenuNewUserFlow
/// takes. Menu steps use even numbers; the name is entered on the first visit to the menu, before
/// the menu tutorial's first phase (2 as well, with its stages as tenths).
/// </summary>
public static class NewUserFlowStep
{
    public const int NameEntered = 2;
}
