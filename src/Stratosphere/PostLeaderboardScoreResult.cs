/*
 * An AlmeliaResult that adds no data of its own.
 */
namespace Stratosphere
{
    public class PostLeaderboardScoreResult : AlmeliaResult
    {
    }
}
