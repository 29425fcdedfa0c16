/*
 * Plays a list of audio elements, either on a timeline or in reaction to named generic events;
 * Setup picks the mode once from Type. In timeline mode, one Stopwatch runs for the largest
 * PlayTime and reports its running time to every element, and UpdateBehaviour advances it. Each
 * element plays once its time is reached and then unsubscribes. In event mode, each element plays
 * on its LinkedEventName, and after the first play it unsubscribes unless
 * ReactMultipleTimesToEvent is set. OnDestroyBehaviour detaches any subscriptions that remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityViewBehaviour_SoundManagerView : EntityBehaviourBase<EntityView>
{

    public enum PlayType
    {
        Timeline,
        Event
    }
    public PlayType Type;
    public List<AudioElement> SfxElememts;
    public Stopwatch TimeLineWatch { get; private set; }

    /// <summary>
    /// Largest PlayTime among the elements, found in SetupForTimeLine. It stays 0 if the list is
    /// empty or every PlayTime is 0 or less.
    /// </summary>
    private float TimeLineLength;

    [Serializable]
    public class AudioElement
    {
        public AudioSource Sfx;
        public string LinkedEventName;
        public float PlayTime;
        public bool ReactMultipleTimesToEvent;

        private EntityViewBehaviour_SoundManagerView SoundManager;
        public void Setup(EntityViewBehaviour_SoundManagerView manager)
        {
            SoundManager = manager;
        }

        public void PlaySoundEffectIfTimeReached(float updatedRunningTime)
        {
            // Unsubscribing before playing makes each element fire only once. With PlayTime 2, an
            // update at 1.5 does nothing and the first update at or past 2 plays the sound.
            if (updatedRunningTime >= PlayTime)
            {
                SoundManager.TimeLineWatch.OnRunningTimeUpdated -= PlaySoundEffectIfTimeReached;
                Sfx.Play();
            }
        }

        public void PlaySoundEffectIfEventCalled(string eventName, object ignoredValue)
        {
            if (eventName == LinkedEventName)
            {
                if (!ReactMultipleTimesToEvent)
                {
                    SoundManager.Model.OnGenericEvent -= PlaySoundEffectIfEventCalled;
                }
                Sfx.Play();
            }
        }
    }

    public override string BehaviourId
    {
        get
        {
            return "SoundManagerView";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        switch (Type)
        {
            case PlayType.Timeline:
                SetupForTimeLine();
                break;
            case PlayType.Event:
                SetupForEvents();
                break;
            default:
                break;
        }
    }

    private void SetupForTimeLine()
    {
        TimeLineWatch = new Stopwatch();

        foreach (AudioElement element in SfxElememts)
        {
            // Running maximum: play times of 0.5, 3 and 1.2 give a timeline length of 3, so the
            // watch runs until the last sound is due.
            if (element.PlayTime > TimeLineLength)
            {
                TimeLineLength = element.PlayTime;
            }
            element.Setup(this);
            TimeLineWatch.OnRunningTimeUpdated += element.PlaySoundEffectIfTimeReached;
        }

        TimeLineWatch.Start(TimeLineLength);
    }

    private void SetupForEvents()
    {
        foreach (AudioElement element in SfxElememts)
        {
            element.Setup(this);
            Model.OnGenericEvent += element.PlaySoundEffectIfEventCalled;
        }
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        if (TimeLineWatch != null && TimeLineWatch.IsRunning)
        {
            TimeLineWatch.UpdateTime();
        }
    }


    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        // Remove binding to possibly uncalled timer update calls..
        foreach (AudioElement element in SfxElememts)
        {
            if (TimeLineWatch != null)
            {
                TimeLineWatch.OnRunningTimeUpdated -= element.PlaySoundEffectIfTimeReached;
            }
            // Event handlers are removed whatever the Type is. Removing a delegate that was never
            // added leaves the event unchanged.
            Model.OnGenericEvent -= element.PlaySoundEffectIfEventCalled;
        }
    }
}
