/*
 * Config record for one challenge event, with schedule strings, entry cost, win and life limits,
 * and rewards, all loaded as raw values.
 */
using UnityEngine;
using System;

public class ChallengeEventData : baseData
{
	public ChallengeEventData ()
	{
	}
	public string name {get;set;}
	public string previewDate {get;set;}
	public string startDate {get;set;}
	public string endDate {get;set;}
	public string specialRule {get;set;}
	public string gameModes {get;set;}
	public string rewards {get;set;}
	public int entryCostHC {get;set;}
	public bool firstFree{get;set;}
	public int maxWins{get;set;}
	public string matchMakingPool {get;set;}
	public string specialRuleID {get;set;}
	public string oneTimeReward {get;set;}
	public int maxLives{get;set;}
	public int oneTimeRewardAtWin{get;set;}
	public string imgURL{ get; set; }
	/// <summary>
	/// Splits rewards on ':' on every read, so "a:b" gives two entries, and a null rewards throws.
	/// </summary>
	public string[] rewardList{ get { return rewards.Split(new char[]{ ':' }); } }
}
