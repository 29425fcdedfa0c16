/*
 * Collects the drop zones under this object and listens for changes to each zone's allowed
 * players. It refreshes the visibility of all zones at most once per frame by queuing the refresh
 * and running it in Update.
 */
using System;
using System.Collections.Generic;
using MisaLio.Helpers;
using UnityEngine;

public class DropZoneHandler : MonoBehaviour
{
    public static DropZoneHandler Instance = null;
    public List<DropZone> DropZones = null;

    private Action UpdateVisAction = null;

    private void Awake()
    {
        Instance = this;
    }

    void Start ()
	{
	    var dropZoneComponents = gameObject.GetComponentsInChildren<DropZone>();
	    DropZones = new List<DropZone>(dropZoneComponents);
	    foreach (var zone in DropZones)
	    {
            zone.OnPlayersAllowedToDropChanged += HandlePlayerControlChanged;
	    }
        UpdateVisAction = null;
	}

    private void HandlePlayerControlChanged()
    {
        // Only queues the refresh, so several zones changing in one frame still cause a single
        // pass.
        UpdateVisAction = UpdateVisibilityOfAllDropZones;
    }

    void Update()
    {
        // Runs the queued refresh and clears it, so it does not repeat on later frames.
        UpdateVisAction.SafeInvoke();
        UpdateVisAction = null;
    }

    private void UpdateVisibilityOfAllDropZones()
    {
        foreach (var dropZone in DropZones)
        {
            dropZone.UpdateVisibilityAfterOwnerChange();
        }
    }

    public List<DropZone> GetAllDropZonesForPlayer(PlayerSlot slot)
    {
        // Zones not yet set up have a null list and are excluded.
        return DropZones.FindAll(x => x.PlayersAllowedToDrop != null && x.PlayersAllowedToDrop.Contains(slot));
    }

    private void OnDestroy()
    {
        foreach (var zone in DropZones)
        {
            zone.OnPlayersAllowedToDropChanged -= HandlePlayerControlChanged;
        }
    }
}
