/*
 * Plays configured particle systems when the model raises certain named generic events. Setup
 * subscribes to the model's generic event and has each mapping collect the ParticleSystem
 * components under its root. An incoming event name is translated into the EventType enum, and the
 * first mapping with that type is looked up. That mapping's root is then activated and each of its
 * collected systems is played.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone;

/// <summary>
/// Activates the linked particle system based on the configured event type.
/// </summary>
public class EntityViewBehaviour_ParticleActivator : EntityBehaviourBase<EntityView> {
    public List<EventTypeToPSMapping> ParticlesToPlayAtEvent;
    public override string BehaviourId {
        get {
            return "ParticleActivator";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler) {
        base.Setup(model, behaviourHandler);
        Model.OnGenericEvent += HandleGenericEventTriggered;
        // Each mapping needs Setup before any event arrives, because HandleEventTypeTriggered
        // iterates FoundSystems and Setup is what fills it.
        foreach (var mappings in ParticlesToPlayAtEvent) {
            mappings.Setup();
        }
    }
    protected override void OnDestroyBehaviour() {
        base.OnDestroyBehaviour();
        Model.OnGenericEvent -= HandleGenericEventTriggered;
    }

    /// <summary>
    /// Only the three listed names are recognised and any other name is ignored, so a mapping with
    /// EventType.None is never triggered.
    /// </summary>
    private void HandleGenericEventTriggered(string eventName, object ignoredData) {
        if (eventName == "OnGoingIntoWindwalk") {
            HandleEventTypeTriggered(EventType.GoIntoWindwalk);
        } else if (eventName == "OnLoosingWindwalk") {
            HandleEventTypeTriggered(EventType.LooseWindwalk);

        }
        else if (eventName == "OnDashTargetReached")
        {
            HandleEventTypeTriggered(EventType.DashTargetReached);
        }
    }

    private void HandleEventTypeTriggered(EventType eventType) {
        // Find returns the first match, so with duplicate EventType entries only the earliest one
        // in the list plays. With no match, nothing happens.
        EventTypeToPSMapping mapping = ParticlesToPlayAtEvent.Find(x => x.EventType == eventType);
        if (mapping != null) {
            mapping.ParticleSystemRoot.SetActive(true);
            foreach (ParticleSystem system in mapping.FoundSystems) {
                system.Play();
            }
        }
    }

    public enum EventType {
        None,
        GoIntoWindwalk,
        LooseWindwalk,
        DashTargetReached
    }

    [Serializable]
    public class EventTypeToPSMapping {
        public List<ParticleSystem> FoundSystems { get; set; }
        public EventType EventType;
        public GameObject ParticleSystemRoot;
        public void Setup() {
            // Passing true also collects systems on inactive children, which matters because the
            // root may stay inactive until the event activates it.
            ParticleSystem[] foundSts = ParticleSystemRoot.GetComponentsInChildren<ParticleSystem>(true);
            FoundSystems = new List<ParticleSystem>(foundSts);
        }
    }
}
