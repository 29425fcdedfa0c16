/// <summary>
/// A backend-compatible key-value collection (DataCollection).
/// </summary>
public interface IDataCollection
{
}
