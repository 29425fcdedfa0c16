/*
 * An AlmeliaRequest that carries a localDate string and nothing else.
 */
namespace Stratosphere
{
    public class GetStoreStatusRequest : AlmeliaRequest
    {
        public string localDate { get; set; }
    }
}
