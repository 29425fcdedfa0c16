/// <summary>
/// Currency kinds; Nothing is -1, so real currencies take values 0 through 4.
/// </summary>
public enum CurrencyType
{
	Nothing = -1,
	SoftCurrency = 0,
	HardCurrency = 1,
	XP = 2,
    Medals = 3,
    ClanCurrency = 4,
}
