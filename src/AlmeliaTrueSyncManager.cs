/*
 * Configures TrueSync's panic, sync and rollback window sizes from the global variable dictionary
 * when the manager is constructed.
 */
using TrueSync;

public class AlmeliaTrueSyncManager : TrueSyncManager {
    private AlmeliaTrueSyncManager()
        : base() {
        Initialize();
    }

    private void Initialize() {
        GlobalVariableDictionary globalVariableDictionary = GlobalAppData.instance != null ? GlobalAppData.instance.globalVariableDictionary : null;
        // Without GlobalAppData or its dictionary, the three windows keep the base class values.
        if (globalVariableDictionary != null) {
            panicWindow = globalVariableDictionary.GetCastedElement<int>("TrueSyncPanicWindow");
            syncWindow = globalVariableDictionary.GetCastedElement<int>("TrueSyncSyncWindow");
            rollbackWindow = globalVariableDictionary.GetCastedElement<int>("TrueSyncRollbackWindow");
        }
    }
}
