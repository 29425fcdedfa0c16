/*
 * A scene singleton that spawns and tracks per-entity overlay widgets and switches fixed HUD parts
 * on and off. Every dynamic widget comes from CreateUIElementAtRoot, which picks the prefab and
 * parent from UIElementConfigs by type. Health bars, deploy timers, conquer bars and indicators
 * are kept in lists so they can later be found by their observed entity and destroyed. The
 * instance is published in Awake but the lists are created in Start, so the Create and Remove
 * calls need Start to have run. Once the level reports its players, battle point changes of both
 * players are routed to the two counters.
 */
using System;
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 


/// <summary>
/// Inspector entry mapping a dynamic element type to its prefab and to the RectTransform it is
/// parented under.
/// </summary>
[Serializable]
public class UIElementConfig {
    public DynamicUIElementType Type;
    public GameObject Prefab;
    public RectTransform RootPos;
}

public class IngameUI : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake and not cleared in this class, so it holds the last IngameUI that woke.
	/// </summary>
	private static IngameUI _instance = null;
	
	public static IngameUI Instance
	{
		get { return _instance; }
	}

    public Canvas Canvas;

    private List<HealthBar> HealthBars;
    private List<DeployTimer> DeployTimers;
    private List<ConquerBarElement> ConquerBars;
	
	void Awake()
	{
		_instance = this;
	}

	void Start() {
		HealthBars = new List<HealthBar>();
		Indicators = new List<IndicatorUIElement>();
		DeployTimers = new List<DeployTimer>();
		ConquerBars = new List<ConquerBarElement>();

        // Without a Level, the battle point counters are never wired.
        if (Level.Instance != null) {
            Level.Instance.OnPlayersCreated += OnPlayerLoaded;
        }

        // lets let the dialog handler do the init itself
        DialogUIHandler.Instance.Setup();
	}

    void OnPlayerLoaded() {
        // Hooked up once both players exist; each handler decides which counter to write.
        Level.Instance.Player1.OnBattlePointsAmountChanged += OnRefreshBattlePointsForP1;
        Level.Instance.Player2.OnBattlePointsAmountChanged += OnRefreshBattlePointsForP2;
    }

    void OnRefreshBattlePointsForP1(int newValue) {
        // Counter P1 always shows the local player's points and counter P2 the opponent's, so when
        // the local faction is Player2, Player1's points go to counter P2.
        if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player1) {
            BattlePointCounterP1.text = newValue.ToString();
        } else {
            BattlePointCounterP2.text = newValue.ToString();
        }
    }

    /// <summary>
    /// Mirror of the P1 handler with the two counters swapped.
    /// </summary>
    void OnRefreshBattlePointsForP2(int newValue) {
        if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player1) {
            BattlePointCounterP2.text = newValue.ToString();
        } else {
            BattlePointCounterP1.text = newValue.ToString();
        }
    }

    [SerializeField]
    private Text BattlePointCounterP1 = null;

    [SerializeField]
    private Text BattlePointCounterP2 = null;

    void Update() {
	}

    /// <summary>
    /// Looks up the bar by its observed entity and recolors it for the slot that owns the entity.
    /// </summary>
    public void UpdateHPBarColorForEntity(Entity entity){
        HealthBar bar = HealthBars.Find((x) => x.ObservedEntity == entity);
        bar.UpdateColor(entity.Model.PlayerSlotBelongingTo);
    }

    #region Health Bars
    [SerializeField]
    private GameObject SpawnAreaIndicator;
    
	public List<UIElementConfig> UIElementConfigs;

    public PlayerCardsHandler PlayerCardsHandler;
    public GameObject PlayerCardsBackDrop;

    public HeroDisplayHandler PlayerCommanderDisplayHandler;
    public HeroDisplayHandler EnemyCommanderDisplayHandler;

    public GameTimer Timer;

    public CommandoPointsBar CommandPointsBar;

    public List<GameObject> GameIntroElementGOs;

    public GameObject BattlePointersGO;

    public GameObject GameOverScreen;

    public MatchChatHandler ChatHandler;

    public ReplayControlUIHanlder ReplayController;

    public PopupMessageHandler MsgPopupHandler;

    public void CreateHealthBarForEntity(Entity entity,HPBarDestroyType destroyType, bool useOffset = true, bool showHPText = false){
    	// Health bars pass resetScale false, so they keep whatever scale they get when parented
    	// instead of being forced to 1.
    	var HealthBarGo = CreateUIElementAtRoot(DynamicUIElementType.HealthBar,false);
    	var HealthBarHandler = HealthBarGo.GetComponent<HealthBar>();

		// Sets a vertical offset of -30 on the bar; with useOffset false, the bar's Offset is left
		// as the prefab has it.
		if(useOffset) {
			var offsetValue = -30;
			HealthBarHandler.Offset = new Vector2(0,offsetValue);
		}

		HealthBarHandler.SetupForEntity(entity, destroyType, showHPText, null);
    	
    	// Tracked so that RemoveHealthBarForEntity and UpdateHPBarColorForEntity can find the bar
    	// by its entity.
    	HealthBars.Add(HealthBarHandler);
    }

    public void RemoveHealthBarForEntity(Entity entity){
        var healthBar = HealthBars.Find((x) => x.ObservedEntity == entity);
        // Unity's bool conversion is false for a null result or an already destroyed bar, so
        // nothing happens when the entity has no live bar.
        if (healthBar){
            RemoveHealthBar(healthBar);        
        }
    }

	public void RemoveHealthBar(HealthBar healthBar){
		// Drops the list entry before destroying the object, so the list never holds the destroyed
		// bar.
		HealthBars.Remove(healthBar);
    	GameObject.Destroy(healthBar.gameObject);
	}

    #endregion

    #region DeployTimer

    public void CreateDeployTimerForEntity(Entity entity, bool useOffset = true){
        var deployTimerObj = CreateUIElementAtRoot(DynamicUIElementType.DeployTimer);
        var deployTimer = deployTimerObj.GetComponent<DeployTimer>();
        deployTimer.SetupForEntity(entity);

        DeployTimers.Add(deployTimer);
    }

    public void RemoveDeployTimer(DeployTimer deployTimer){
        DeployTimers.Remove(deployTimer);
        GameObject.Destroy(deployTimer.gameObject);
    }

    public void RemoveDeployTimerForEntity(Entity entity){
        // Matches a timer by its observed entity; when none matches, nothing is removed.
        var healthBar = DeployTimers.Find((x) => x.ObservedEntity == entity);
        if (healthBar){
            RemoveDeployTimer(healthBar);        
        }
    }

    #endregion

    /// <summary>
    /// Spawned and played without being tracked, so IngameUI never removes it afterwards.
    /// </summary>
    public void CreateEnergyElement(Vector2 pos,PlayerSlot slot,int value){
        var energyElement = CreateUIElementAtRoot(DynamicUIElementType.EnergyPoints);
        var elementHandler = energyElement.GetComponent<EnergyCostsElement>();
        elementHandler.Setup(pos,value);
        elementHandler.Play(slot);
    }

