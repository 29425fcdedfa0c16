using System;
/// <summary>
/// Timer and counters for free and battle chests.
/// </summary>
public class FreeChestData
     {
         public DateTime unlockTime = new DateTime();
         public bool bChestReady = false;
		 public int chestsCollectedToday = 0;
		 //! only set until the next time towerdestoyed is claimed
		 public int towersDestroyed = 0;
		 //! only true if towersDestroyed is > 2
		 public bool bCanClaimBattleChest = false;
     }
