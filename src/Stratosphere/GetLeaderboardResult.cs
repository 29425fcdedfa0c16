/*
 * An AlmeliaResult whose only data is ladder, a LadderInfo.
 */
namespace Stratosphere
{
    public class GetLeaderboardResult : AlmeliaResult
    {
        public LadderInfo ladder { get; set; }
    }
}
