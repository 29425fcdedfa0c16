/*
 * An AlmeliaResult whose only data is clanID, a string.
 */
namespace Stratosphere
{
    public class CreateClanResult : AlmeliaResult
    {
        public string clanID { get; set; }
    }
}
