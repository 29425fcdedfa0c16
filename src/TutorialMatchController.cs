using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a scripted tutorial match: named NUF steps are queued by timeline time or by counted game
/// events, then their actions run one at a time, each starting only after the previous one reports
/// Finished.
/// </summary>
public class TutorialMatchController : MonoBehaviour
{
    [SerializeField]
    public float _guiTestVal;
    [SerializeField]
    public string _guiTestString;
    public TutorialUIHandler TutorialUIHandler { get { return TutorialUIHandler.Instance; } }
    #region OuterIntefaces

    public event Action<int, int, int> OnTutorialMatchProgress = delegate { };

    #endregion
    public List<TutorialTimeLineElement> TimeLine;
    public List<SerialzedNUFStepData> SerializedNUFSteps;
    public List<NUFStepData> NUFSteps;
    public List<TutorialNUFStepEventListener> EventListeners;
    public List<UISpot> UISpots;
    public List<AnimatorWithId> Animators;
    public List<GameObjectWithId> ReferencedGameObjects;
    private Dictionary<EventListenType, int> EventCallCounters;

    private NUFStepData CurrentlyHandledNUFStep;
    private int CurrentlyHandledNUFStepActionIndex;
    private List<string> QueuedNUFSteps;

    public Dictionary<string, IndicatorUIElement> CurrentlyActiveIndicators;
    public int MatchNumber;

    // Determines how many NUF steps of the total number of NUF steps is currently part of only optional ones
    public int OptionalNUFSteps;
    public int NecessaryNUFStepCount { get; private set; }

    public bool SentNUFStepInfo = true;

    public void Awake()
    {
        NUFSteps = new List<NUFStepData>();

        // Create working data from serialized data
        foreach(var serializedData in SerializedNUFSteps)
        {
            var nufStepData = DeserializeNUFStep(serializedData);
            nufStepData.Completed = false;
            NUFSteps.Add(nufStepData);
        }

        // Subtract one because the tutorial skipped NUFStep is not necessary, substract the count of optional NUF steps
        // we can have any number and position of optional steps, so we substract their total count
        NecessaryNUFStepCount = NUFSteps.Count - 1 - OptionalNUFSteps;

        // NOTE: Filling dictionary here so if we try to increase a count of a missing key we quickly figure out we solely lack a key inside our enum
        EventCallCounters = new Dictionary<EventListenType, int>();
        // Every enum value starts at zero, so incrementing a counter for any EventListenType never
        // hits a missing key.
        foreach (EventListenType eventListenTypeValue in Enum.GetValues(typeof(EventListenType)))
        {
            EventCallCounters.Add(eventListenTypeValue, 0);
        }

        CurrentlyActiveIndicators = new Dictionary<string, IndicatorUIElement>();

        // send tutorial match analytics only if we need to (not if this is the skipped tutorial)
        if (SentNUFStepInfo)
        {
            OnTutorialMatchProgress += GlobalAnalyticsManager.OnTutorialMatchProgress;
        }
    }

    void OnDestroy()
    {
        // Unsubscribing a handler that was never added is harmless, so this runs whether or not
        // Awake subscribed.
        OnTutorialMatchProgress -= GlobalAnalyticsManager.OnTutorialMatchProgress;
    }

    #region Deserialization of data
    /// <summary>
    /// Actions and SerializedFields are paired by index; a step with fewer field entries than
    /// actions throws here.
    /// </summary>
    private NUFStepData DeserializeNUFStep(SerialzedNUFStepData serializedNUFStep)
    {
        var nufStep = new NUFStepData();
        nufStep.Name = serializedNUFStep.Name;
        nufStep.Actions = new List<TutorialMatchActionBase>();

        // Deserialize actions with their values
        for (int i = 0; i < serializedNUFStep.Actions.Count; i++)
        {
            TutorialMatchActionBase tutorialMatchActionToAdd = DeserializeTutorialAction(serializedNUFStep.Actions[i], serializedNUFStep.SerializedFields[i]);

            nufStep.Actions.Add(tutorialMatchActionToAdd);
        }

        return nufStep;
    }

