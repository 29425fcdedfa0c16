/// <summary>
/// A data table row, keyed by its uniqueID.
/// </summary>
public interface IUniqueId
{
    string uniqueID { get; set; }
}
