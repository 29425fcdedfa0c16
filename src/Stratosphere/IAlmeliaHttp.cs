namespace Stratosphere
{
    /// <summary>
    /// The HTTP transport AlmeliaAPI sends its calls through.
    /// </summary>
    public interface IAlmeliaHttp
    {
        void InitializeHttp();
        string GetAuthKey();
        void MakeApiCall(RequestContainer reqContainer);
    }
}
