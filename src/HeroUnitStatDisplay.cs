/*
 * Passes a hero unit's health, move speed and lifetime to three stat display elements, each with 0
 * for its other two arguments.
 */
using UnityEngine;

public class HeroUnitStatDisplay : MonoBehaviour
{

	[SerializeField] private StatDisplayElement healthDisplay;
	[SerializeField] private StatDisplayElement moveSpeedDisplay;
	[SerializeField] private StatDisplayElement lifeTimeDisplay;

	public void Initialise(float health, float moveSpeed, float LifeTime)
	{
		healthDisplay.Initialise(health, 0f, 0);
		moveSpeedDisplay.Initialise(moveSpeed, 0f, 0);
		lifeTimeDisplay.Initialise(LifeTime, 0f, 0);
	}
}
