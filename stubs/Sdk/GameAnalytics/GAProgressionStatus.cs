// Stand-in for the GameAnalytics SDK (outside library): only the progression status src reads.
namespace GameAnalyticsSDK
{
    // src passes Start straight into an int parameter (EnterNamePopup -> PostMenuNewUserFlow(int, int)), which an
    // enum would not allow without a cast, so the status is an int constant. Start is the first step (1): the
    // tutorial's own progress steps also begin at 1.
    public static class GAProgressionStatus
    {
        public const int Start = 1;
    }
}
