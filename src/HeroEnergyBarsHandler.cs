using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Contains three animators and assigns them values based on a player's hero energy.
/// </summary>
public class HeroEnergyBarsHandler : MonoBehaviour {

	/// <summary>
	/// Bar elements.
	/// </summary>
	public List<HeroEnergyBarElement> HeroEnergyBarElements;

  /// <summary>
  /// The player client this handler uis representing.
  /// </summary>
  public PlayerClientType PlayerClientToRepresent;

  /// <summary>
  /// Icon that has an oberlaying fm anim representing the cd.
  /// </summary>
  public Image ImgHeroUnitIconCD;

	/// <summary>
	/// The player this hero energy display is representing.
	/// </summary>
	private Player TargetPlayer;

	/// <summary>
	/// If this is still active.
	/// </summary>
	private bool IsActive = true;

	/// <summary>
	/// Initial setup.
	/// </summary>
	public void Setup(Player targetPlayer)
	{
		TargetPlayer = targetPlayer;
		TargetPlayer.OnHeroEnergyChanged += HandleHeroEnergyChanged;

		// Setup exactly as many bars as there are, well, thresholds.
		for (int i = 0; i < TargetPlayer.HeroMechanic.HeroChargeThresholds.Count; ++i)
		{
			HeroEnergyBarElement currentElement = HeroEnergyBarElements[i];

			// The float max fill value this element represents.
			float maxFillForThis = TargetPlayer.HeroMechanic.HeroChargeThresholds[i];
			float minFillForThis = 0f;

			// The min value is the prev element's max value.
			if (i > 0)
			{
				// Thresholds must be ascending fractions of 1, since elements divide energy by
				// 100.
				minFillForThis = TargetPlayer.HeroMechanic.HeroChargeThresholds[i - 1];
			}
			currentElement.Setup(minFillForThis, maxFillForThis);
		}

		// Show and overlay animator if needed.
		if (ImgHeroUnitIconCD != null)
		{
			// Starts fully covered; the cover shrinks as the first segment fills.
			ImgHeroUnitIconCD.fillAmount = 1f;
			ImgHeroUnitIconCD.gameObject.SetActive(true);
		}

		UpdateBarFillsForValue(TargetPlayer.HeroEnergy);
	}

	/// <summary>
	/// Handlers the incoming events to change the hero energy.
	/// </summary>
	private void HandleHeroEnergyChanged(float newValue)
	{
		if (!IsActive) { return; }

		UpdateBarFillsForValue(newValue);
	}

  /// <summary>
  /// Updates the overll bar fill to a given value.
  /// </summary>
	private void UpdateBarFillsForValue(float newValue)
	{
		foreach(HeroEnergyBarElement bar in HeroEnergyBarElements)
		{
			bar.UpdatForFill(newValue);
		}

		if(ImgHeroUnitIconCD != null)
		{
			// Cooldown cover shows the unfilled part of the first segment, so it clears once that
			// segment is full.
			ImgHeroUnitIconCD.fillAmount = 1f - HeroEnergyBarElements[0].ImgFill.fillAmount;
		}
	}

	/// <summary>
	/// Called when destroyed.
	/// </summary>
	public void OnDestroy()
	{
		// If the setup was aborted before.
		if (TargetPlayer == null) { return; }

		// Remove the event listener.
		TargetPlayer.OnHeroEnergyChanged -= HandleHeroEnergyChanged;
	}

	public void SetActivation(bool newActivationState)
	{
		IsActive = newActivationState;

		if (newActivationState)
		{
			// Catches up on energy changes missed while inactive; needs Setup to have run first.
			UpdateBarFillsForValue(TargetPlayer.HeroEnergy);
		}
	}
}