    /// <summary>
    /// Builds a fresh action from its type and fills it from the paired fields; a type that the
    /// factory does not handle returns null and fails on the next line.
    /// </summary>
    private TutorialMatchActionBase DeserializeTutorialAction(TutorialMatchActionBase tutorialMatchActionBase, NUFStepSerializedFields serializedFields)
    {
        var actionResult = GetTutorialMatchActionForType(tutorialMatchActionBase.Type);
        actionResult.Type = tutorialMatchActionBase.Type;
        actionResult.Initialize(this, serializedFields);
        return actionResult;
    }
    #endregion

    #region Tutorial Match Runtime behaviour

    /// <summary>
    /// Level.Instance must exist before this controller's Start; the queue is created here, so
    /// Update must not run before Start.
    /// </summary>
    public void Start()
    {
        Level.Instance.OnPlayTimeChanged += HandlePlayTimeChanged;
        Level.Instance.OnGameStateChanged += HandleTutorialMatchEnded;
        Level.Instance.IsTutorialMatch = true;
        this.QueuedNUFSteps = new List<string>();
        ConnectToEvents();
    }

    void HandleTutorialMatchEnded(MatchState state)
    {
        if (state == MatchState.Over)
        {
            // The timeline length is passed as both the reached and the total step count, so a
            // finished match always reports full progress.
            int stepCount = TimeLine.Count;
            GlobalAnalyticsManager.PostMatchNewUserFlow(MatchNumber, stepCount, stepCount);
        }
    }

    // We no longer wish to respond to time events, that is why we keep delaying Time events to the far future
    void HandlePlayTimeChanged(float passedTime)
    {
        // Runs on every play time change and keeps matching elements that have already fired, so
        // the checks below are what stop a step from running twice.
        var triggeredEvents = TimeLine.FindAll(x => x.TriggerTime <= passedTime);
        foreach (var triggeredEvent in triggeredEvents)
        {
            // A timeline entry that names no known step gives null and throws on the next line.
            NUFStepData triggeredNUFStep = NUFSteps.Find(x => x.Name == triggeredEvent.NUFStep);

            // Should we ever trigger the same NUF step by time and event we have to handle it accordingly
            // We need to handle the fact that it could still be handled even though it is not handled anymore or also being
            // handled later in the queue while being currently handled
            var isQueued = QueuedNUFSteps.Contains(triggeredNUFStep.Name);
            var isCurrentlyHandled = CurrentlyHandledNUFStep != null ? CurrentlyHandledNUFStep.Name == triggeredNUFStep.Name : false;
            // A step is skipped if it is finished, already waiting, or running now; a step queued
            // by an event and by time still runs only once at a time.
            if (triggeredNUFStep.Completed || isQueued || isCurrentlyHandled)
                continue;

            QueueNUFStep(triggeredNUFStep);
       }
    }

    // NOTE: This is called everytime a NUFStep is started not only the first time
    private void StartNUFStep(NUFStepData triggeredNUFStep)
    {

        // Only timeline entries with a trigger time of 0 or more count as time-triggered; entries
        // with negative times send no progress analytics.
        var triggeredEventsWithNUFStepByTime =  false;
        foreach (var element in this.TimeLine)
        {
            if (element.NUFStep == triggeredNUFStep.Name && element.TriggerTime >= 0)
                triggeredEventsWithNUFStepByTime = true;
        }

        // Send special analytics tutorial events when NUF step is triggered by time and is not our special event to skip
        // there is no reason in eventing our NUFStep3-0 which is the skipped NUF step
        if (triggeredEventsWithNUFStepByTime)
        {
            // The first timeline entry with this step name gives the progress index, which is the
            // position in the time-sorted timeline.
            var indexInTimeLine = TimeLine.FindIndex(x => x.NUFStep == triggeredNUFStep.Name);
            if (SentNUFStepInfo)
            {
                OnTutorialMatchProgress(MatchNumber, indexInTimeLine, NecessaryNUFStepCount);
            }
        }

        CurrentlyHandledNUFStep = triggeredNUFStep;
        CurrentlyHandledNUFStepActionIndex = 0;
        // A step with no actions throws here, so every step needs at least one action.
        CurrentlyHandledNUFStep.Actions[CurrentlyHandledNUFStepActionIndex].Activate();
    }

