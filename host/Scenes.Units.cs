// The host's unit prefabs: one for each prefab id the unit table names, registered at "Units/<prefab id>" where
// Level.GetEntityPrefab loads it. Each is built as the editor's prefab would be, from the game's own components
// with blank art: the entity, its model, controller and view on the root with its body (a Rigidbody2D and a
// CircleCollider2D) and its range (a trigger circle on a child), and a weapon child per attack of its unit-table
// row. A base building stands, deploys, attacks what comes in range and dies; a troop also walks its lane from
// waypoint to waypoint (an air unit flies to the nearest enemy base building) and chases what it aggroes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using static SceneLinker;

public static partial class HostScenes
{
    /// <summary>Builds and registers a prefab for each prefab id of the unit table, from the first row that names it.</summary>
    static void RegisterUnitPrefabs()
    {
        string tables = Path.Combine(Application.dataPath, "DataTable");
        Dictionary<string, JsonElement> attacks = TableRows(Path.Combine(tables, "attackData.json")).ToDictionary(r => r.GetProperty("uniqueID").GetString());
        GameObject bullet = Prefab("Bullet", typeof(Bullet));
        // A bullet flies fast enough to reach any target in range before its lifetime is up.
        Field(bullet.GetComponent<Bullet>(), "Speed", 20f);
        Field(bullet.GetComponent<Bullet>(), "Lifetime", 2f);
        UnsetFields(bullet.GetComponent<Bullet>(), "HitEffect", "AttackHandlerOrigin");
        // The indicator a splash shows where it hits, for a second.
        GameObject indicator = Prefab("AreaDamageIndicator", typeof(TimedPoolableObject));
        Field(indicator.GetComponent<TimedPoolableObject>(), "LifeTime", 1f);
        Resources.Register("Effects/AreaDamageIndicator", indicator);
        HashSet<string> built = new HashSet<string>();
        foreach (JsonElement row in TableRows(Path.Combine(tables, "unitData.json")))
        {
            foreach (string prefabId in row.GetProperty("prefabIDs").GetString().Split(':'))
            {
                if (prefabId.Length > 0 && built.Add(prefabId))
                {
                    Resources.Register("Units/" + prefabId, UnitPrefab(prefabId, row, attacks, bullet));
                }
            }
        }
    }

    static IEnumerable<JsonElement> TableRows(string path)
    {
        return JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateArray().ToList();
    }

