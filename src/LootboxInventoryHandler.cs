using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fills the fixed row of slot displays from the profile's reward-box list.
/// </summary>
public class LootboxInventoryHandler : MonoBehaviour
{
    [SerializeField]
    LootBoxUnlockDisplay[] inventory;

    private const int MAX_INVENTORY = 4;

    public void Initialise()
    {
        PopulateLuckyBoxInventory();
    }

    void PopulateLuckyBoxInventory()
    {
        ProfileData profile = GlobalAppData.instance.playerProfile;

        // Reset before scanning so a flag from an earlier fill can't block slots once their unlock
        // has ended.
        LootBoxUnlockDisplay.OneLootBoxInProgress = false;

        // If the profile hasn't been initialised yet, init it for them
        if (profile.luckyBoxInventory == null )
        {
            profile.luckyBoxInventory = new List<LuckyBoxUnlockInfo>();
        }

        // test for in-progress lucky box first, so the rest of the popoulation can use the result
        for (int i = 0; i < MAX_INVENTORY; ++i)
        {
            if (i >= profile.luckyBoxInventory.Count)
            {
                // A list shorter than MAX_INVENTORY means the remaining slots are empty.
                continue;
            }

            if (profile.luckyBoxInventory[i] != null && profile.luckyBoxInventory[i].bUnlockStarted)
            {
                int timeLeft = profile.luckyBoxInventory[i].GetTimeLeftInSeconds();

                if (timeLeft > 0)
                {
                    LootBoxUnlockDisplay.OneLootBoxInProgress = true;
                }
            }
        }

        for (int i = 0; i < MAX_INVENTORY; ++i)
        {
            // Assumes at least MAX_INVENTORY displays are assigned; missing entries get null and
            // show as empty.
            inventory[i].Initialise(i >= profile.luckyBoxInventory.Count ? null : profile.luckyBoxInventory[i]);
        }
    }
}