    public void AddIndicatorInfo(string indicatorId, IndicatorUIElement uiElement)
    {
        // Dictionary.Add throws if this id is already active, so an indicator id must be removed
        // before it is added again.
        this.CurrentlyActiveIndicators.Add(indicatorId, uiElement);
    }

    public void RemoveIndicatorInfo(string indicatorId)
    {
        this.CurrentlyActiveIndicators.Remove(indicatorId);
    }

    public IndicatorUIElement GetActiveIndicatorWithId(string id)
    {
        // Throws KeyNotFoundException if no indicator with this id is active.
        return this.CurrentlyActiveIndicators[id];
    }

    public void ConnectToEvents()
    {
        // Anonymous delegates cannot be unsubscribed later, so these handlers stay attached for as
        // long as the sources live.
        CardDragHandler.Instance.OnStartDraggingCard += delegate { HandleEventTypeTriggered(EventListenType.CardDrag); };
        CardDragHandler.Instance.OnStopDraggingCard += delegate { HandleEventTypeTriggered(EventListenType.StopCardDrag); };

        Level.Instance.OnCardsPlayedSuccessfull += delegate(List<string> cardId, int amount) { HandleEventTypeTriggered(EventListenType.CardPlayed); };
        Level.Instance.OnCardsPlayedUnsuccessfull += delegate (bool notEnoughEnergy) 
        {
            if(notEnoughEnergy)
                this.HandleEventTypeTriggered(EventListenType.UnableToPlayCard);
        };

        Level.Instance.OnPlayersCreated += delegate { HandleEventTypeTriggered(EventListenType.PlayersCreated); };

        Level.Instance.OnMatchEnded += delegate(int player1Points, int player2Points)
        {
            // A draw counts as a loss. MatchEnded always fires after the win or loss event.
            if (player1Points > player2Points)
            {
                this.HandleEventTypeTriggered(EventListenType.MatchWon);
            }
            else
            {
                this.HandleEventTypeTriggered(EventListenType.MatchLostOrDrawn);
            }
            this.HandleEventTypeTriggered(EventListenType.MatchEnded);
        };

        // This is added after the PlayersCreated counter handler, so the counter is raised first;
        // Player1 exists only from this point.
        Level.Instance.OnPlayersCreated += HandlePlayersCreated;
    }

    void HandlePlayersCreated()
    {
        // Removes itself so the Player1 handlers are attached only once, even if PlayersCreated
        // fires again.
        Level.Instance.OnPlayersCreated -= HandlePlayersCreated;

        Level.Instance.Player1.OnNeutralBuildingClaimed += delegate (PlayerSlot slot, Entity entity) { this.HandleEventTypeTriggered(EventListenType.PlatformConquered); };
        Level.Instance.Player1.OnHeroEnergyFilledUp += delegate { this.HandleEventTypeTriggered(EventListenType.HeroEnergyFull); };
        Level.Instance.Player1.OnPlayedHeroUnit += delegate { this.HandleEventTypeTriggered(EventListenType.HeroUnitPlayed); };
    }

    public void DisconnectFromEvents()
    {
    }

    public void HandleEventTypeTriggered(EventListenType type)
    {
        // Increase call count of specific event type
        EventCallCounters[type]++;

        // See if the call count specified in the event matches our increased call count
        var possibleEvents  = EventListeners.FindAll(x => x.EventType == type && x.EventCallCount == EventCallCounters[type]);

        if (possibleEvents.Count == 0)
            return;

        // We try to find the NUF step which fits to the event and that is not yet completed
        NUFStepData triggeredNUFStep = null;
        for (int i = 0; i < possibleEvents.Count; i++)
        {
            // The first listener whose step is not completed wins; a listener naming an unknown
            // step throws on the next line.
            var nufStepToTrigger = GetNUFStepWithId(possibleEvents[i].NUFStep);
            if (!nufStepToTrigger.Completed)
            {
                triggeredNUFStep = nufStepToTrigger;
                break;
            }
        }

        // Now since we found our event we can queue the NUF step
        if (triggeredNUFStep != null)
            QueueNUFStep(triggeredNUFStep);
    }
    #endregion

