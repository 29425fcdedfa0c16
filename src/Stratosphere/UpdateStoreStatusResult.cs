/*
 * An AlmeliaResult whose only data is storeStatus, a StoreStatus.
 */
namespace Stratosphere
{
    public class UpdateStoreStatusResult : AlmeliaResult
    {
        public StoreStatus storeStatus { get; set; }
    }
}