    static GameObject UnitPrefab(string prefabId, JsonElement row, Dictionary<string, JsonElement> attacks, GameObject bullet)
    {
        bool building = row.GetProperty("entityType").GetString() == "Base";
        List<Type> types = new List<Type>
        {
            typeof(Entity), typeof(PhotonView), typeof(EntityModel), typeof(EntityController), typeof(EntityView),
            typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(RangeHandler),
            typeof(EntityControlBehaviour_DeployTime), typeof(EntityControlBehaviour_BehaviourTree),
            typeof(EntityControlBehaviour_Attacking), typeof(EntityControlBehaviour_KillEffectHandler)
        };
        if (!building)
        {
            types.AddRange(new[] { typeof(Triggerable2DColliderRelay), typeof(EntityControlBehaviour_GoToWaypoint),
                typeof(EntityControlBehaviour_Aggroable), typeof(EntityViewBehaviour_Moving) });
        }
        GameObject unit = Root(types.ToArray());
        unit.name = prefabId;
        unit.transform.SetParent(PrefabHolder(), false);

        Entity entity = unit.GetComponent<Entity>();
        EntityModel model = unit.GetComponent<EntityModel>();
        entity.Model = model;
        entity.Controller = unit.GetComponent<EntityController>();
        entity.View = unit.GetComponent<EntityView>();
        entity.BodyCollider = unit.GetComponent<CircleCollider2D>();
        model.RootObject = unit;
        model.Body = unit;
        model.Rigidbody2D = unit.GetComponent<Rigidbody2D>();
        model.RangeHandler = unit.GetComponent<RangeHandler>();
        model.GenericData = new Utils.SerializableDataCollection();

        // The range: a trigger circle that the range handler sizes to its largest range.
        GameObject range = Child("Range", unit.transform);
        CircleCollider2D rangeCircle = range.AddComponent<CircleCollider2D>();
        rangeCircle.isTrigger = true;
        rangeCircle.radius = 0f;
        Field(model.RangeHandler, "ColliderRelay", range.AddComponent<Triggerable2DColliderRelay>());

        // A weapon per attack of the row, the first the primary one: it fires as soon as it is ready (no turret
        // to turn, no animation to wait for), a ranged one with the bullet from where it stands.
        model.AttackHandlers = new List<AttackHandler>();
        string[] attackIds = row.GetProperty("attacks").GetString().Split(':').Where(attacks.ContainsKey).ToArray();
        for (int i = 0; i < attackIds.Length; i++)
        {
            GameObject weapon = Child("Weapon" + i, unit.transform);
            AttackHandler handler = weapon.AddComponent<AttackHandler>();
            handler.AttackId = attackIds[i];
            handler.WeaponType = i == 0 ? WeaponType.Primary : WeaponType.Secondary;
            handler.WeaponIndex = i;
            handler.IgnoreTurretRotation = true;
            handler.WaitWithAttackForAnimationEvent = false;
            bool ranged = attacks[attackIds[i]].GetProperty("attackTypes").GetString().Split(':').Contains("Ranged");
            handler.AttackPrefabs = ranged ? new[] { bullet } : new GameObject[0];
            handler.AttackSpawnPositions = new[] { weapon.transform };
            model.AttackHandlers.Add(handler);
        }

        unit.GetComponent<EntityControlBehaviour_BehaviourTree>().BehaviourTreeId = building ? BehaviourTreeIDs.DUMMY_BUILDING : BehaviourTreeIDs.DUMMY_UNIT;
        // Its weapons are on in every game mode from the start.
        unit.GetComponent<EntityControlBehaviour_Attacking>().ActivationTypePerGameMode = Enum.GetValues(typeof(GameMode)).Cast<GameMode>()
            .Select(mode => new GameModeToActivationTypeMapping { GameMode = mode, ActivationType = AttackActivationType.Always }).ToList();
        EntityControlBehaviour_KillEffectHandler kill = unit.GetComponent<EntityControlBehaviour_KillEffectHandler>();
        kill.Type = EntityControlBehaviour_KillEffectHandler.DestroyBehaviourType.DestroyUnit;
        kill.Conditions = new List<EntityControlBehaviour_KillEffectHandler.ConditionType>();
        if (!building)
        {
            unit.GetComponent<EntityControlBehaviour_GoToWaypoint>().MoveType = row.GetProperty("unitType").GetString() == "Air"
                ? EntityControlBehaviour_GoToWaypoint.GoToWaypointType.Flying : EntityControlBehaviour_GoToWaypoint.GoToWaypointType.Ground;
        }

        Build();
        // What the editor leaves empty: a new unit has no master, aggro target, move target or entity to conquer,
        // leaves no ruin, and its blank art has no shader setters; every list it holds is there, if empty.
        UnsetFields(model, "_masterEntity", "_currentAggroTarget", "_currentMoveTarget", "EntityToConquer", "RuinGO");
        model.ShaderInfoSetters.ForEach(setter => UnityEngine.Object.DestroyImmediate(setter.gameObject));
        model.ShaderInfoSetters = new List<UnitShaderInfoSetter>();
        model.PlayerSideDependentEntities = new List<Entity>();
        // A melee weapon strikes with no projectile.
        foreach (AttackHandler handler in model.AttackHandlers.Where(h => h.AttackPrefabs.Length > 0 && h.AttackPrefabs[0] != bullet))
        {
            Array.ForEach(handler.AttackPrefabs, UnityEngine.Object.DestroyImmediate);
            handler.AttackPrefabs = new GameObject[0];
        }
        foreach (Component component in unit.GetComponentsInChildren<Component>(true))
        {
            EmptySerializedLists(component);
        }
        return unit;
    }

    /// <summary>
    /// The "field" line: what the player sees of the units on the field, as art would show them: each one's card,
    /// side, position, health and what it does, in the order they came.
    /// </summary>
    public static void ShowField()
    {
        Console.WriteLine("field");
        foreach (Entity unit in UnityEngine.Object.FindObjectsOfType<Entity>())
        {
            Vector3 at = unit.transform.position;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} {1} ({2:0.0}, {3:0.0}) {4:0} {5}", unit.EntityId,
                unit.Model.PlayerSlotBelongingTo, at.x, at.y, unit.Model.CurrentHealth.AsFloat(), unit.Model.CurrentActionState));
        }
    }

    /// <summary>Sets the fields to null, and drops the blank placeholder an object field got.</summary>
    static void UnsetFields(Component component, params string[] fields)
    {
        foreach (string name in fields)
        {
            FieldInfo field = component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object value = field.GetValue(component);
            GameObject placeholder = value is Component c ? c.gameObject : value as GameObject;
            if (placeholder != null && placeholder.transform.parent == component.transform)
            {
                UnityEngine.Object.DestroyImmediate(placeholder);
            }
            field.SetValue(component, null);
        }
    }

    /// <summary>A serialized list that nothing filled is an empty one, as the editor stores it.</summary>
    static void EmptySerializedLists(Component component)
    {
        for (Type t = component.GetType(); t != null && t.Namespace == null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && f.FieldType.IsGenericType
                    && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(component) == null)
                {
                    f.SetValue(component, Activator.CreateInstance(f.FieldType));
                }
            }
        }
    }
}
