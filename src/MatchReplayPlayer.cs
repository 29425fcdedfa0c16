/*
 * Replays recorded match actions in step with game time. Setup copies the recorded actions and
 * subscribes to Level's total-time event. Each time change then performs every action whose
 * timestamp has been reached and drops it from the list. Destroy removes the subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchReplayPlayer
{
	private List<MatchSessionRecorder.RecordableAction> ActionHistory;
	private float OldGameTime;

	public MatchReplayPlayer()
	{

	}

	public void Setup(ReplayInfo replayData)
	{
		Level.Instance.OnTotalTimePlayedChanged += PlayRecordedActionIfNeeded;
		ActionHistory = new List<MatchSessionRecorder.RecordableAction>();
		replayData.RecordedActions.ForEach(x => ActionHistory.Add(x));
	}

	private void PlayRecordedActionIfNeeded(float newTotalGameTime)
	{
		// Due actions are gathered first and removed afterwards, since removing from ActionHistory
		// inside the foreach would throw. Several actions due in the same tick run in list order.
		List<MatchSessionRecorder.RecordableAction> tempHistory = new List<MatchSessionRecorder.RecordableAction>();
		foreach(var recordedAction in ActionHistory)
		{
			if(newTotalGameTime >= recordedAction.TimeActionWasPerformed)
			{
				tempHistory.Add(recordedAction);
			}
		}

		tempHistory.ForEach(x =>
		{
			PerformAction(x);
			ActionHistory.Remove(x);
		});
	}

	private void PerformAction(MatchSessionRecorder.RecordableAction action)
	{
		switch(action.Type)
		{
			case MatchSessionRecorder.RecordableAction.ActionType.CardPlay:
				PlayCard(action);
				break;

			case MatchSessionRecorder.RecordableAction.ActionType.EntityKill:
				KillEntity(action);
				break;

			// Other action types are consumed without any effect.
			default:
				break;
		}
	}

	private void PlayCard(MatchSessionRecorder.RecordableAction action)
	{
		Level.Instance.AddEntitiesForPlayerAtPos(action.PlayedCardId, action.SlotPlayingCard, action.SpawnPosition.GetVector2(), action.LevelPlayedOn);
	}

	private void KillEntity(MatchSessionRecorder.RecordableAction action)
	{
		var entity = Level.Instance.GetEntityWithPhotonId(action.EntityPhotonViewId);
		// A missing entity only logs a warning; the action is still removed from ActionHistory.
		if(entity != null)
		{
			entity.Model.SetHealth(0f, 0f, replayControlled: true);
		}
		else
		{
			Debug.LogWarning("RecordedMatchPlayer: Couldn't find unit to kill!");
		}
	}

	public void Destroy()
	{
		Level.Instance.OnTotalTimePlayedChanged -= PlayRecordedActionIfNeeded;
	}
}
