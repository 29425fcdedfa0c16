/*
 * Plays a launch sound one second after the entity is dropped. Plays an impact sound whenever the
 * model fires the "NukeImpactDamage" generic event. The event subscription made in Setup is
 * removed when the behaviour is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_NukeSoundHandler : EntityBehaviourBase<EntityView>
{

	public AudioSource LaunchSound;
	public AudioSource ImpactSound;

	public override string BehaviourId {
		get {
			return "NukeSoundHandler";
		}
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		Model.OnGenericEvent += HandleGenericEvent;
	}

	private void HandleGenericEvent(string eventName, object ignoredValue)
	{
		if(eventName=="NukeImpactDamage")
		{
			// Each matching event plays the sound again, restarting it if it is already playing.
			ImpactSound.Play();
		}
	}

	protected override void HandleEntityDropped()
	{
		// The delay runs as a coroutine on this component, so it stops if the GameObject is
		// deactivated or destroyed before the second has passed.
		StartCoroutine(Co_DelayBeforePlayingLauncHSound());
	}

	private IEnumerator Co_DelayBeforePlayingLauncHSound()
	{
		yield return new WaitForSeconds(1f);
		LaunchSound.Play();
	}

	protected override void OnDestroyBehaviour()
	{
		base.OnDestroyBehaviour();
		Model.OnGenericEvent -= HandleGenericEvent;
	}
}
