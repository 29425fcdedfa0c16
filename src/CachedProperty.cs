/// <summary>
/// Computes a value on first request and returns the stored copy after that.
/// </summary>
public class CachedProperty<T> where T : new()
{
    public delegate T GetValueDelegateType();

    private GetValueDelegateType GetValueDelegate;
    private T CachedValue;
    private bool HasCachedValue;

    public CachedProperty(GetValueDelegateType getValDelegate)
    {
        GetValueDelegate = getValDelegate;
    }

    public T GetValue()
    {
        // Value types are cached after the first call; a delegate that
        // returns null is called again on every request.
        if (!HasCachedValue || CachedValue == null)
        {
            CachedValue = GetValueDelegate();
            HasCachedValue = true;
        }
        return CachedValue;
    }
}
