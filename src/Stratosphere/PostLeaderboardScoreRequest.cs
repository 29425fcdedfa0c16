/*
 * An AlmeliaRequest whose only data is trophies, an int.
 */
namespace Stratosphere
{
    public class PostLeaderboardScoreRequest : AlmeliaRequest
    {
        public int trophies { get; set; }
    }
}
