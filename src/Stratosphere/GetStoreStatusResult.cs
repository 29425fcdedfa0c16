/*
 * An AlmeliaResult whose only data is storeStatus, a StoreStatus.
 */
namespace Stratosphere
{
    public class GetStoreStatusResult : AlmeliaResult
    {
        public StoreStatus storeStatus { get; set; }
    }
}
