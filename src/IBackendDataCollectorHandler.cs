/// <summary>
/// A data collector whose values are kept in the backend.
/// </summary>
public interface IBackendDataCollectorHandler
{
    void GetCollectedDataFromBackend();
    void UpdateBackendWithCollectedData();
}
