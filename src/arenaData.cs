/*
 * Config row for one arena, with promotion and demotion values, scenes, game modes, donation and
 * request amounts, plus a mapper from game mode names to GameMode.
 */
using System;

public class arenaData {
	public arenaData ()
	{
	}
	public int Arena {get;set;}
	public int GoUp {get;set;}
	public int GoDown {get;set;}
	public string Scenes {get;set;}
	public string GameModes{get;set;}
	public int donateAmountCommon{get;set;}
	public int donateAmountRare{get;set;}
	public int requestAmountCommon{get;set;}
	public int requestAmountRare{get;set;}
	public int firstTimeBuyerPackValue{get;set;}

	public static GameMode GetGameModeForString(string gameModeName)
	{
		// Names must match exactly, case included, and an unknown name logs an error and falls
		// back to Random.
		GameMode gameMode = GameMode.Random;
		if (gameModeName == "Siege")
		{
			gameMode = GameMode.Siege;
		}
		else if(gameModeName == "Domination")
		{
			gameMode = GameMode.Domination;
		}
		else if (gameModeName == "Conquest")
		{
			gameMode = GameMode.Conquest;
		}
		else if (gameModeName == "Random")
		{
			gameMode = GameMode.Random;
		}
		else
		{
			UnityEngine.Debug.LogError("GameMode " + gameModeName + " does not exist");
		}
		return gameMode;
	}
}