    #region INufStep handling

    /// <summary>
    /// Only one step runs at a time; queued steps start strictly in FIFO order, one per frame after
    /// the current step clears.
    /// </summary>
    public void Update()
    {
        if (CurrentlyHandledNUFStep != null)
        {
            // The Finished check happens once per frame, so each action takes at least one frame
            // and the next action starts in the frame it is found finished.
            if (CurrentlyHandledNUFStep.Actions[CurrentlyHandledNUFStepActionIndex].Finished)
            {
                ProgressNUFStep();
            }
        }
        else if (QueuedNUFSteps.Count > 0)
        {
            var nufStepId = QueuedNUFSteps[0];
            QueuedNUFSteps.RemoveAt(0);
            var nufStep = NUFSteps.Find(x => x.Name == nufStepId);
            StartNUFStep(nufStep);
        }
    }

    private void ProgressNUFStep()
    {
        CurrentlyHandledNUFStepActionIndex++;

        // After the last action the step is marked Completed, which stops further time or event
        // triggers from queueing it.
        if(CurrentlyHandledNUFStepActionIndex == CurrentlyHandledNUFStep.Actions.Count)
        {
            CurrentlyHandledNUFStep.Completed = true;
            CurrentlyHandledNUFStep = null;
            CurrentlyHandledNUFStepActionIndex = 0;
            return;
        }

        // Activate next action
        UnityEngine.Debug.Log("Activating action with type: " + this.CurrentlyHandledNUFStep.Actions[CurrentlyHandledNUFStepActionIndex].Type);
        this.CurrentlyHandledNUFStep.Actions[CurrentlyHandledNUFStepActionIndex].Activate();
    }

    private NUFStepData GetNUFStepWithId(string id)
    {
        return NUFSteps.Find(x => x.Name == id);
    }

    // Puts an element to the end of the queue
    public void QueueNUFStep(NUFStepData nufStep)
    {
        QueueNUFStep(nufStep.Name);
    }

    // Puts an element to the end of the queue
    public void QueueNUFStep(string nextNUFStep)
    {
        // Nothing here removes duplicates; callers check Completed and, for time triggers, the
        // queued and current state.
        QueuedNUFSteps.Add(nextNUFStep);
    }
    #endregion

    #region InspectorAddingAndRemoving

    // NOTE: Whenever you add an element you have to take into account there being default constructors
    // for classes that you might add as default ones, simply create them empty in here
    // We automatically fill some stuff but you should still check that things are correct
    public void AddTimeLineElement(int time, string nufStep)
    {
        TimeLine.Add(new TutorialTimeLineElement(time, nufStep));
        TimeLine.Sort(delegate(TutorialTimeLineElement x, TutorialTimeLineElement y)
        {
            // Subtraction compares the times as integers, which keeps the list in ascending time
            // order for progress indexes.
            return x.TriggerTime - y.TriggerTime;
        });
    }

    public void AddEmptyReferencedGameObject()
    {
        if (ReferencedGameObjects == null)
            ReferencedGameObjects = new List<GameObjectWithId>();
        GameObjectWithId gameObjectWithId = new GameObjectWithId{Id = "<set Id>", GameObject = null};
        ReferencedGameObjects.Add(gameObjectWithId);
    }

    public void AddEmptyAnimatorReference()
    {
        if (Animators == null)
            Animators = new List<AnimatorWithId>();

        AnimatorWithId animatorWithId = new AnimatorWithId(){Id = "<set Id>", Animator = null};
        Animators.Add(animatorWithId);
    }

    public void AddEmptyUISpotReference()
    {
        if (UISpots == null)
            UISpots = new List<UISpot>();
        UISpot uiSpot = new UISpot(){Id = "<set Id>", RectTransform = null};
        UISpots.Add(uiSpot);
    }

