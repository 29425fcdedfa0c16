/// <summary>
/// A popup that its entries can close.
/// </summary>
public interface IClosablePopup
{
    void ClosePopup();
}
