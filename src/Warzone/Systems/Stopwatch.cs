/*
 * A frame-driven timer. A Start variant sets the duration and an optional interval, and UpdateTime
 * must then be called each frame to advance the elapsed time. Each update raises OnIntervalReached
 * once per whole interval crossed, and OnTimeIsUp once when the duration is reached. Elapsed time
 * comes from Time.deltaTime, or in unscaled mode from differences of realtimeSinceStartup. Reset
 * clears progress but leaves TotalRunningTime, IsRunning and subscribers untouched.
 */
using UnityEngine;
using System;

namespace Warzone.Systems{
    public enum StopWatchUpdateType
    {
        ScaledTime,
        UnscaledTime
    }

	public class Stopwatch{
		public float TimePassedSinceStart;
		public bool IsRunning;
		private bool TimeUpEventAlreadySent;
		private float IntervalTime;
		private float IntervalTimeCount;
		private int IntervalsReachedTotal;
		private bool SingleInterval;
		private StopWatchUpdateType UpdateType;
		private float RealtimeStart;
		private bool NotRunningWarningShown;

		public Stopwatch(){
			UpdateType = StopWatchUpdateType.ScaledTime;
		}

		public Stopwatch(StopWatchUpdateType type){
			UpdateType = type;
		}

		/// <summary>
		/// The events start with empty handlers, so they can be invoked without null checks.
		/// </summary>
		public event Action OnTimeIsUp = () => { };
		public event Action OnIntervalReached = () => { };
		public event Action<float> OnRunningTimeUpdated = (float newTimeRunning) => { };

		public float TotalRunningTime { get; private set; }

		public float TimePastNormalized{
			get{
				return TimePassedSinceStart / TotalRunningTime;
			}
		}

		public float RunningTimeLeft{
			get{
				return TotalRunningTime - TimePassedSinceStart;
			}
		}

		public bool TimeIsUp {
			get {
				return TimePassedSinceStart >= TotalRunningTime;
			}
		}

		public void Start(float time){
			Reset ();
			TotalRunningTime = time;
			IsRunning = true;
			TimePassedSinceStart = 0;
		}

		/// <summary>
		/// The offset counts as time already passed. With time 2 and offset 0.5, OnTimeIsUp comes
		/// after 1.5 more seconds.
		/// </summary>
		public void StartWithOffset(float time, float offset){
			Reset ();
			TotalRunningTime = time;
			TimePassedSinceStart = offset;
			IsRunning = true;
		}

		public void StartWithIntervals(float time, float intervalTime){
			Reset ();
			IntervalTime = intervalTime;
			TotalRunningTime = time;
			TimePassedSinceStart = 0;

			//Much more convenient
			if (TotalRunningTime < .01){
				// Durations under 0.01, including 0, run forever, so only intervals fire.
				TotalRunningTime = Mathf.Infinity;
			}
			IsRunning = true;
			IntervalsReachedTotal = 0;
		}

		/// <summary>
		/// OnIntervalReached fires at most once here, and only a duration of exactly 0 becomes
		/// infinite.
		/// </summary>
		public void StartWithSingleInerval(float time, float intervalTime){
			Reset ();
			IntervalTime = intervalTime;
			SingleInterval = true;
			TotalRunningTime = time;
			TimePassedSinceStart = 0;

			//Much more convenient
			if (TotalRunningTime == 0f){
				TotalRunningTime = Mathf.Infinity;
			}

			IsRunning = true;
			IntervalsReachedTotal = 0;
		}

		public void Reset(){
			TimeUpEventAlreadySent = false;
			TimePassedSinceStart = 0;
			// An infinite interval makes elapsed/interval equal 0, so Start and StartWithOffset
			// never raise OnIntervalReached.
			IntervalTime = Mathf.Infinity;
			IntervalTimeCount = 0f;
			IntervalsReachedTotal = 0;
			SingleInterval = false;

			if(UpdateType == StopWatchUpdateType.UnscaledTime){
				// Unscaled mode measures from this moment, so the first update counts only real
				// time since the reset.
				RealtimeStart = Time.realtimeSinceStartup;
			}
		}

		public void SetRunningDuration(float newVal){
			TotalRunningTime = newVal;

			if (TotalRunningTime < .01){
				TotalRunningTime = Mathf.Infinity;
			}
		}

		public void Stop(){
			IsRunning = false;
		}

		public void UpdateTime(){
			float deltaTime = Time.deltaTime;

			if (UpdateType == StopWatchUpdateType.UnscaledTime) {
				// Real time since the previous update or reset, so a changed timescale has no
				// effect here.
				deltaTime = Time.realtimeSinceStartup - RealtimeStart;
				RealtimeStart = Time.realtimeSinceStartup;
			}

			UpdateTime(deltaTime);
		}

		//Can be used seperatly
		public void UpdateTime(float deltaTime){
			if (!IsRunning) {
				// The warning logs once per stretch of updates while stopped, and the flag clears
				// on the next running update.
				if (!NotRunningWarningShown) {
					Debug.LogWarning ("StopWatch: Updating time on not running StopWatch. This message will only appear once.");
					NotRunningWarningShown = true;
				}
				return;
			}

			NotRunningWarningShown = false;
			TimePassedSinceStart += deltaTime;

			// Listeners see the unclamped elapsed time, which may overshoot TotalRunningTime.
			OnRunningTimeUpdated (TimePassedSinceStart);

			TimePassedSinceStart = Mathf.Min (TotalRunningTime, TimePassedSinceStart);

			// For example, an interval of 0.5 with 1.3 elapsed gives 2.6, which casts to 2 whole
			// intervals.
			float passedIntervalsCount = TimePassedSinceStart / IntervalTime;

			int passedIntervalsCast = (int)passedIntervalsCount;

			if (IntervalsReachedTotal < passedIntervalsCast) {
				if (SingleInterval) {
					// The infinite interval keeps later counts at 0, so this event cannot fire
					// again until a restart.
					IntervalTime = Mathf.Infinity;
					IntervalsReachedTotal = 1;
					OnIntervalReached ();
				} else {
					// One event fires per interval crossed since the last update, so a long frame
					// crossing three intervals fires three times.
					for (int i = IntervalsReachedTotal; i < passedIntervalsCast; i++) {
						OnIntervalReached ();
					}
					IntervalsReachedTotal = passedIntervalsCast;
				}
			}

			// This fires once per start. Elapsed time stays clamped at the duration, and IsRunning
			// stays true until Stop.
			if (TimeIsUp && !TimeUpEventAlreadySent) {
				TimeUpEventAlreadySent = true;
				OnTimeIsUp ();
			}
		}
	}
}
