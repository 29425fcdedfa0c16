/*
 * Runs a computer opponent in a lane-based card match, driven by a per-frame update and by event
 * callbacks from its base class. Setup loads the bot's configuration and collects the scene's
 * spawn spots. UpdateAIBehaviour then waits until enough energy is banked and works through a
 * chain of attempts: a spell that can finish a tower, a drop unit, a support unit, a tank combo,
 * and finally a random card. Event handlers answer enemy cards, damage to own buildings and enemy
 * units entering the centre, using spells or defensive units. Spell targeting scores clusters of
 * enemy entities by damage relative to health and card cost, and plays the best spell only if its
 * score beats a threshold. Shared state includes the energy target, a queued follow-up unit for
 * tank combos, the hero-energy threshold and the time of the last spell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class EntireAI : PlayerAIBase
{
	/// <summary>
	/// Spawn spots gathered in FindSpawnSpotsInScene. findSpawnPos iterates over this array, so
	/// Setup must run before any card is placed.
	/// </summary>
	private SpawnPositionInfo[] spawnPosInfos;

	/// <summary>
	/// Energy the player must hold before UpdateAIBehaviour runs its main card logic.
	/// SetRandomEnergy and TryToPlayRandomCard rewrite it through SetCardEnergyTarget, which caps
	/// it at 10.
	/// </summary>
	public int NextCardEnergyTarget = 9;

	/// <summary>
	/// Second half of a tank combo, queued by setNextUnitToSpawn. UpdateAIBehaviour retries it in
	/// currentAttackLane and resets it to None only once it has been played.
	/// </summary>
	private UnitStatus nextUnitToSpawn = UnitStatus.None;

	private Lane currentAttackLane = Lane.middle;

	/// <summary>
	/// Hero energy at which the hero unit is played. It starts at 100 and is reset to 100 after a
	/// hero play. spawnHeroUnitFast lowers it to 34 or 67 when buildings are under pressure, and
	/// failed nukes raise it again in steps of 5.
	/// </summary>
	private int nextHeroUnitAt = 100;

	/// <summary>
	/// Seconds that must pass since the last unit spawn before UpdateAIBehaviour places another
	/// card. The hero check runs before this gate.
	/// </summary>
	private float minTimeBetweenUnitsSpawn = 1.5f;

	/// <summary>
	/// Applied to SlowSpell scores in GetSpellWorthForGroup; for example, a raw worth of 0.4
	/// becomes 0.6.
	/// </summary>
	private const float STUNSPELLWORTHMULTIPLIER = 1.5f;

	/// <summary>
	/// Time stamp in Time.timeSinceLevelLoad seconds. Several paths allow a new spell only when
	/// more than 3 seconds have passed since this stamp.
	/// </summary>
	protected float timeLastSpellPlayed = 0f;

	/// <summary>
	/// Because the stamp starts at 0, this equals the level time until the first spell is recorded.
	/// </summary>
	protected float timeSinceSpellPlayed()
	{
		return Time.timeSinceLevelLoad - timeLastSpellPlayed;
	}

	/// <summary>
	/// For the first three cards played, picks left or right at random: Random.Range(1, 3) yields 1
	/// or 2, so middle is not chosen. After that it returns the lane of the enemy base building
	/// with the lowest remaining health, and falls back to right when that building is at neither
	/// the left nor the middle lane position.
	/// </summary>
	protected Lane findLaneWithLowestEnemyTower()
	{
		BaseBuildingInformation elementWithLowestValue = ListExtensions.GetElementWithLowestValue(EnemyBaseBuildings, (BaseBuildingInformation x) => x.RemainingHealth);
		if (cardsPlayed < 3)
		{
			int randomLane = UnityEngine.Random.Range(1, 3);
			if (randomLane == 1)
			{
				return Lane.left;
			}
			return Lane.right;
		}
		if (elementWithLowestValue.UnitInformation.IsAtPos(AreaPosition.LeftLane))
		{
			return Lane.left;
		}
		if (elementWithLowestValue.UnitInformation.IsAtPos(AreaPosition.MiddleLane))
		{
			return Lane.middle;
		}
		return Lane.right;
	}

	/// <summary>
	/// Bot data comes from the matched NPC if there is one, otherwise from the match config's
	/// mission id when it is not empty, and otherwise from a random mission for the arena level.
	/// </summary>
	public override void Setup(Player controlledPlayer)
	{
		base.Setup(controlledPlayer);
		multiplayerBotData botData = null;
		if (GameManager.Instance.MatchedNPC != null)
		{
			botData = GetMissionForMatchedNPC();
		}
		else if (GameManager.Instance.CurrentMatchConfig.MissionId != string.Empty)
		{
			botData = GetMissionForMatchedCampaignMatch();
		}
		else
		{
			botData = RandomlyFindMissionForArenaLevel();
		}
		SetupWithData(botData);
		// Spawn spots must be collected here before UpdateAIBehaviour can place any card.
		FindSpawnSpotsInScene();
	}

	private multiplayerBotData GetMissionForMatchedNPC()
	{
		UnityEngine.Debug.Log("GameManager.Instance.MatchedNPC.NPCId: " + GameManager.Instance.MatchedNPC.NPCId);
		return GlobalAppData.instance.allBotDataDictionary[GameManager.Instance.MatchedNPC.NPCId];
	}

	private multiplayerBotData GetMissionForMatchedCampaignMatch()
	{
		return GlobalAppData.instance.allBotDataDictionary[GameManager.Instance.CurrentMatchConfig.MissionId];
	}

	/// <summary>
	/// Picks uniformly among the missions whose arena equals ArenaLevel.
	/// </summary>
	private multiplayerBotData RandomlyFindMissionForArenaLevel()
	{
		List<missionData> list = null;
		list = GlobalAppData.instance.missionData.FindAll((missionData x) => x.arena == ArenaLevel);
		int index = UnityEngine.Random.Range(0, list.Count);
		return list[index];
	}

	private void FindSpawnSpotsInScene()
	{
		GameObject gameObject = GameObject.FindGameObjectWithTag("AISpawnSpots");
		// GetComponentsInChildren without arguments skips inactive objects, so only active spawn
		// spots under the object tagged AISpawnSpots are collected.
		spawnPosInfos = gameObject.GetComponentsInChildren<SpawnPositionInfo>();
	}

	public override void UpdateAIBehaviour()
	{
		if (ControlledPlayer == null || !Enabled)
		{
			return;
		}
		// The hero check runs before the spawn cooldown, so a hero unit can come out even right
		// after another spawn.
		if (ControlledPlayer.HeroEnergy >= nextHeroUnitAt && !ControlledPlayer.HasHeroUnitOnField)
		{
			playHeroUnit();
		}
		if (timeSinceLastUnitSpawned() < minTimeBetweenUnitsSpawn)
		{
			return;
		}
		// A queued combo unit gets its turn before any new decision and is cleared only when it
		// was actually played.
		if (nextUnitToSpawn != UnitStatus.None && TryToPlayUnitInType(currentAttackLane, nextUnitToSpawn, true))
		{
			nextUnitToSpawn = UnitStatus.None;
		}
		// The main decision chain runs only once energy reaches NextCardEnergyTarget. Each step
		// that places something returns, so at most one chain outcome happens per update.
		if (ControlledPlayer.CurrentEnergyPoints >= NextCardEnergyTarget)
		{
			// A spell that can finish an enemy tower takes precedence over everything else in this
			// update.
			if (useSpellIfItCanDestroyBaseBuilding())
			{
				return;
			}
			Lane lowestEnemyTower = findLaneWithLowestEnemyTower();
			if (HasDropUnitInDeck)
			{
				// A drop unit goes to the weakest enemy lane when the AI has at least as many
				// units in play as the enemy, or when its most targeted building currently has no
				// attackers.
				if (OwnUnitsInPlay >= EnemyUnitsInPlay || (MostTargetedBaseBuilding != null && MostTargetedBaseBuilding.EnemyUnitsTargettingThisBaseBuilding.Count == 0))
				{
					if (SpawnDropUnit(lowestEnemyTower))
					{
						return;
					}
				}
				else
				{
					BaseBuildingInformation elementWithLowestValue = ListExtensions.GetElementWithLowestValue(EnemyBaseBuildings, (BaseBuildingInformation x) => x.RemainingHealth);
					// When outnumbered, a drop unit is used only to finish a weak tower. For
					// example, with MaxHealth 2000 the tower needs 250 or less remaining.
					if (elementWithLowestValue.RemainingHealth <= elementWithLowestValue.UnitInformation.MaxHealth / 8f && SpawnDropUnit(lowestEnemyTower))
					{
						return;
					}
				}
			}
			// In Domination without the middle tower, the roll is 1 to 20: 1 sends the card left,
			// 2 sends it right, and anything else sends it middle, so 90% of cards go middle.
			if (GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Domination && !HasDominationMiddleTower)
			{
				int dominationRoll = UnityEngine.Random.Range(1, 21);
				if (dominationRoll == 1)
				{
					lowestEnemyTower = Lane.left;
				}
				else if (dominationRoll == 2)
				{
					lowestEnemyTower = Lane.right;
				}
				else
				{
					lowestEnemyTower = Lane.middle;
				}
			}
			else if (GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Conquest)
			{
				// In Conquest, the middle platform is contested first with an 80% middle roll,
				// then the left platform, then the right. If all three are held, the lane from
				// findLaneWithLowestEnemyTower stays.
				if (!HasConquestPlatformMiddle)
				{
					int conquestRoll = UnityEngine.Random.Range(1, 11);
					if (conquestRoll == 1)
					{
						lowestEnemyTower = Lane.left;
					}
					else if (conquestRoll == 2)
					{
						lowestEnemyTower = Lane.right;
					}
					else
					{
						lowestEnemyTower = Lane.middle;
					}
				}
				else if (!HasConquestPlatformLeft)
				{
					lowestEnemyTower = Lane.left;
				}
				else if (!HasConquestPlatformRight)
				{
					lowestEnemyTower = Lane.right;
				}
			}
			UnityEngine.Debug.Log("Couldnt Kill Base With Spell");
			// Hero "cd_0_004" first tries its most expensive Spawning card (cheapestFirst is
			// false) before falling back to the usual chain.
			if (ControlledPlayer.HeroId == "cd_0_004")
			{
				if (!TryToPlayUnitInType(lowestEnemyTower, UnitStatus.Spawning, false))
				{
					UnityEngine.Debug.Log("Could not play spawner");
					if (!spawnSupportUnit() && !PlayTankCombo(lowestEnemyTower))
					{
						UnityEngine.Debug.Log("Couldnt Play Tank Combo");
						TryToPlayRandomCard(lowestEnemyTower);
					}
				}
			}
			else if (!spawnSupportUnit())
			{
				// Other heroes try a support unit, then a tank combo, then a random card. Each
				// step runs only if the previous one placed nothing.
				UnityEngine.Debug.Log("Couldnt Play Support Unit");
				if (!PlayTankCombo(lowestEnemyTower))
				{
					UnityEngine.Debug.Log("Couldnt Play Tank Combo");
					TryToPlayRandomCard(lowestEnemyTower);
				}
			}
		}
	}

	/// <summary>
	/// For hero "cd_0_005" the hero unit is a nuke placed by PlaceNukeWithMinWorthiness. A success
	/// resets the threshold to 100. A failure raises it by 5 up to 100, so 34 becomes 39 and the
	/// next try waits for more energy.
	/// </summary>
	private void playHeroUnit()
	{
		if (ControlledPlayer.HeroId == "cd_0_005")
		{
			if (PlaceNukeWithMinWorthiness(1f))
			{
				nextHeroUnitAt = 100;
			}
			else if (nextHeroUnitAt < 100)
			{
				nextHeroUnitAt += 5;
				nextHeroUnitAt = Mathf.Min(nextHeroUnitAt, 100);
			}
			return;
		}
		unitData unitData = GlobalAppData.instance.unitsDictionary[ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage];
		// The hero unit's AIInfo string is parsed into a UnitStatus, which decides which kind of
		// spawn spot is searched.
		UnitStatus unitStatus = (UnitStatus)Enum.Parse(typeof(UnitStatus), unitData.AIInfo);
		SpawnPositionInfo spawnPositionInfo = GenerateRandomSpawnPos(findLaneWithLowestEnemyTower(), unitStatus);
		if (spawnPositionInfo == null)
		{
			UnityEngine.Debug.LogError("No spawn pos found!");
			return;
		}
		UnitInformation unitInfo = new UnitInformation(ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage, ControlledPlayer.PlayerLevel);
		if (unitStatus == UnitStatus.Spawning)
		{
			// Spawning-type hero units are recorded on their spot in lastSpawnedBuildingEntity,
			// just as buildings are in spawnCardAtRandomSpotInLane.
			spawnPositionInfo.lastSpawnedBuildingEntity = PlayCard(unitInfo, spawnPositionInfo.transform.position);
		}
		else
		{
			PlayCard(unitInfo, spawnPositionInfo.transform.position);
		}
		nextHeroUnitAt = 100;
	}

	/// <summary>
	/// Lowers the hero threshold based on current hero energy: below 50 it becomes 34, from 50 to
	/// below 90 it becomes 67, and at 90 or more it is left alone. With energy 40, for example, the
	/// threshold drops to 34, and the next update plays the hero if none is on the field.
	/// </summary>
	private void spawnHeroUnitFast()
	{
		if (ControlledPlayer.HeroEnergy < 50f)
		{
			nextHeroUnitAt = 34;
		}
		else if (ControlledPlayer.HeroEnergy < 90f)
		{
			nextHeroUnitAt = 67;
		}
	}

	protected override void HandlePlayerUsedCard(Player player, UnitInformation unitInfo)
	{
		// Reacts only to enemy cards whose status is not Spell, AttackSpell or SlowSpell.
		if (player == EnemyPlayer && unitInfo.UnitStatus != UnitStatus.Spell && unitInfo.UnitStatus != UnitStatus.AttackSpell && unitInfo.UnitStatus != UnitStatus.SlowSpell)
		{
			if (ControlledPlayer.HeroId == "cd_0_005" && PlaceNukeWithMinWorthiness(1f))
			{
				// Nuke and spell plays stamp timeLastSpellPlayed so that the 3-second spell gates
				// elsewhere apply.
				timeLastSpellPlayed = Time.timeSinceLevelLoad;
				return;
			}
			// Hero "cd_0_005" accepts a spell worth above 1; other heroes need above 1.1.
			float minWorthiness = ((ControlledPlayer.HeroId != "cd_0_005") ? 1.1f : 1f);
			UnityEngine.Debug.Log("Try to play spell with min worthiness");
			if (!PlaceSpellWithMinWorthiness(minWorthiness))
			{
				UnityEngine.Debug.Log("Could not play Spell with worthiness " + minWorthiness + " AI had Energie: " + CurrentEnergyAmount);
				// Affordable cards (cost strictly below current energy) with Attacking, Tank or
				// Normal status.
				List<UnitInformation> list = CardsInHand.FindAll((UnitInformation x) => x.TotalCost < ControlledPlayer.CurrentEnergyPoints && (x.UnitStatus == UnitStatus.Attacking || x.UnitStatus == UnitStatus.Tank || x.UnitStatus == UnitStatus.Normal));
				// No counterplay happens when nothing is affordable, or when the enemy has at most
				// one unit and the played card has no area damage, or when in Siege a normal unit
				// with range 8 or more was placed in the middle instead. Because of short-circuit
				// evaluation, the ranged unit is tried only when the first two conditions are
				// false.
				if (list.Count == 0 || (EnemyUnitsInPlay <= 1 && !(unitInfo.AreaDamageRadius > 0f)) || (GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Siege && PlayUnitWithMinRange(Lane.middle, 8f)))
				{
					return;
				}
				// The tank combo is aimed at the lane where the enemy's new unit stands.
				PlayTankCombo(getLaneForUnit(unitInfo));
			}
		}
	}

	protected override void HandleOwnBaseBuildingDamaged(BaseBuildingInformation baseBuildingInfo)
	{
		// Damage is ignored when no enemy unit targets this building.
		if (baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count == 0)
		{
			return;
		}
		// A slow spell is tried first and needs worth above 0.5 against the building's attackers.
		// The next fallback, any attack or slow spell, needs above 0.8.
		if (PlaceDefenceSpellWithMinWorthiness(0.5f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding))
		{
			timeLastSpellPlayed = Time.timeSinceLevelLoad;
			return;
		}
		if (!PlaceSpellWithMinWorthiness(0.8f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding))
		{
			// A defensive card is played only if the nearest attacker would survive three of the
			// building's hits. For example, building damage 100 needs more than 300 enemy health.
			if (baseBuildingInfo.NearestEnemyUnit.RemainingHealth > baseBuildingInfo.UnitInformation.Damage * 3f)
			{
				if (baseBuildingInfo.UnitInformation.IsAtPos(AreaPosition.LeftLane))
				{
					playDefensiveCard(Lane.left);
				}
				else if (baseBuildingInfo.UnitInformation.IsAtPos(AreaPosition.MiddleLane))
				{
					playDefensiveCard(Lane.middle);
				}
				else
				{
					playDefensiveCard(Lane.right);
				}
			}
			// Except for hero "cd_0_002", the hero comes sooner under heavy pressure. With
			// building damage 50, either two attackers with the nearest at 300 health (above 250)
			// or five attackers with the nearest at 60 health (above 50) qualify.
			if (ControlledPlayer.HeroId != "cd_0_002" && ((baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count > 1 && baseBuildingInfo.NearestEnemyUnit.RemainingHealth > baseBuildingInfo.UnitInformation.Damage * 5f) || (baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count > 4 && baseBuildingInfo.NearestEnemyUnit.RemainingHealth > baseBuildingInfo.UnitInformation.Damage)))
			{
				UnityEngine.Debug.Log("baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count: " + baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count + "  baseBuildingInfo.NearestEnemyUnit.RemainingHealth: " + baseBuildingInfo.NearestEnemyUnit.RemainingHealth + "  baseBuildingInfo.UnitInformation.Damage * 3: " + baseBuildingInfo.UnitInformation.Damage * 3f);
				spawnHeroUnitFast();
			}
		}
	}

	protected override void HandleOwnBaseBuildingIsAggroedByUnit(BaseBuildingInformation baseBuildingInfo)
	{
		// Acts only when the nearest enemy's range does not exceed the building's range.
		if (!(baseBuildingInfo.NearestEnemyUnit.Range > baseBuildingInfo.UnitInformation.Range))
		{
			bool spawnedDefence = false;
			spawnedDefence = ((!baseBuildingInfo.UnitInformation.IsAtPos(AreaPosition.LeftLane)) ? ((!baseBuildingInfo.UnitInformation.IsAtPos(AreaPosition.MiddleLane)) ? SpawnDefence(Lane.right) : SpawnDefence(Lane.middle)) : SpawnDefence(Lane.left));
			// When no defence card was placed, hero "cd_0_005" tries a nuke. The stamp is updated
			// even if no nuke was placed, which delays further spell attempts behind the 3-second
			// gates.
			if (!spawnedDefence && ControlledPlayer.HeroId == "cd_0_005" && timeSinceSpellPlayed() > 3f)
			{
				PlaceNukeWithMinWorthiness(1f);
				timeLastSpellPlayed = Time.timeSinceLevelLoad;
			}
		}
	}

	/// <summary>
	/// Forwards to PlaceSpellWithMinWorthiness, with the int threshold widened to float.
	/// </summary>
	private void PlaceSpellWithMinWorthinessOnGroup(int minWorthiness, UnitGroupInformation unitGroup)
	{
		PlaceSpellWithMinWorthiness(minWorthiness, unitGroup);
	}

	private void TryToPlayRandomCard(Lane lane)
	{
		// Spells get the first chance when more than 3 seconds have passed since the last one.
		// Hero "cd_0_005" needs worth above 1 and other heroes above 1.1.
		if (ControlledPlayer.HeroId == "cd_0_005" && timeSinceSpellPlayed() > 3f)
		{
			if (PlaceSpellWithMinWorthiness(1f))
			{
				timeLastSpellPlayed = Time.timeSinceLevelLoad;
				return;
			}
			UnityEngine.Debug.Log("Could not play Spell with worthiness 1");
		}
		if (ControlledPlayer.HeroId != "cd_0_005" && timeSinceSpellPlayed() > 3f && PlaceSpellWithMinWorthiness(1.1f))
		{
			timeLastSpellPlayed = Time.timeSinceLevelLoad;
			return;
		}
		// The random pool holds affordable cards whose UnitType is not None and whose status is
		// neither Defence nor Support.
		List<UnitInformation> list = CardsInHand.FindAll((UnitInformation x) => x.TotalCost < ControlledPlayer.CurrentEnergyPoints && x.UnitType != UnitType.None && x.UnitStatus != UnitStatus.Defence && x.UnitStatus != UnitStatus.Support);
		if (list.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			UnitInformation unit = list[index];
			spawnCardAtRandomSpotInLane(lane, unit);
			// After a random card, a new energy target decides how long the AI saves before acting
			// again.
			SetRandomEnergy();
		}
		else
		{
			// When nothing is affordable and the target is already 9 or more, any spell worth
			// above 0.1 is accepted. Otherwise the AI waits for one more energy, capped at 10.
			if (NextCardEnergyTarget >= 9 && PlaceSpellWithMinWorthiness(0.1f))
			{
				timeLastSpellPlayed = Time.timeSinceLevelLoad;
				return;
			}
			SetCardEnergyTarget(NextCardEnergyTarget + 1);
		}
		BaseBuildingInformation mostTargetedBaseBuilding = MostTargetedBaseBuilding;
		// A building below half health with more than two attackers also brings the hero sooner,
		// except for hero "cd_0_002".
		if (mostTargetedBaseBuilding != null && mostTargetedBaseBuilding.RemainingHealth < mostTargetedBaseBuilding.UnitInformation.MaxHealth / 2 && mostTargetedBaseBuilding.EnemyUnitsTargettingThisBaseBuilding.Count > 2 && ControlledPlayer.HeroId != "cd_0_002")
		{
			spawnHeroUnitFast();
		}
	}

	private bool spawnSupportUnit()
	{
		// Only the first affordable Support card in the list is considered.
		List<UnitInformation> list = CardsInHand.FindAll((UnitInformation x) => x.TotalCost < ControlledPlayer.CurrentEnergyPoints && x.UnitStatus == UnitStatus.Support);
		if (list.Count > 0)
		{
			int leftCount = 0;
			int middleCount = 0;
			int rightCount = 0;
			// Support card "ud_1_15" counts only own ground units; any other support card counts
			// ground and air units.
			if (list[0].UniqueID == "ud_1_15")
			{
				int groundUnitCount = 0;
				foreach (UnitInformation ownUnit in OwnUnits)
				{
					if (ownUnit.UnitType == UnitType.Ground)
					{
						groundUnitCount++;
						if (ownUnit.IsAtPos(AreaPosition.LeftLane))
						{
							leftCount++;
						}
						if (ownUnit.IsAtPos(AreaPosition.MiddleLane))
						{
							middleCount++;
						}
						if (ownUnit.IsAtPos(AreaPosition.RightLane))
						{
							rightCount++;
						}
					}
				}
				// At least two counted units are required. A unit at several lane positions counts
				// toward each of them.
				if (groundUnitCount > 1)
				{
					// Left or right is chosen only when its count is strictly above both other
					// counts; ties go to the middle. For example, left 2, middle 0, right 2 gives
					// middle.
					if (leftCount > middleCount && leftCount > rightCount)
					{
						spawnCardAtRandomSpotInLane(Lane.left, list[0]);
					}
					else if (rightCount > middleCount && rightCount > leftCount)
					{
						spawnCardAtRandomSpotInLane(Lane.right, list[0]);
					}
					else
					{
						spawnCardAtRandomSpotInLane(Lane.middle, list[0]);
					}
					return true;
				}
			}
			else
			{
				int fieldUnitCount = 0;
				foreach (UnitInformation ownUnit in OwnUnits)
				{
					if (ownUnit.UnitType == UnitType.Ground || ownUnit.UnitType == UnitType.Air)
					{
						fieldUnitCount++;
						if (ownUnit.IsAtPos(AreaPosition.LeftLane))
						{
							leftCount++;
						}
						if (ownUnit.IsAtPos(AreaPosition.MiddleLane))
						{
							middleCount++;
						}
						if (ownUnit.IsAtPos(AreaPosition.RightLane))
						{
							rightCount++;
						}
					}
				}
				if (fieldUnitCount > 1)
				{
					if (leftCount > middleCount && leftCount > rightCount)
					{
						spawnCardAtRandomSpotInLane(Lane.left, list[0]);
					}
					else if (rightCount > middleCount && rightCount > leftCount)
					{
						spawnCardAtRandomSpotInLane(Lane.right, list[0]);
					}
					else
					{
						spawnCardAtRandomSpotInLane(Lane.middle, list[0]);
					}
					return true;
				}
			}
		}
		// Returns false when no support card is affordable or fewer than two qualifying units are
		// on the field.
		return false;
	}

	private void playDefensiveCard(Lane lane)
	{
		if (!SpawnDefence(lane))
		{
			UnityEngine.Debug.Log("could not spawn defence");
			// With no defence card placed, a random affordable Normal unit defends the same lane
			// instead.
			List<UnitInformation> list = CardsInHand.FindAll((UnitInformation x) => x.TotalCost < ControlledPlayer.CurrentEnergyPoints && x.UnitStatus == UnitStatus.Normal);
			if (list.Count > 0)
			{
				UnityEngine.Debug.Log("could not spawn normal unit for defence");
				int index = UnityEngine.Random.Range(0, list.Count);
				UnitInformation unit = list[index];
				spawnCardAtRandomSpotInLane(lane, unit);
			}
		}
	}

	private void spawnCardAtRandomSpotInLane(Lane lane, UnitInformation unit)
	{
		// The spot type follows the unit's status. Buildings are recorded on their spot through
		// lastSpawnedBuildingEntity.
		SpawnPositionInfo spawnPositionInfo = GenerateRandomSpawnPos(lane, unit.UnitStatus);
		if (spawnPositionInfo == null)
		{
			UnityEngine.Debug.LogError("No Available SpawnSpot for " + unit.UniqueID);
		}
		else if (unit.UnitType == UnitType.Building)
		{
			spawnPositionInfo.lastSpawnedBuildingEntity = PlayCard(unit, spawnPositionInfo.transform.position);
		}
		else
		{
			PlayCard(unit, spawnPositionInfo.transform.position);
		}
	}

	private void SetRandomEnergy()
	{
		// Before the first card, the target is 8 or 9. For cards one and two it is 6 to 9. Later,
		// except for hero "cd_0_003", the int Random.Range picks between the truncated current
		// energy (inclusive) and the highest price in hand (exclusive): energy 5.6 with a top
		// price of 8 gives 5, 6 or 7. Hero "cd_0_003" keeps 1 after three cards.
		int energyTarget = 1;
		if (cardsPlayed < 3)
		{
			if (cardsPlayed < 1)
			{
				energyTarget = UnityEngine.Random.Range(8, 10);
			}
			else
			{
				energyTarget = UnityEngine.Random.Range(6, 10);
			}
		}
		else if (ControlledPlayer.HeroId != "cd_0_003")
		{
			energyTarget = UnityEngine.Random.Range((int)ControlledPlayer.CurrentEnergyPoints, GetMostExpansiveCardPriceInHand());
		}
		SetCardEnergyTarget(energyTarget);
	}

	private void SetCardEnergyTarget(int newValue)
	{
		// Caps the target at 10; there is no lower bound.
		NextCardEnergyTarget = Mathf.Min(10, newValue);
	}

	private SpawnPositionInfo GenerateRandomSpawnPos(Lane lane, UnitStatus info)
	{
		SpawnPositionInfo spawnPositionInfo = null;
		// Opening override: the first two cards (cardsPlayed 0 and 1) use spawn-type spots and the
		// next two use defence-type spots, whatever their status, unless the status is Spawning or
		// DropSpell.
		if (info != UnitStatus.Spawning && info != UnitStatus.DropSpell)
		{
			if (cardsPlayed < 2)
			{
				return findSpawnPos(lane, UnitSpawnType.spawn, Dropzone.start, 0);
			}
			if (cardsPlayed < 4)
			{
				return findSpawnPos(lane, UnitSpawnType.defence, Dropzone.start, 0);
			}
		}
		// After the opening, status maps to spot type. Statuses not listed here leave the result
		// null.
		if (info == UnitStatus.Attacking || info == UnitStatus.Tank)
		{
			spawnPositionInfo = findSpawnPos(lane, UnitSpawnType.attack, Dropzone.start, 0);
		}
		if (info == UnitStatus.Defence)
		{
			spawnPositionInfo = findSpawnPos(lane, UnitSpawnType.defence, Dropzone.start, 0);
		}
		if (info == UnitStatus.Spawning)
		{
			spawnPositionInfo = findSpawnPos(lane, UnitSpawnType.spawn, Dropzone.start, 0);
		}
		if (info == UnitStatus.Normal || info == UnitStatus.Support)
		{
			spawnPositionInfo = findSpawnPos(lane, UnitSpawnType.normal, Dropzone.start, 0);
		}
		if (info == UnitStatus.DropSpell)
		{
			spawnPositionInfo = findSpawnPos(lane, UnitSpawnType.drop, Dropzone.start, 0);
		}
		return spawnPositionInfo;
	}

	private SpawnPositionInfo findSpawnPos(Lane lane, UnitSpawnType type, Dropzone dropzone, int rekursionsCount)
	{
		// Caps the search at six attempts, counts 0 through 5.
		if (rekursionsCount > 5)
		{
			return null;
		}
		SpawnPositionInfo spawnPositionInfo = null;
		List<SpawnPositionInfo> list = new List<SpawnPositionInfo>();
		foreach (SpawnPositionInfo candidate in spawnPosInfos)
		{
			if (candidate.readyToSpawn && candidate.lane == lane && candidate.type == type && candidate.dropzone == dropzone)
			{
				list.Add(candidate);
			}
		}
		if (list.Count > 0)
		{
			// Picks uniformly among ready spots that match lane, type and dropzone.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		// At attempt 4 with spawn type, any ready defence or normal spot in the dropzone is
		// accepted, regardless of lane.
		if (rekursionsCount == 4 && type == UnitSpawnType.spawn)
		{
			foreach (SpawnPositionInfo fallback in spawnPosInfos)
			{
				if (fallback.readyToSpawn && (fallback.type == UnitSpawnType.defence || fallback.type == UnitSpawnType.normal) && fallback.dropzone == dropzone)
				{
					list.Add(fallback);
				}
			}
			if (list.Count == 0)
			{
				return null;
			}
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		if (rekursionsCount == 3 && type == UnitSpawnType.spawn)
		{
			// At attempt 3, a spawn search becomes a defence search and continues the lane
			// rotation.
			return findSpawnPos(lane, UnitSpawnType.defence, dropzone, rekursionsCount = rekursionsCount + 1);
		}
		// Rotates left to middle to right to left. A search starting left with no match visits
		// left, middle, right, left, middle, right and then returns null at count 6.
		if (lane == Lane.left)
		{
			return findSpawnPos(Lane.middle, type, dropzone, rekursionsCount = rekursionsCount + 1);
		}
		if (lane == Lane.middle)
		{
			return findSpawnPos(Lane.right, type, dropzone, rekursionsCount = rekursionsCount + 1);
		}
		if (lane == Lane.right)
		{
			return findSpawnPos(Lane.left, type, dropzone, rekursionsCount = rekursionsCount + 1);
		}
		UnityEngine.Debug.Log("Didnt find possibileSpawnPositions in lane: " + lane + " looking in another lane");
		return spawnPositionInfo;
	}

	private bool SpawnDefence(Lane lane)
	{
		// Uses the first playable Defence card.
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(UnitStatus.Defence);
		if (playableCardUnitInfosOfType.Count == 0)
		{
			return false;
		}
		UnitInformation unitInfo = playableCardUnitInfosOfType[0];
		// A null spawn spot means no defence could be placed.
		SpawnPositionInfo spawnPositionInfo = GenerateRandomSpawnPos(lane, unitInfo.UnitStatus);
		if (spawnPositionInfo == null)
		{
			return false;
		}
		PlayCard(unitInfo, spawnPositionInfo.transform.position);
		return true;
	}

	private bool SpawnDropUnit(Lane lane)
	{
		// Uses the first playable DropSpell card on a drop-type spot; returns true only when a
		// spot was found and the card was played.
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(UnitStatus.DropSpell);
		if (playableCardUnitInfosOfType.Count == 0)
		{
			UnityEngine.Debug.Log("NO DROP SPELL IN HAND");
			return false;
		}
		UnitInformation unitInfo = playableCardUnitInfosOfType[0];
		SpawnPositionInfo spawnPositionInfo = GenerateRandomSpawnPos(lane, UnitStatus.DropSpell);
		if (spawnPositionInfo == null)
		{
			return false;
		}
		PlayCard(unitInfo, spawnPositionInfo.transform.position);
		return true;
	}

	private void DefendPlattform(Lane lane)
	{
		// A defence card on a platform-defence spot is tried first. Without one, and more than 3
		// seconds after the last spell, a slow spell above 0.9 and then any spell above 1 is
		// tried.
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(UnitStatus.Defence);
		if (playableCardUnitInfosOfType.Count > 0)
		{
			UnitInformation unitInfo = playableCardUnitInfosOfType[0];
			SpawnPositionInfo plattformDefenceSpot = findPlattformDefenceSpot(lane);
			if (plattformDefenceSpot != null)
			{
				PlayCard(unitInfo, plattformDefenceSpot.transform.position);
			}
		}
		else if (timeSinceSpellPlayed() > 3f)
		{
			if (PlaceDefenceSpellWithMinWorthiness(0.9f))
			{
				timeLastSpellPlayed = Time.timeSinceLevelLoad;
			}
			else if (PlaceSpellWithMinWorthiness(1f))
			{
				timeLastSpellPlayed = Time.timeSinceLevelLoad;
			}
		}
	}

	private SpawnPositionInfo findPlattformDefenceSpot(Lane lane)
	{
		// Uses the same lane rotation and attempt cap as other spot searches.
		return findSpawnPos(lane, UnitSpawnType.plattformDefence, Dropzone.start, 0);
	}

	private bool PlaceNukeWithMinWorthiness(float minWorthiness)
	{
		// Nukes require hero "cd_0_005" and at least 34 hero energy.
		if (ControlledPlayer.HeroId != "cd_0_005")
		{
			return false;
		}
		if (ControlledPlayer.HeroEnergy < 34f)
		{
			return false;
		}
		UnitInformation heroUnitInformationForCurrentState = HeroUnitInformationForCurrentState;
		SpellStrike spellStrike = new SpellStrike();
		spellStrike.worthiness = 0f;
		List<Cluster> list = new List<Cluster>();
		// Enemy entities are clustered using the hero unit's area damage radius.
		list = ClusterSystem.CalculateClustersForEntities(EnemyPlayer.OwnedEntities, heroUnitInformationForCurrentState.AreaDamageRadius);
		foreach (Cluster item in list)
		{
			UnitGroupInformation unitGroupFromCluster = GetUnitGroupFromCluster(item);
			float worthiness = 0f;
			// Lower hero energy means a smaller divisor: below 66 it is 6, below 100 it is 8,
			// otherwise 10. Damage 300 against a unit with 200 remaining health and cost 4, at
			// energy 70, adds min(1.5, 1) × 4 / 8 = 0.5.
			int energyDivisor = 10;
			if (ControlledPlayer.HeroEnergy < 66f)
			{
				energyDivisor = 6;
			}
			else if (ControlledPlayer.HeroEnergy < 100f)
			{
				energyDivisor = 8;
			}
			foreach (UnitInformation unitInformation in unitGroupFromCluster.UnitInformations)
			{
				// Zero-cost units whose status is neither None nor AttackSpell add the fraction of
				// their max health the hit removes.
				if (unitInformation.CostPerSingleUnit == 0f && unitInformation.UnitStatus != UnitStatus.None && unitInformation.UnitStatus != UnitStatus.AttackSpell)
				{
					worthiness += Mathf.Clamp(heroUnitInformationForCurrentState.Damage / unitInformation.MaxHealth, 0f, 1f);
				}
				else
				{
					worthiness += Mathf.Clamp(heroUnitInformationForCurrentState.Damage / unitInformation.RemainingHealth, 0f, 1f) * unitInformation.CostPerSingleUnit / energyDivisor;
				}
			}
			if (worthiness > spellStrike.worthiness)
			{
				spellStrike.position = item.Centre;
				spellStrike.unitInformation = heroUnitInformationForCurrentState;
				spellStrike.worthiness = worthiness;
			}
		}
		// The best cluster must score strictly above the threshold. A fresh UnitInformation for
		// the current stage's hero unit is then played at the cluster centre.
		if (spellStrike.worthiness > minWorthiness)
		{
			UnitInformation unitInfo = new UnitInformation(ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage, ControlledPlayer.PlayerLevel);
			PlayCard(unitInfo, spellStrike.position);
			return true;
		}
		return false;
	}

	private bool PlaceDefenceSpellWithMinWorthiness(float minWorthiness, UnitGroupInformation entitiesAttacking = null)
	{
		bool result = false;
		SpellStrike spellStrike = null;
		// Only SlowSpell cards count as defence spells.
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(UnitStatus.SlowSpell);
		if (playableCardUnitInfosOfType.Count <= 0)
		{
			return false;
		}
		// With a group, the strike targets the centre of those entities; without one, it targets
		// the best enemy cluster.
		spellStrike = ((entitiesAttacking != null) ? FindSpellWithHighestValueForGroup(playableCardUnitInfosOfType, entitiesAttacking) : FindSpellWithHighestValue(playableCardUnitInfosOfType));
		if (spellStrike.worthiness > minWorthiness)
		{
			result = true;
			PlayCard(spellStrike.unitInformation, spellStrike.position);
		}
		return result;
	}

	private bool PlaceSpellWithMinWorthiness(float minWorthiness, UnitGroupInformation entitiesAttacking = null)
	{
		bool result = false;
		SpellStrike spellStrike = null;
		// Attack spells are the base pool, and slow spells are added through
		// ListExtensions.Append.
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(UnitStatus.AttackSpell);
		ListExtensions.Append(playableCardUnitInfosOfType, GetPlayableCardUnitInfosOfType(UnitStatus.SlowSpell));
		if (playableCardUnitInfosOfType.Count <= 0)
		{
			return false;
		}
		spellStrike = ((entitiesAttacking != null) ? FindSpellWithHighestValueForGroup(playableCardUnitInfosOfType, entitiesAttacking) : FindSpellWithHighestValue(playableCardUnitInfosOfType));
		// The strike is played only when its worth is strictly above minWorthiness.
		if (spellStrike.worthiness > minWorthiness)
		{
			result = true;
			PlayCard(spellStrike.unitInformation, spellStrike.position);
		}
		return result;
	}

	private SpellStrike FindSpellWithHighestValueForGroup(List<UnitInformation> spells, UnitGroupInformation unitGroup)
	{
		return FindSpellWithHighestValue(spells, unitGroup);
	}

	private SpellStrike FindSpellWithHighestValue(List<UnitInformation> spells, UnitGroupInformation unitGroup = null)
	{
		SpellStrike spellStrike = new SpellStrike();
		spellStrike.worthiness = 0f;
		List<Cluster> list = new List<Cluster>();
		if (unitGroup == null)
		{
			if (spells.Count == 0)
			{
				return spellStrike;
			}
			// Clusters are built once, using the largest area radius among the spells, and every
			// spell is scored against those same clusters.
			UnitInformation elementWithHighestValue = ListExtensions.GetElementWithHighestValue(spells, (UnitInformation x) => x.AreaDamageRadius);
			if (elementWithHighestValue == null)
			{
				UnityEngine.Debug.Log("oh man");
			}
			float areaDamageRadius = elementWithHighestValue.AreaDamageRadius;
			list = ClusterSystem.CalculateClustersForEntities(EnemyPlayer.OwnedEntities, areaDamageRadius);
		}
		foreach (UnitInformation spell in spells)
		{
			if (unitGroup == null)
			{
				foreach (Cluster item in list)
				{
					UnitGroupInformation unitGroupFromCluster = GetUnitGroupFromCluster(item);
					float clusterWorth = GetSpellWorthForGroup(spell, unitGroupFromCluster);
					if (clusterWorth > spellStrike.worthiness)
					{
						spellStrike.position = item.Centre;
						spellStrike.unitInformation = spell;
						spellStrike.worthiness = clusterWorth;
					}
				}
				continue;
			}
			float groupWorth = GetSpellWorthForGroup(spell, unitGroup);
			if (groupWorth > spellStrike.worthiness)
			{
				// For a given group, the spell is aimed at the centre of the group's entities.
				spellStrike.position = ClusterSystem.CalculateCenterOfEnties(unitGroup.EntitiesRepresenting);
				spellStrike.unitInformation = spell;
				spellStrike.worthiness = groupWorth;
			}
		}
		// If no spell beats 0, worthiness stays 0 and unitInformation stays null. Callers here use
		// positive thresholds, so such a strike is not played.
		return spellStrike;
	}

	protected float GetSpellWorthForGroup(UnitInformation spell, UnitGroupInformation unitGroupInfo)
	{
		float worth = 0f;
		if (spell.UniqueID == "ud_3_05" && unitGroupInfo.Count > 3)
		{
			// Sorts the group's own list in place, highest remaining health first, which changes
			// its order for later users.
			unitGroupInfo.UnitInformations.Sort(delegate(UnitInformation x, UnitInformation y)
			{
				float difference = y.RemainingHealth - x.RemainingHealth;
				if (difference < 0f)
				{
					return -1;
				}
				if (difference > 0f)
				{
					return 1;
				}
				return 0;
			});
			// Scores the three healthiest units. Damage 200 against max health 400 and unit cost
			// 6, with spell cost 3, adds 0.5 × 6 / 3 = 1 per unit.
			for (int i = 0; i < 3; i++)
			{
				worth += Mathf.Clamp(spell.Damage / unitGroupInfo.UnitInformations[i].MaxHealth, 0f, 1f) * unitGroupInfo.UnitInformations[i].CostPerSingleUnit / spell.CostPerSingleUnit;
			}
		}
		else
		{
			foreach (UnitInformation unitInformation in unitGroupInfo.UnitInformations)
			{
				// Spell "ud_3_02" skips air units.
				if (unitInformation.UnitType != UnitType.Air || spell.UniqueID != "ud_3_02")
				{
					float multiplier = ((spell.UnitStatus != UnitStatus.SlowSpell) ? 1f : STUNSPELLWORTHMULTIPLIER);
					if (unitInformation.CostPerSingleUnit == 0f && unitInformation.UnitStatus != UnitStatus.None && unitInformation.UnitStatus != UnitStatus.AttackSpell)
					{
						// Zero-cost units with real status are valued as if they cost 5.
						worth += multiplier * (Mathf.Clamp(spell.Damage / unitInformation.MaxHealth, 0f, 1f) * 5f) / spell.CostPerSingleUnit;
					}
					else
					{
						// Damage 200, unit max health 400, unit cost 3, spell cost 4 gives 0.375,
						// or 0.5625 for a SlowSpell.
						worth += multiplier * (Mathf.Clamp(spell.Damage / unitInformation.MaxHealth, 0f, 1f) * unitInformation.CostPerSingleUnit) / spell.CostPerSingleUnit;
					}
				}
			}
		}
		return worth;
	}

	private UnitGroupInformation GetUnitGroupFromCluster(Cluster cluster)
	{
		// Entities whose config UnitType is None are dropped from the group.
		List<Entity> list = new List<Entity>();
		foreach (Entity item in cluster.EntitiesInCluster)
		{
			if (item.Model.EntityConfig.UnitType != UnitType.None)
			{
				list.Add(item);
			}
		}
		return new UnitGroupInformation(list);
	}

	/// <summary>
	/// Empty override; this event causes no reaction.
	/// </summary>
	protected override void HandleOwnBaseBuildingStartsShooting(BaseBuildingInformation baseBuildingInfo)
	{
	}

	protected override void HandleUnitEnteredAreaAtPos(UnitInformation newUnitInfo, AreaPosition pos)
	{
		// Reacts only in Conquest, only to enemy units, and only when they enter the Center area.
		if (GameManager.Instance.CurrentMatchConfig.GameMode != GameMode.Conquest || newUnitInfo.EntityRepresenting.Model.PlayerSlotBelongingTo != EnemyPlayer.Slot || pos != AreaPosition.Center)
		{
			return;
		}
		if (newUnitInfo.IsAtPos(AreaPosition.LeftLane))
		{
			DefendPlattform(Lane.left);
		}
		else if (newUnitInfo.IsAtPos(AreaPosition.MiddleLane))
		{
			DefendPlattform(Lane.middle);
		}
		else
		{
			DefendPlattform(Lane.right);
		}
	}

	/// <summary>
	/// On equal ranges the earlier unit is kept, since the comparison is strict.
	/// </summary>
	private UnitInformation findUnitWithHeighestRange(List<UnitInformation> units)
	{
		if (units == null || units.Count == 0)
		{
			return null;
		}
		if (units.Count == 1)
		{
			return units[0];
		}
		UnitInformation unitInformation = units[0];
		for (int i = 1; i < units.Count; i++)
		{
			if (units[i].Range > unitInformation.Range)
			{
				unitInformation = units[i];
			}
		}
		return unitInformation;
	}

	/// <summary>
	/// Left is checked before right; anything else counts as middle.
	/// </summary>
	private Lane getLaneForUnit(UnitInformation unitInfo)
	{
		if (unitInfo.IsAtPos(AreaPosition.LeftLane))
		{
			return Lane.left;
		}
		if (unitInfo.IsAtPos(AreaPosition.RightLane))
		{
			return Lane.right;
		}
		return Lane.middle;
	}

	private bool PlayUnitWithMinRange(Lane lane, float minRange)
	{
		bool result = false;
		// Only affordable Normal cards are considered, and the longest-ranged one must reach
		// minRange, for example 8 in Siege.
		List<UnitInformation> units = CardsInHand.FindAll((UnitInformation x) => x.TotalCost < ControlledPlayer.CurrentEnergyPoints && x.UnitStatus == UnitStatus.Normal);
		UnitInformation unitWithHeighestRange = findUnitWithHeighestRange(units);
		if (unitWithHeighestRange != null && unitWithHeighestRange.Range >= minRange)
		{
			SpawnPositionInfo spawnPositionInfo = GenerateRandomSpawnPos(lane, UnitStatus.Normal);
			if (spawnPositionInfo == null)
			{
				return false;
			}
			PlayCard(unitWithHeighestRange, spawnPositionInfo.transform.position);
			result = true;
			UnityEngine.Debug.Log("played unit with " + minRange + " range in lane " + lane);
		}
		return result;
	}

	private bool PlayTankCombo(Lane lane)
	{
		bool result = false;
		UnityEngine.Debug.Log("Try to PlayTankCombo: " + lane);
		// With a tank in hand, the cheapest tank is played now and a Normal unit is queued as the
		// follow-up.
		if (GetPlayableCardUnitInfosOfType(UnitStatus.Tank).Count == 0)
		{
			// Otherwise the previewed next card may serve as the tank. With energy 8, a normal
			// unit costing 3 and the tank costing 4, 7 < 8 queues the normal unit and tries the
			// tank. With energy 7, 7 < 8 only passes the second test, so the normal unit is played
			// now and the tank is queued.
			if (NextCard.UnitStatus == UnitStatus.Tank && NextCard.TotalCost < (int)ControlledPlayer.CurrentEnergyPoints)
			{
				if (GetCheapestUnitOfType(UnitStatus.Normal) != null)
				{
					if (GetCheapestUnitOfType(UnitStatus.Normal).TotalCost + NextCard.TotalCost < (int)ControlledPlayer.CurrentEnergyPoints)
					{
						UnityEngine.Debug.Log("Playing normal Unit Tank Combi, with tank being still in preview");
						setNextUnitToSpawn(UnitStatus.Normal, lane);
						TryToPlayUnitInType(lane, UnitStatus.Tank, true);
						result = true;
					}
					else if (GetCheapestUnitOfType(UnitStatus.Normal).TotalCost + NextCard.TotalCost < (int)ControlledPlayer.CurrentEnergyPoints + 1)
					{
						UnityEngine.Debug.Log("Playing normal Unit Tank Combi, with tank being still in preview and having 1 energy missing");
						TryToPlayUnitInType(lane, UnitStatus.Normal, true);
						setNextUnitToSpawn(UnitStatus.Tank, lane);
						result = true;
					}
				}
			}
			else
			{
				UnityEngine.Debug.Log("No Tank In Sight");
			}
		}
		else
		{
			UnityEngine.Debug.Log("Playing Tank Combo");
			TryToPlayUnitInType(lane, UnitStatus.Tank, true);
			setNextUnitToSpawn(UnitStatus.Normal, lane);
			result = true;
		}
		// True whenever a combo branch ran, without checking whether TryToPlayUnitInType placed a
		// card.
		return result;
	}

	private bool TryToPlayUnitInType(Lane lane, UnitStatus unitType, bool cheapestFirst)
	{
		bool result = false;
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(unitType);
		// A single playable card is played directly. With several, cheapestFirst picks the
		// cheapest, otherwise the most expensive.
		if (playableCardUnitInfosOfType.Count == 1)
		{
			spawnCardAtRandomSpotInLane(lane, playableCardUnitInfosOfType[0]);
			result = true;
		}
		else if (playableCardUnitInfosOfType.Count > 1)
		{
			if (cheapestFirst)
			{
				spawnCardAtRandomSpotInLane(lane, GetCheapestUnitOfType(unitType));
			}
			else
			{
				spawnCardAtRandomSpotInLane(lane, GetMostExpansiveUnitOfType(unitType));
			}
			result = true;
		}
		return result;
	}

	private UnitInformation GetCheapestUnitOfType(UnitStatus unitType)
	{
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(unitType);
		if (playableCardUnitInfosOfType == null || playableCardUnitInfosOfType.Count == 0)
		{
			return null;
		}
		if (playableCardUnitInfosOfType.Count == 1)
		{
			return playableCardUnitInfosOfType[0];
		}
		UnitInformation unitInformation = playableCardUnitInfosOfType[0];
		// Strict comparison keeps the earlier card on equal cost.
		for (int i = 1; i < playableCardUnitInfosOfType.Count; i++)
		{
			if (playableCardUnitInfosOfType[i].TotalCost < unitInformation.TotalCost)
			{
				unitInformation = playableCardUnitInfosOfType[i];
			}
		}
		return unitInformation;
	}

	private UnitInformation GetMostExpansiveUnitOfType(UnitStatus unitType)
	{
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(unitType);
		if (playableCardUnitInfosOfType == null)
		{
			return null;
		}
		if (playableCardUnitInfosOfType.Count == 1)
		{
			return playableCardUnitInfosOfType[0];
		}
		UnitInformation unitInformation = playableCardUnitInfosOfType[0];
		// Strict comparison keeps the earlier card on equal cost.
		for (int i = 1; i < playableCardUnitInfosOfType.Count; i++)
		{
			if (playableCardUnitInfosOfType[i].TotalCost > unitInformation.TotalCost)
			{
				unitInformation = playableCardUnitInfosOfType[i];
			}
		}
		return unitInformation;
	}

	private int GetMostExpansiveCardPriceInHand()
	{
		// Returns 0 for an empty hand.
		int result = 0;
		foreach (UnitInformation item in CardsInHand)
		{
			if (item.TotalCost > result)
			{
				result = item.TotalCost;
			}
		}
		return result;
	}

	private void setNextUnitToSpawn(UnitStatus unitType, Lane lane)
	{
		// Stores the queued unit and its lane for UpdateAIBehaviour to retry.
		nextUnitToSpawn = unitType;
		currentAttackLane = lane;
	}

	private bool useSpellIfItCanDestroyBaseBuilding()
	{
		List<UnitInformation> playableCardUnitInfosOfType = GetPlayableCardUnitInfosOfType(UnitStatus.AttackSpell);
		if (playableCardUnitInfosOfType == null || playableCardUnitInfosOfType.Count == 0)
		{
			return false;
		}
		// Takes the first enemy building, in list order, for which any attack spell's TowerDamage
		// strictly exceeds its remaining health, such as 300 against 250. It returns that
		// placement's result without trying other pairs.
		foreach (BaseBuildingInformation enemyBaseBuilding in EnemyBaseBuildings)
		{
			foreach (UnitInformation item in playableCardUnitInfosOfType)
			{
				if (item.TowerDamage > enemyBaseBuilding.RemainingHealth)
				{
					return placeSpellAtBuilding(item, enemyBaseBuilding);
				}
			}
		}
		return false;
	}

	private bool placeSpellAtBuilding(UnitInformation spell, BaseBuildingInformation tower)
	{
		// Among the clusters that contain the tower's entity, aims at the one whose enemy group
		// has the highest total cost.
		List<Cluster> list = ClusterSystem.CalculateClustersForEntities(EnemyPlayer.OwnedEntities, spell.AreaDamageRadius);
		Vector2 vector = default(Vector2);
		vector = new Vector2();
		// Starting at -1 lets a zero-cost group qualify.
		int num = -1;
		foreach (Cluster item in list)
		{
			UnitGroupInformation unitGroupFromCluster = GetUnitGroupFromCluster(item);
			foreach (ClusterNode element in item.Elements)
			{
				if (element.Entity == tower.UnitInformation.EntityRepresenting && unitGroupFromCluster.TotalCost > num)
				{
					num = unitGroupFromCluster.TotalCost;
					vector = item.Centre;
				}
			}
		}
		// A zero vector is treated as no cluster found, and no card is played.
		if (vector != default(Vector2))
		{
			PlayCard(spell, vector);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Empty override; game time changes cause no reaction.
	/// </summary>
	protected override void HandleGameTimeChanged(float newGameTime)
	{
	}
}