#region Conquer-Bar

    public void CreateConquerBarForEntity(Entity ownEntity){
        var conquerBarGO = CreateUIElementAtRoot(DynamicUIElementType.ConquerBar);
        var element = conquerBarGO.GetComponent<ConquerBarElement>();
        element.Setup(ownEntity);

        ConquerBars.Add(element);
    }

    public void DestroyConquerBarForEntity(Entity entity){
        // Removing a null result leaves the list unchanged; only a found bar is destroyed, through
        // its own Destroy method.
        var bar = ConquerBars.Find(x => x.ObservedEntity == entity);
        ConquerBars.Remove(bar);
        if (bar != null){
            bar.Destroy();
        }
    }

#endregion

#region Indicators
    List<IndicatorUIElement> Indicators;

    /// <summary>
    /// Both indicator overloads register the indicator for RemoveAllIndicators and return it, so
    /// the caller can also remove a single one.
    /// </summary>
    public IndicatorUIElement CreateIndicatorAtPos(RectTransform pos){
        var indicatorObj = CreateUIElementAtRoot(DynamicUIElementType.Indicator);
        var indicator = indicatorObj.GetComponent<IndicatorUIElement>();
        indicator.Setup(pos);

        Indicators.Add(indicator);
        return indicator;
    }
    public IndicatorUIElement CreateIndicatorForEntity(Entity targetEntity){
        var indicatorObj = CreateUIElementAtRoot(DynamicUIElementType.Indicator);
        var indicator = indicatorObj.GetComponent<IndicatorUIElement>();
        indicator.Setup(targetEntity);

        Indicators.Add(indicator);
        return indicator;
    }
    public void RemoveAllIndicators(){
        // Entries already destroyed elsewhere test false and are skipped; the list is emptied
        // either way.
        foreach (var item in Indicators) {
            if (item) {
                item.Remove();
            }
        }
        Indicators.Clear();
    }
