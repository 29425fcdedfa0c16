/*
 * Counts one match's achievement events in a fresh DataCollection and folds them into the
 * persistent AchievementDataCollectorHandler.Instance when the match ends. It adds up hero units
 * spawned by the local player and one played match for the mode named in the scene. The per-match
 * collection starts empty, and each counter is created by its first increment.
 */
using SmartLocalization;

public class AchievementDataMatchCollector : DataCollectorHandlerBase
{
    // Use this for initialization
    void Start()
    {
        Initialise();
    }

    public override void Initialise()
    {
        base.Initialise();
        Collection = new DataCollection();
        Collection.Setup();
        // Both handlers hook Level.Instance, so Level must already exist when Initialise runs.
        Level.Instance.OnEntityCreated += HandleEntityCreated;
        Level.Instance.OnMatchEnded += HandleMatchEnded;
    }

    void HandleMatchEnded(int ignoredPoints, int otherIgnoredPoints)
    {
        UnityEngine.Debug.LogWarning("Achievement Data Collecot instance is null? " + (AchievementDataCollectorHandler.Instance == null));
        IncreasePlayedMatches();
        // The merge uses the handler's shared instance, so that handler must have been created
        // before the match ends.
        AchievementDataCollectorHandler.Instance.MergeDataIntoCollection(Collection);
    }

    void IncreasePlayedMatches()
    {
        // Siege is checked first, then Domination, then Conquest; a scene name containing none of
        // them adds no count.
        if (GameManager.Instance.CurrentMatchConfig.MatchScene.Contains("Siege"))
        {
            // GetInt returns 0 for a key not yet present, so the first increment creates the entry
            // with 1.
            Collection.IncreaseInt("SiegeMatchesPlayed", 1);
        }
        else if (GameManager.Instance.CurrentMatchConfig.MatchScene.Contains("Domination"))
        {
            Collection.IncreaseInt("DominationMatchesPlayed", 1);
        }
        else if (GameManager.Instance.CurrentMatchConfig.MatchScene.Contains("Conquest"))
        {
            Collection.IncreaseInt("ConquestMatchesPlayed", 1);
        }
    }

    void HandleEntityCreated(Entity createdEntity, Entity ignoredMaster)
    {
        // Only units of the local player's faction whose id matches one of the local hero's unit
        // ids are counted.
        if (createdEntity.Model.PlayerSlotBelongingTo == GameManager.Instance.LocalPlayerFaction)
        {
            if (Level.Instance.LocalPlayer.HeroMechanic.StringEqualsAnyHeroUnitId(createdEntity.EntityId)){
                Collection.IncreaseInt("HeroUnitsSpawned", 1);
            }
        }

    }
}
