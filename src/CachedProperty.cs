/// <summary>
/// Computes a value on first request and returns the stored copy after that.
/// </summary>
public class CachedProperty<T> where T : new()
{
    public delegate T GetValueDelegateType();

    private GetValueDelegateType GetValueDelegate;
    private T CachedValue;

    public CachedProperty(GetValueDelegateType getValDelegate)
    {
        GetValueDelegate = getValDelegate;
    }

    public T GetValue()
    {
        // For a value type this is never true, so only reference types are cached; a delegate that
        // returns null is called again on every request.
        if (CachedValue == null)
        {
            CachedValue = GetValueDelegate();
        }
        return CachedValue;
    }
}
