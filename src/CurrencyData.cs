using UnityEngine;

/// <summary>
/// Player currency totals; sc sits beside the premium hc, and Init does nothing, so every field
/// starts at zero.
/// </summary>
public class CurrencyData  {

    public CurrencyData()
    {
        this.Init();
    }
    public int sc { get; set; }
    //! \brief premium currency int
    public int hc { get; set; }
    //! \brief xp int
    public int xp { get; set; }
    //! \brief trophies int
    public int trophies { get; set; }
    public void Init()
    {
    }
}
