/// <summary>
/// Numeric result codes for backend requests, grouped into login, clan and farm errors, with zero
/// meaning success.
/// </summary>
public enum BackendErrorCode
{
    S_OK = 0, 
	// login errors
    LoginFailed = 1, 
	DownloadFailed = 2,
	// clan errors
	NotInClan = 3,
	InvalidClan = 4,
	OwnerCannotLeaveClan = 5,
	NotEnoughPrivileges = 6,
	CannotKickHimself = 7,
	ClanFull = 8,
	// farm errors
	WrongFarmIndex = 9,
	FarmIsBusy = 10,
	WrongFarmType = 11,
	MaxFarmLevel = 12,
	NotEnoughCurrency = 13,
	NoBarracks = 14,
	NoItem = 15,
	MaxLevel = 16,
	NotEnoughCard = 17,
	/// <summary>
	/// No codes 18 or 19 are defined, so the farm codes jump from 17 to 20.
	/// </summary>
	NothingToCollect = 20,
	CannotFindFarm = 21,

	WrongParameters = 50,

	Unknown=100
}