#endregion

#region Hangar

    /// <summary>
    /// Hangar elements are not kept in any list.
    /// </summary>
    public void CreateHangarUIElement(Entity targetEntity){
        var hangarObj = CreateUIElementAtRoot(DynamicUIElementType.Hangar);
        var hangarElement = hangarObj.GetComponent<HangarUIElement>();
        hangarElement.Setup(targetEntity);
    }

#endregion

#region UnitInfo

    public void CreateUnitInfoUIElement(Entity targetEntity, int extraCosts, Vector2 horizontalOffset){
        var unitInfoObj = CreateUIElementAtRoot(DynamicUIElementType.UnitInfo);
        var unitInfoElement = unitInfoObj.GetComponent<UnitInfoElementHandler>();
        // The offset is assigned before Setup, so the value is already in place when Setup runs.
        unitInfoElement.UnitOffset = horizontalOffset;
        unitInfoElement.Setup(targetEntity, extraCosts);
    }

#endregion


#region Simple UI (on off)


    public void SetPlayerUIVisibility(bool newPlayerHandVisState, bool newPlayerCommanderVisState) {
        // Hand visibility drives both the cards handler and the backdrop animator's "on" bool;
        // commander visibility is set independently.
        PlayerCardsHandler.SetVisState(newPlayerHandVisState);
        PlayerCardsBackDrop.GetComponent<Animator>().SetBool("on",newPlayerHandVisState);
        PlayerCommanderDisplayHandler.SetActivation(newPlayerCommanderVisState);
    }

    public void SetTimerVisibility(bool newTimerVisState) {
        Timer.SetVizActivation(newTimerVisState);
    }

    public void SetEnemyCommanderVisState(bool newVisState) {
        EnemyCommanderDisplayHandler.SetActivation(newVisState);
    }

    public void SetChatVisState(MatchChatHandler.ShowState newStatae) {
        ChatHandler.SetShowState(newStatae);
    }

    public void SetPlaybackControllerVisState(bool newState) {
        ReplayController.SetVisState(newState);
    }

    public void SetEnergyBarVisibility(bool newVisState) {
        CommandPointsBar.SetVisibility(newVisState);
    }

    public void SetIntroVisibility(bool newVisState) {
        // Applies the same state to every intro object in the list.
        foreach( GameObject go in GameIntroElementGOs) { 
            go.SetActive(newVisState);
        }
    }

    public void SetBattlePointerVisibility(bool newVisState) {
        BattlePointersGO.GetComponent<Animator>().SetBool("on",newVisState);
    }

    public void SetGameOverScreenVisibility(bool newVisState) {
        GameOverScreen.SetActive(newVisState);
    }

    public void ShowMessage(string header, string body, Action btnClickAction) {
        PopupData popupData = new PopupData() {
            headerText      = header,
            bodyText        = body,
            bCancel         = false
        };

        // The popup gets the header, the body and one action bound to its button; bCancel is set
        // to false in the data.
        MsgPopupHandler.Initialise(popupData, btnClickAction);
        MsgPopupHandler.gameObject.SetActive(true);
    }

    private const string LOCA_TAG_FATAL_ERROR_HEADER    = "match_fatal_error_header";
    private const string LOCA_TAG_FATAL_ERROR_BODY      = "match_fatal_error_body";

    public void ShowFatalErrorPopup(int errorNumber) {
        string hdr = StringUtility.GetLocalizedString(LOCA_TAG_FATAL_ERROR_HEADER);
        // The localized body serves as a format string, with the error number as its first
        // argument; the popup's button quits the application.
        string msg = string.Format(StringUtility.GetLocalizedString(LOCA_TAG_FATAL_ERROR_BODY), errorNumber);

        ShowMessage(hdr, msg, 
            () => {
                Application.Quit();
            }
        );
    }

#endregion

    GameObject CreateUIElementAtRoot(DynamicUIElementType type, bool resetScale = true) {
    	// An unknown type logs an error and returns null.
    	var config = UIElementConfigs.Find(x => x.Type == type);
    	if (config == null){
    		Debug.LogError("IngameUI: Missing dnymaic ui element config for type: "+type);
    		return null;
    	}

    	var UiObject = GameObject.Instantiate(config.Prefab) as GameObject;
    	//parent it to the configured root
        UiObject.transform.SetParent(config.RootPos.transform);
        if (resetScale) {
            (UiObject.transform as RectTransform).localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        return UiObject;
    }
}
