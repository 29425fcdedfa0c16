/*
 * Builds the arena overview list the first time the popup is enabled, adding one row per entry in
 * GlobalAppData's arena list. setupDone stops later enables from adding duplicate rows.
 */
using UnityEngine;

public class ArenaOverviewPopupHandler : MonoBehaviour
{
    [SerializeField] private ArenaListElementsHandler arenaListPrefab;
    [SerializeField] private Transform arenaListContainer;

    private bool setupDone;

    private void OnEnable()
    {
        if(!setupDone)
        {
            foreach (arenaData arenaData in GlobalAppData.instance.arenaDataList)
            {
                ArenaListElementsHandler listElement = GameObject.Instantiate(arenaListPrefab, arenaListContainer, false);
                listElement.Initialise(arenaData);
            }

            setupDone = true;
        }
    }
}
