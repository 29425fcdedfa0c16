namespace Stratosphere
{
    public class PostChallengeMatchResultResult : AlmeliaResult
    {
        /// <summary>
        /// True when this match ended the player's challenge.
        /// </summary>
        public bool ended { get; set; }
    }
}
