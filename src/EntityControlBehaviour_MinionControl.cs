/*
 * Manages a carrier's minions on top of the unit spawning it inherits. The model keeps
 * ControlledMinionsAmount (all owned minions, capped by MaxMinions) and MinionsInHangar (minions
 * ready to launch). SpawningUnits counts launches not yet created. A "ProduceUnit" stat tick adds
 * a minion, and OnMinionExit launches one. Each created minion takes a free swarm slot and joins
 * MinionsInPlay. The hangar opens when attacking starts and closes once attacking has stopped and
 * no minions remain in play.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityControlBehaviour_MinionControl : EntityControlBehaviour_SpawnUnits
{
    private const string LOG_TAG = "MinionControl";

	public List<Entity> MinionsInPlay;

	public List<SwarmPosition> SwarmPositions;

	/// <summary>
	/// Incremented for each SpawnUnit call in SpawnMinion and decremented when
	/// HandleLevelCreatedEntity receives the created minion.
	/// </summary>
	private int SpawningUnits;

	/// <summary>
	/// Goes from Closed to Open on attack. On stop it goes to Closed, or to WaitingForDrones until
	/// the last minion in play is gone.
	/// </summary>
	private HangarState HangarState;

	public GameObject SwarmAnimationObject;

	public FollowObject SwarmAnimationFollowObject;

	private Animator _swarmAnimator;
	/// <summary>
	/// Looked up once and cached.
	/// </summary>
	public Animator SwarmAnimator
	{
		get
		{
			if(_swarmAnimator == null)
			{
				_swarmAnimator = SwarmAnimationObject.GetComponent<Animator>();
			}
			return _swarmAnimator;
		}
	}

	public override string BehaviourId
	{
		get
		{
			return LOG_TAG;
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		Model.OnMinionExit += HandleExitMinion;
		Model.OnStartAttacking += HandleStartAttacking;
		Model.OnStopAttacking += HandleStopAttacking;
        Model.PrimaryWeaponAttackHandler.OnTargetChanged += UpdateAnimationFollowPos;
		HangarState = HangarState.Closed;

		// Every setup starts with one produced minion, if the cap allows.
		ProduceUnit ();
	}

	private void HandleStartAttacking(Entity self)
	{
		if(HangarState == HangarState.Closed)
		{
			// The open event fires only coming from Closed, so going back from WaitingForDrones to
			// Open does not fire it again.
			Model.FireOnOpenHangar();
		}
		HangarState = HangarState.Open;

		UpdateAnimationFollowPos (self);

	}

	private void HandleStopAttacking(Entity self)
    {
        if(MinionsInPlay.Count > 0)
        {
			HangarState = HangarState.WaitingForDrones;
        }
        else
        {
            HangarState = HangarState.Closed;
            Model.FireOnCloseHangar();
        }

		UpdateAnimationFollowPos (self);
	}

	/// <summary>
	/// The swarm animation follows the current attack target, or the own entity when there is none,
	/// and keeps the body's z.
	/// </summary>
	private void UpdateAnimationFollowPos(Entity self)
	{
		Entity targetEntity = Model.PrimaryWeaponAttackHandler.CurrentAttackTarget;
		if(targetEntity == null)
		{
			SwarmAnimationFollowObject.SetupForNewTarget(Model.OwnEntity.gameObject,Model.Body.transform.position.z);
        }
        else
        {
			SwarmAnimationFollowObject.SetupForNewTarget(targetEntity.gameObject, Model.Body.transform.position.z);
        }
    }

    private void HandleExitMinion()
    {
		// Launches only when the hangar holds more minions than are already being spawned: 2 in
		// the hangar with 1 spawning launches, 1 with 1 does not.
		if(Model.MinionsInHangar > SpawningUnits)
		{
			SpawnMinion ();
		}
    }
  
	public void SpawnMinion()
	{

		SpawnUnit (true);
		SpawningUnits++;
	}

	protected override void HandleStatModTicked (string statName, float statValue)
	{
		base.HandleStatModTicked (statName, statValue);
		if (statName == "ProduceUnit") {
			ProduceUnit ();
		}
	}

	/// <summary>
	/// With MaxMinions 3 and 3 controlled, nothing is produced; otherwise both the owned count and
	/// the hangar count go up by one.
	/// </summary>
	private void ProduceUnit()
	{
		if (Model.ControlledMinionsAmount < Model.EntityConfig.MaxMinions)
		{
			Model.ControlledMinionsAmount++;
			Model.MinionsInHangar++;
		}
	}

	/// <summary>
	/// Links the new minion to this master and to the first free slot. It sets the minion's home to
	/// the spawn position and moves it there. Then it books it out of the hangar and the spawning
	/// count.
	/// </summary>
	protected override void HandleLevelCreatedEntity(Entity createdEntity)
	{
		SwarmPosition freePos = GetFreeSwarmPosition ();
		if(freePos == null)
		{
			Debug.LogError("MinionControl:  No free spawn spots available for new minion!");
			return;
		}
		createdEntity.Model.MasterEntity = Model.OwnEntity;
		freePos.MinionAtPos = createdEntity;
		createdEntity.Model.MinionSwarmPos = freePos;
		createdEntity.Model.OnDestroyed += HandleMinionDestroyed;
		createdEntity.Model.MinionReturnTrans = spawnUnitPosition;
		MinionsInPlay.Add(createdEntity);
		createdEntity.transform.position = spawnUnitPosition.transform.position;
		Model.MinionsInHangar--;
		SpawningUnits--;
	}

	private void HandleMinionDestroyed(Entity minionEntity)
	{

		minionEntity.Model.OnDestroyed -= HandleMinionDestroyed;
		MinionsInPlay.Remove(minionEntity);
		minionEntity.Model.MinionSwarmPos.MinionAtPos = null;
		// A minion that died while going home, which means it docked, goes back into the hangar.
		// Any other death loses it and lowers the owned count, so ProduceUnit can replace it.
		if(minionEntity.Model.MinionGoHome)
		{
			Model.MinionsInHangar++;
		}
		else
		{
			Model.ControlledMinionsAmount--;
		}
		// Finishes a close that was postponed while minions were still out.
		if(HangarState == HangarState.WaitingForDrones)
		{
			if(MinionsInPlay.Count == 0)
			{
				HangarState = HangarState.Closed;
				Model.FireOnCloseHangar();
			}
		}
	}

	/// <summary>
	/// Picks the first free slot in list order, or null when all are taken.
	/// </summary>
	private SwarmPosition GetFreeSwarmPosition()
	{
		return SwarmPositions.Find(x=>x.PositionIsFree);
	}

	private void SetSwarmScale(float newSwarmScale)
	{
		SwarmAnimationObject.transform.localScale = Vector3.one * newSwarmScale;
	}

	protected override void HandleUnitDesroyed (Entity obj)
	{
		base.HandleUnitDesroyed (obj);
		MinionsInPlay.ForEach(x=> x.Model.OnDestroyed -= HandleMinionDestroyed);
		Model.OnStartAttacking -= HandleStartAttacking;
		Model.OnStopAttacking -= HandleStopAttacking;
		Model.OnMinionExit -= HandleExitMinion;
		Model.PrimaryWeaponAttackHandler.OnTargetChanged -= UpdateAnimationFollowPos;
	}
}
