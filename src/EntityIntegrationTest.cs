/*
 * Test harness for spawning and driving a single entity outside a full level. SpawnUnit
 * instantiates a prefab and builds a config from the global unit table or a hard-coded dummy. It
 * then configures the model, controller and view in that order before dropping the entity.
 * TestedEntity keeps the reference that SetBehaviourActivation and DestroyLoadedUnit act on. The
 * static Instance lets other code reach the harness, and UnitSpawner falls back to it when no
 * Level instance exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EntityIntegrationTest : MonoBehaviour {

#region instance

    /// <summary>
    /// Set in Awake and never cleared; with several harness objects the last one to awake wins, and
    /// it stays null until one has awoken.
    /// </summary>
    static EntityIntegrationTest _instance;
    public static EntityIntegrationTest Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    #endregion

    #region mono behaviour methods

    void Start () 
    {
        PhotonViewIdGenerator.Setup(2, 1000);
        // Restarts the seeded sequence from the seed the randomizer itself reports, before any
        // unit is spawned.
        SeededRandomizer.Instance.SetSeed(SeededRandomizer.Instance.GetRandomizerSeed());
    }

    #endregion

    #region unit spawning

    public void SpawnUnit(string id, PlayerSlot playerToSpawnFor, Vector3 spawnPos)
    {
        // Only warns: the new spawn replaces TestedEntity, and the earlier entity stays in the
        // scene with nothing here referring to it.
        if (TestedEntity != null)
        {
            Debug.LogWarning("Theres already an instantiated entity! You will lose connection to it.");
        }

        // Looks in Resources/Units first and only then in Resources/Tests, so a real unit prefab
        // wins over a test prefab with the same id.
        GameObject loadedObj = Resources.Load("Units/" + id) as GameObject;
        if (loadedObj == null)
        {
            loadedObj = Resources.Load("Tests/" + id) as GameObject;
        }
        GameObject createdObj = Instantiate(loadedObj, spawnPos, Quaternion.identity);
        TestedEntity = createdObj.GetComponent<Entity>();

        EntityConfig config = null;
        // Ids in the global unit table use the real config; any other id must be one of the dummy
        // ids, or GetDummyConfigForUnit throws after the object has already been instantiated and
        // assigned to TestedEntity.
        if (GlobalAppData.instance.unitsDictionary.ContainsKey(id))
        {
            config = EntityConfig.GetConfigForUnitId(id, 1, 0);
        }
        else
        {
            config = GetDummyConfigForUnit(id);
        }

        TestedEntity.Model.IsGhost = false;

        // The model is configured before the controller and view are initialised, and DropEntity
        // runs only after all three are set up.
        SetupModel(TestedEntity.Model, config, playerToSpawnFor);
        SetupController(TestedEntity.Controller);
        SetupView(TestedEntity.Model, TestedEntity.View);

        TestedEntity.Model.DropEntity();
    }

    /// <summary>
    /// The idle state is set before Setup and the owning slot after it; MoveTarget is the scene
    /// object held in the public field below.
    /// </summary>
    void SetupModel(EntityModel model, EntityConfig config, PlayerSlot playerSlot)
    {
        model.CurrentActionState = EntityActionState.Idle;
        model.Setup(config, MoveTarget);
        model.PlayerSlotBelongingTo = playerSlot;
    }

    void SetupController(EntityController controller)
    {
        controller.Initialize();
    }

    void SetupView(EntityModel model, EntityView view)
    {
        view.Initialize();
    }

    /// <summary>
    /// Translates a test behaviour name into the controller part and the view part it toggles, and
    /// unknown names return without any change. For example, "MoveDirect" with false deactivates
    /// "GoToWaypoint" on the controller and "Moving" on the view.
    /// </summary>
    public void SetBehaviourActivation(string behaviour, bool newActivationState)
    {
        string behaviourPartForController = string.Empty;
        string behaviourPartForView = string.Empty;

        switch (behaviour)
        {
            case "MoveAlongPath":
                behaviourPartForController = "FollowPath";
                behaviourPartForView = "Moving";
                break;
            case "MoveDirect":
                behaviourPartForController = "GoToWaypoint";
                behaviourPartForView = "Moving";
                break;
            // No view part is set here, so only the controller is toggled.
            case "BehaviourTree":
                behaviourPartForController = "BehaviourTree";
                break;
            case "Attacking":
                behaviourPartForController = "Attacking";
                behaviourPartForView = "WeaponView";
                break;
            // "MoveAlongPath", "MoveDirect" and "Aggroable" all toggle the same "Moving" view
            // part, so switching off any one of them switches that view part off for all three.
            case "Aggroable":
                behaviourPartForController = "Aggroable";
                behaviourPartForView = "Moving";
                break;
            default:
                return;
        }

        // An empty part means that side has nothing to toggle for this behaviour.
        if (behaviourPartForController != string.Empty)
        {
            TestedEntity.Controller.SetBehaviourActivation(behaviourPartForController, newActivationState);
        }

        if (behaviourPartForView != string.Empty)
        {
            TestedEntity.View.SetBehaviourActivation(behaviourPartForView, newActivationState);
        }
    }

    /// <summary>
    /// TestedEntity is not cleared here, but Unity's null check on a destroyed component reports
    /// null once destruction completes, so a later SpawnUnit no longer warns.
    /// </summary>
    public void DestroyLoadedUnit()
    {
        if (TestedEntity == null)
        {
            Debug.Log("Cannot destroy entity. Entity has not been created and is null!");
            return;
        }

        Destroy(TestedEntity.gameObject);
    }

    /// <summary>
    /// Builds hard-coded configs for the four ids "TestTank", "TestBase", "TestFlying" and
    /// "TestConquerPlatform", and any other id throws. The two configs with weapons each get a
    /// single Primary weapon, while the flying and conquer-platform configs have no weapon
    /// dictionary at all.
    /// </summary>
    EntityConfig GetDummyConfigForUnit(string id)
    {
        EntityConfig config = null;
        // Replaced in both cases that have weapons; the other cases never read it.
        WeaponConfig weaponConfig = new WeaponConfig();
        switch (id)
        {
            case "TestTank":
                {
                weaponConfig = new WeaponConfig
                {
                    WeaponType = WeaponType.Primary,
                    AttackRange = 20,
                    AttackSpeed = 3,
                    TurretRotationSpeed = 50,
                    WeaponEffectDefinition = new WeaponEffectDefinition
                    {
                        EffectValue = 100,
                        AreaEffectRadius = 0
                    },
                    AttackTargetTypes = UnitType.Ground | UnitType.Building
                };
                    config = new EntityConfig
                    {
                        CPCost = 2,
                        Level = 1,
                        Count = 1,
                        AggroRange = 9,
                        MaxHealth = 2000,
                        DeployTime = 2,
                        UnitType = UnitType.Ground,
                        CardType = CardType.Normal,
                        AggroTypes = UnitType.Building,
                        MoveSpeed = 2,
                        WeaponConfigs = new Dictionary<WeaponType, WeaponConfig>() {{WeaponType.Primary, weaponConfig}},
                        LifeTime = 0,
                        StatModEffects = null,
                        SpellConfig = null
                    };
                }
                break;
            case "TestBase":
                {
                // Unlike the tank's weapon, this one sets no TurretRotationSpeed, so that field
                // keeps its default.
                weaponConfig = new WeaponConfig
                {
                    WeaponType = WeaponType.Primary,
                    AttackRange = 20,
                    AttackSpeed = 1,
                    WeaponEffectDefinition = new WeaponEffectDefinition
                    {
                        EffectValue = 5,
                        AreaEffectRadius = 0
                    },
                    AttackTargetTypes = UnitType.Ground
                };
                    // Fields not listed here, such as AggroTypes and DeployTime, keep their
                    // defaults.
                    config = new EntityConfig
                    {
                        CPCost = 2,
                        Level = 1,
                        Count = 1,
                        AggroRange = 0,
                        MaxHealth = 200,
                        UnitType = UnitType.Building,
                        CardType = CardType.None,
                        MoveSpeed = 0,
                        WeaponConfigs = new Dictionary<WeaponType, WeaponConfig>() {{WeaponType.Primary, weaponConfig}},
                        LifeTime = 0,
                        StatModEffects = null,
                        SpellConfig = null
                    };
                }
                break;
            case "TestFlying":
                {
                    config = new EntityConfig
                    {
                        CPCost = 2,
                        Level = 1,
                        Count = 1,
                        AggroRange = 8,
                        AggroTypes = UnitType.Building,
                        MaxHealth = 200,
                        UnitType = UnitType.Air,
                        CardType = CardType.Normal,
                        MoveSpeed = 2,
                        WeaponConfigs = null,
                        LifeTime = 0,
                        StatModEffects = null,
                        SpellConfig = null
                    };
                }
                break;
            case "TestConquerPlatform":
                {
                    config = new EntityConfig
                    {
                        CPCost = 0,
                        Level = 1,
                        Count = 1,
                        AggroRange = 8,
                        AggroTypes = UnitType.Building,
                        MaxHealth = 1,
                        UnitType = UnitType.Building,
                        CardType = CardType.None,
                        MoveSpeed = 0,
                        WeaponConfigs = null,
                        LifeTime = 0,
                        StatModEffects = null,
                        SpellConfig = null
                    };
                }
                break;
            default:
                // Also reached for a real unit id that is missing from the global unit table.
                throw new Exception("Couldn't find ID: " + id);
        }

        return config;
    }

    #endregion

	#region fields

    /// <summary>
    /// Passed to every spawned model's Setup; being public, it can be set in the inspector.
    /// </summary>
    public GameObject MoveTarget; 

    /// <summary>
    /// Set by SpawnUnit and read by SetBehaviourActivation without a null check, so changing a
    /// behaviour needs a spawned entity first.
    /// </summary>
    public Entity TestedEntity;

#endregion
}
