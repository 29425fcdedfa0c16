using UnityEngine;
using Warzone.Systems;
using System;

/// <summary>
/// Calls an action every WaitTimeBetweenUpdates seconds of scaled time, driven from outside through
/// Update.
/// </summary>
public class TimedUpdater {
	private float WaitTimeBetweenUpdates = .5f;
	private float WaitTimeOffset;

	private Stopwatch UpdateStopWatch;

	private RNGType RandomGeneratorType;

	public float TimePassedSinceLastTimedUpdate{
		get{
			return UpdateStopWatch.TimePassedSinceStart;
		}
	}

	private float TimeStampLastUpdate;

	private System.Action TimedUpdateDelegate;

	public enum RNGType{
		UnityRandom,
		SeededRandom
	}

	public TimedUpdater(){}

	/// <summary>
	/// Sets up a StopWatch to call a specific Action after the specified time. The first update starts with a random time offset within one update interval.
	/// </summary>
	/// <param name="updateTime">Time in seconds between updates</param>
	/// <param name="updateAction">Update action.</param>
	/// <param name="rngType">Random generator used for the initial time offset.</param>
	public virtual void Setup(float updateTime, Action updateAction, RNGType rngType){
		RandomGeneratorType = rngType;

		WaitTimeBetweenUpdates = updateTime;
		// A random phase within one interval spreads many updaters across frames; with the offset
		// the first call comes after interval minus offset.
		WaitTimeOffset = GetTimeOffsetInRange (0f, WaitTimeBetweenUpdates);

		UpdateStopWatch = new Stopwatch ();

		UpdateStopWatch.OnTimeIsUp += HandleTimedUpdate;

		UpdateStopWatch.StartWithOffset (WaitTimeBetweenUpdates, WaitTimeOffset);

		TimedUpdateDelegate = updateAction;
	}

	private float GetTimeOffsetInRange(float rangeMin, float rangeMax){
		switch(RandomGeneratorType){
		case RNGType.UnityRandom:
			return UnityEngine.Random.Range (rangeMin, rangeMax);
		case RNGType.SeededRandom:
			// Seeded mode takes the offset from the shared seeded generator, so it is repeatable
			// for the same seed.
			return SeededRandomizer.Instance.RandomFloat (rangeMin, rangeMax, 0.001f);
		default: 
			Debug.LogError ("TimedUpdater: Undefined RNGType: " + RandomGeneratorType.ToString());
			return 0;
		}
	}

	//This Update method must be called by something that implements the updater
	public void Update(){
		// Does nothing until Setup has been called.
		if (UpdateStopWatch == null) {
			return;
		}
		UpdateStopWatch.UpdateTime ();
	}

	private void HandleTimedUpdate(){
		// The action runs before the reset, so an exception here stops the cycle.
		TimedUpdateDelegate ();
		ResetTimer ();
	}

	private void ResetTimer(){
		// Reset keeps the watch running with the same duration, so later updates come every full
		// interval without the offset.
		UpdateStopWatch.Reset ();
	}

	public virtual void Destroy(){
		// Throws if Setup was never called, since the stopwatch is then null.
		UpdateStopWatch.OnTimeIsUp -= HandleTimedUpdate;
		UpdateStopWatch.Stop ();
	}
}