    public void AddEmptyEventListenerInfo()
    {
        if (EventListeners == null)
            EventListeners = new List<TutorialNUFStepEventListener>();
        TutorialNUFStepEventListener listenerInfo = new TutorialNUFStepEventListener()
        {
            EventType = EventListenType.None,
            NUFStep = ("<define NUFStep>"),
            EventCallCount = 0
        };
        EventListeners.Add(listenerInfo);
    }

    public void RemoveTimeLineElement(int elementIndex)
    {
        TimeLine.RemoveAt(elementIndex);
    }
    #endregion

    public void CreateNewNUFStep()
    {
        // If the generated name is taken, "_copy" is added until it is unique, for example
        // "NUFStep_3" becoming "NUFStep_3_copy".
        SerialzedNUFStepData newNUFStep = new SerialzedNUFStepData
        {
            Name = "NUFStep_" + this.SerializedNUFSteps.Count,
            Actions = new List<TutorialMatchActionBase>(),
            SerializedFields = new List<NUFStepSerializedFields>()
        };

        // Ensures that there are no two equally named NUF steps
        while (this.SerializedNUFSteps.Find(x => x.Name == newNUFStep.Name) != null)
        {
            newNUFStep.Name = newNUFStep.Name + "_copy";
        }

        this.SerializedNUFSteps.Add(newNUFStep);
    }

    public void RemoveNUFStep(int nufStepIndex)
    {
        this.SerializedNUFSteps.RemoveAt(nufStepIndex);
    }

    public void CreateNewActionForNUFStep(TutorialMatchActionType type, int nufStepIndex)
    {
        var newAction = GetTutorialMatchActionForType(type);
        newAction.Type = type;
        var newSerializedFields = new NUFStepSerializedFields();
        var fieldInfoArray = GetClassTypeForAction(newAction).GetProperties();

        // Adds one serialized field per public property, in GetProperties order; string properties
        // start empty and all others start at 0.
        foreach (var field in fieldInfoArray)
        {
            // Initalize our serialized fields, so that they match their property type, thus changing the dropdown entry matches the type
            // an change the editor window from a label to non label adequatly
            if (field.PropertyType == typeof(string))
            {
                newSerializedFields.Elements.Add(new SerializedField(string.Empty));
            }
            else
            {
                newSerializedFields.Elements.Add(new SerializedField(0.0f));
            }
        }

        this.SerializedNUFSteps[nufStepIndex].Actions.Add(newAction);
        this.SerializedNUFSteps[nufStepIndex].SerializedFields.Add(newSerializedFields);
    }

    public void RemoveActionOfNUFStep(int nufStepIndex, int actionIndex)
    {
        this.SerializedNUFSteps[nufStepIndex].Actions.RemoveAt(actionIndex);
        // The field list may be shorter than the action list, so removing a field is guarded to
        // keep the two lists index-aligned where they overlap.
        if (actionIndex < this.SerializedNUFSteps[nufStepIndex].SerializedFields.Count)
            this.SerializedNUFSteps[nufStepIndex].SerializedFields.RemoveAt(actionIndex);
    }

    // NOTE: All actions that are to be defined in the inspector need to have a SerialzedField constructor that can be initialized with no arguments
    public NUFStepSerializedFields GetSerializedValuesForAction(TutorialMatchActionBase action, int nufStepIndex)
    {
        // IndexOf matches by reference; an action that is not in this step gives -1, which throws
        // on the next line.
        var actionIndex = this.SerializedNUFSteps[nufStepIndex].Actions.IndexOf(action);
        return this.SerializedNUFSteps[nufStepIndex].SerializedFields[actionIndex];
    }

    public void UpdateSerializedValuesForAction(TutorialMatchActionBase action, NUFStepSerializedFields newSerializedFields, int nufStepIndex)
    {
        var actionIndex = this.SerializedNUFSteps[nufStepIndex].Actions.IndexOf(action);
        this.SerializedNUFSteps[nufStepIndex].SerializedFields[actionIndex] = newSerializedFields;
    }

