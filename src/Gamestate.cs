/// <summary>
/// Lists the game phases, from waiting for players through overtime to over.
/// </summary>
public enum GameState
{
	None,
	WaitingForPlayers,
	Reconnect,
	Running,
	Overtime,
	Over
}
