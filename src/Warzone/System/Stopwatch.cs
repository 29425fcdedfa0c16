/*
 * A timer advanced by hand: the owner calls a Start method, then UpdateTime every frame, which
 * adds the scaled frame time or, in unscaled mode, the real time since the last update or reset.
 * Elapsed time is clamped to the total, OnIntervalReached fires as intervals pass, and OnTimeIsUp
 * fires once per start. Running stays true after time is up until Stop is called.
 */
using UnityEngine;


namespace Warzone.System
{
    public class Stopwatch
	{
		private float TotalRunningTime;
		private bool TimeUpEventAlreadySent;

		public float TimePassedSinceStart;

		public bool Running;

		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check.
		/// </summary>
		public event global::System.Action OnTimeIsUp = () => { };
        public event global::System.Action OnIntervalReached = () => { };

        private float IntervalTime;             //The time between the firing of event OnIntervalReached
        private float IntervalTimeCount;        //Internally counts up to IntervalTime
        private bool SingleInterval;            //If true OnIntervalReached event only will be called once. (After IntervalTime)

        private StopWatchUpdateType UpdateType;
        private float RealtimeStart;            //Time.realtimeSinceStartup of the last time step

        private bool NotRunningWarningShown;

        //-----------------------------
        public Stopwatch()
		{
			UpdateType = StopWatchUpdateType.ScaledTime;
        }

        //-----------------------------
        public Stopwatch(StopWatchUpdateType type)
        {
            UpdateType = type;
        }

        //-----------------------------
        public float TimePastNormalized { get { return TimePassedSinceStart / TotalRunningTime; } }
        public bool TimeIsUp { get { return TimePassedSinceStart >= TotalRunningTime; } }


        //-----------------------------
        public void Start(float time)
        {
            Reset();
            TotalRunningTime = time;
            Running = true;
        }


        //-----------------------------
        public void StartWithIntervals(float time, float intervalTime)
        {
            Reset();
            IntervalTime = intervalTime;
            TotalRunningTime = time;
            // A total under 0.01 seconds means no end: the watch then runs only for its interval
            // events.
            if(TotalRunningTime < 0.01)
            {
                TotalRunningTime = float.PositiveInfinity;
            }
            Running = true;
        }


        //-----------------------------
        public void StartWithSingleInerval(float time, float intervalTime)
        {
            Reset();
            IntervalTime = intervalTime;
            SingleInterval = true;
            TotalRunningTime = time;
            // Only an exact zero total is treated as endless here.
            if(TotalRunningTime == 0)
            {
                TotalRunningTime = float.PositiveInfinity;
            }
            Running = true;
        }

        //-----------------------------
        public void Reset()
        {
            TimeUpEventAlreadySent = false;
            TimePassedSinceStart = 0.0f;

            // An infinite interval keeps the interval check in UpdateTime from ever passing, which
            // is why the interval starts set IntervalTime after calling Reset.
            IntervalTime = float.PositiveInfinity;
            IntervalTimeCount = 0.0f;
            SingleInterval = false;

            if (UpdateType == StopWatchUpdateType.UnscaledTime)
            {
                RealtimeStart = Time.realtimeSinceStartup;
            }
        }

        //-----------------------------
        public void Stop()
        {
            Running = false;
        }

        //-----------------------------
        public void UpdateTime()
		{
			if (!Running)
			{
			    if (!NotRunningWarningShown)
				{
					Debug.LogWarning("StopWatch: Updating time on not running StopWatch. This message will only appear once.");
					NotRunningWarningShown = true;
				}
				return;
			}

            float timeStep = Time.deltaTime;

            if(UpdateType == StopWatchUpdateType.UnscaledTime)
            {
                timeStep = Time.realtimeSinceStartup - RealtimeStart;
                RealtimeStart = Time.realtimeSinceStartup;
            }

            TimePassedSinceStart += timeStep;
            TimePassedSinceStart = Mathf.Min(TotalRunningTime, TimePassedSinceStart);

            // At most one interval fires per call: with a 1s interval and a 2.5s step, the first
            // call fires and moves the count to 1, leaving the rest to later calls.
            if (TimePassedSinceStart - IntervalTimeCount >= IntervalTime)
            {
                if(SingleInterval)
                {
                    // An infinite count makes the difference negative infinity, so the single
                    // interval never fires again.
                    IntervalTimeCount = float.PositiveInfinity;
                }
                else
                {
                    IntervalTimeCount += IntervalTime;
                }

                OnIntervalReached();
            }

			if (TimeIsUp && !TimeUpEventAlreadySent)
			{
				TimeUpEventAlreadySent = true;
				OnTimeIsUp();
			}
		}
	}
}