    // To be executed after each compile
    // This method makes sure that we maintain the correctness of our properties after editing the interChangeFiles
    public void MaintainRefrenceIntegrity()
    {
        if (this.SerializedNUFSteps == null)
        {
            this.SerializedNUFSteps = new List<SerialzedNUFStepData>();
        }
        if (this.TimeLine == null)
        {
            this.TimeLine = new List<TutorialTimeLineElement>();
        }
        if (this.EventListeners == null)
        {
            this.EventListeners = new List<TutorialNUFStepEventListener>();
        }
    }

    // NOTE: All actions that are to be defined in the inspector need to have a SerialzedField constructor that can be initialized with no arguments
    public static Type GetClassTypeForAction(TutorialMatchActionBase action)
    {
        // Creates a throwaway instance only to read its runtime type; an unhandled type gives null
        // and throws here.
        return GetTutorialMatchActionForType(action.Type).GetType();
    }

    public static TutorialMatchActionBase GetTutorialMatchActionForType(TutorialMatchActionType type)
    {
        switch (type)
        {
            case TutorialMatchActionType.ShowDialogForNUFStep:
                return new TMA_ShowDialogBoxForNUFStep();

            case TutorialMatchActionType.PauseMatch:
                return new TMA_PauseMatch();

            case TutorialMatchActionType.ResumeMatch:
                return new TMA_ResumeMatch();

            case TutorialMatchActionType.SetPlayerUIVisibility:
                return new TMA_SetPlayerUIElementVisibility();

            case TutorialMatchActionType.ShowIndicator:
                return new TMA_ShowIndicatorAtPos();

            case TutorialMatchActionType.GoToNUFStep:
                return new TMA_GoToNUFStep();

            case TutorialMatchActionType.ShowOverlayMessage:
                return new TMA_ShowOverlayMessage();

            case TutorialMatchActionType.SetEnemyAIActivation:
                return new TMA_SetEnemyAIActivation();

            case TutorialMatchActionType.HideAllIndicators:
                return new TMA_HideAllIndicators();

            case TutorialMatchActionType.PlayAnimation:
                return new TMA_PlayAnimation();

            case TutorialMatchActionType.StopAllAnimations:
                return new TMA_StopAllAnimations();

            case TutorialMatchActionType.RemoveIndicatorWithId:
                return new TMA_RemoveIndicatorWithId();

            case TutorialMatchActionType.SetGameObjectState:
                return new TMA_SetGameObjectActiveState();

            case TutorialMatchActionType.TakeDropZonesFromPlayer:
                return new TMA_TakeAllDropZonesFromPlayer();
            
            case TutorialMatchActionType.GiveDropZoneToPlayer:
                return new TMA_GiveDropZoneToPlayer();
            
            case TutorialMatchActionType.SetTaggedObjectLayer:
                return new TMA_SetTaggedObjectLayer();

            case TutorialMatchActionType.Test:
                return new TMA_MultiplePropertiesTest();

            case TutorialMatchActionType.RestartMatch:
                return new TMA_RestartMatch();

            case TutorialMatchActionType.AddMsgToDialogBox:
                return new TMA_AddMsgToDialogBox();

            case TutorialMatchActionType.LimitPlayableCards:
                return new TMA_SetLimitUsableCards();

            case TutorialMatchActionType.SetPlayerDeckCycle:
                return new TMA_SetPlayerDeckCycle();

            case TutorialMatchActionType.WaitForSeconds:
                return new TMA_WaitForSeconds();

            case TutorialMatchActionType.GiveHeroEnergy:
                return new TMA_GiveHeroEnergy();

            case TutorialMatchActionType.CreateUnit:
                return new TMA_CreateUnitForPlayer();

            case TutorialMatchActionType.SetPlayerEnergy:
                return new TMA_SetEnergyForPlayer();

            case TutorialMatchActionType.SetEnemyAICardEnergyTarget:
                return new TMA_SetAICardEnergyTarget();

            case TutorialMatchActionType.SetConquerSpeed:
                return new TMA_SetConquerSpeed();

            default:
                // Unknown types log an error and return null, so each new TutorialMatchActionType
                // needs a case here.
                Debug.LogError("Unhandled TutorialActionType: " + type);
                return null;
        }
    }
}
