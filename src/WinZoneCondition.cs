using System.Collections.Generic;
using UnityEngine;

public class WinZoneCondition
{
	/// <summary>
	/// Maps the zone's bound switches and destruction counts to which player may deploy units into
	/// the zone.
	/// </summary>
	DropZone ZoneBoundTo;

	WinZoneConditionConfig Config;

	Dictionary<PlayerSlot, int> EntitiesDestroyedByPlayerAmount;

	List<Entity> EntitiesZoneIsBoundTo { get { return ZoneBoundTo.EntitiesBoundTo; } }

	/// <summary>
	/// An entity is conquerable if either flag is set; only these entities decide the switch-based
	/// victor.
	/// </summary>
	List<Entity> ConquerableEntitiesZoneIsBoundTo { get { return EntitiesZoneIsBoundTo.FindAll (x => x.Model.GenericData.GetBool("IsConquerable") || x.Model.GenericData.GetBool("ConquerableByAttack")); } }
    List<Entity> NotConquerableEntitiesZoneIsBoundTo { get { return EntitiesZoneIsBoundTo.FindAll (x => !(x.Model.GenericData.GetBool("IsConquerable") || x.Model.GenericData.GetBool("ConquerableByAttack"))); } }

	public DropZoneType WinType { get { return Config.Type; } }

	public ConditionInfluenceType InfluenceType { get { return Config.InfluenceType; } }

	public void Setup(DropZone zoneBoundTo, WinZoneConditionConfig config)
	{
		Config = config;
		ZoneBoundTo = zoneBoundTo;
		// Only Player1 and Player2 are keyed, so any other slot used as an index throws
		// KeyNotFoundException.
		EntitiesDestroyedByPlayerAmount = new Dictionary<PlayerSlot, int> ();
		EntitiesDestroyedByPlayerAmount.Add (PlayerSlot.Player1, 0);
		EntitiesDestroyedByPlayerAmount.Add (PlayerSlot.Player2, 0);
	}

	public bool EvaluateConditionMetForPlayer(Player player) 
	{
		bool conditionMet = false;
		int idOfPlayerThatControlsEntities = GetPlayerIdThatControlsEnoughEntitiesToWinZone ();
		// A -1 result casts to a slot value that is not valid, so winningPlayerSlot is only read
		// after the -1 check.
		PlayerSlot winningPlayerSlot = (PlayerSlot)idOfPlayerThatControlsEntities;

		switch (Config.Type) 
		{
			// The original owner may always deploy; the other player needs enough non-conquerable
			// entities destroyed.
			case DropZoneType.AllowOtherPlayerOnDestroy:

				//This player is allowed to drop right away
				conditionMet = true;

				//Only applys to the non owner of the base
				if (player.Slot != Config.OriginalPlayerOwner)
				{
					//Other player destroyed the required entity amount to win the zone and change ownership
					conditionMet = EntitiesDestroyedByPlayerAmount[player.Slot] >= Config.EntityCountNeededToWinZone;
				}
				break;
			
			// Only the player holding enough switches may deploy; with no victor, neither may.
			case DropZoneType.SetToVictorOnSwitchPlayer:
				

				//which player controls the switches?
				conditionMet = false;
				//is there a victor?
				if (idOfPlayerThatControlsEntities != -1)
				{
					conditionMet = player.Slot == winningPlayerSlot ;
				}
				break;

		// The original owner may deploy by default; the specific player may deploy only while
		// holding the switches.
		case DropZoneType.UnlockForSpecificVictorOnSwitchPlayer:
					//this player is by default the one that cannot drop his units here
					conditionMet = player.Slot == Config.OriginalPlayerOwner;

					if (idOfPlayerThatControlsEntities != -1) 
					{
						if (player.Slot == Config.SpecificPlayerToUnlockZone) 
						{
							//is he in control of the switches?
							conditionMet = winningPlayerSlot == Config.SpecificPlayerToUnlockZone;
						}
					}
				break;

		// Only the original owner may deploy.
		case DropZoneType.OnlyOriginalPlayerCanDrop:
				conditionMet = player.Slot == Config.OriginalPlayerOwner;
				break;
			
		default:
				Debug.LogWarning ("WinZoneCondition: Unhandled DropZoneWinType: " + Config.Type);
				break;
		}

		return conditionMet;
	}

	public void RegisterDestroyedEntity(Entity destroyedEntity)
	{
		if (ConquerableEntitiesZoneIsBoundTo.Contains (destroyedEntity)) 
		{
			//Conquerable entities will not be counted
			return;
		}

		// A kill is credited to the opponent of the entity's owner, since the owner's enemy is
		// assumed to have destroyed it.
		PlayerSlot slot = Player.GetEnemySlotForSlot (destroyedEntity.Model.PlayerSlotBelongingTo);

		//Ignore neutral units
		if(slot != PlayerSlot.Neutral)
			EntitiesDestroyedByPlayerAmount [slot]++;
	}

	int GetPlayerIdThatControlsEnoughEntitiesToWinZone ()
	{
		//Count conquerable entities bound to this zone
		int player1Count = 0;
		int player2Count = 0;

		foreach (Entity e in ConquerableEntitiesZoneIsBoundTo) 
		{
			// Slot value 0 is compared directly here; this matches the 0 result returned for
			// Player1 below.
			if (e.Model.PlayerSlotBelongingTo == 0) 
			{
				player1Count += 1;
			} 
			else if (e.Model.PlayerSlotBelongingTo == PlayerSlot.Player2) 
			{
				player2Count += 1;
			}
		}

		//Check if a player controls enough entities to win the zone
		if (player1Count >= Config.EntityCountNeededToWinZone) 
		{
			// Player1 is checked first, so if both players reach the threshold Player1 wins the
			// zone.
			return 0;
		} 
		else if (player2Count >= Config.EntityCountNeededToWinZone) 
		{
			return 1;
		}

		//No player controls enough entities to win the zone
		return -1;
	}
}
