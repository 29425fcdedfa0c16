/*
 * Shows one player's energy (commando points) as a fill bar during a match. It starts empty, and
 * once Level reports that players exist it binds to either the local player or the enemy. It then
 * follows energy changes for the fill, the number and the gain indicator, and max energy changes
 * for the divider marks between energy units. Changes to the hand or to the selected cards resize
 * a cost overlay, which is colored by whether current energy covers the total cost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CommandoPointsBar : FillBar {

	/// <summary>
	/// Server selects the local player's faction slot, and any other value selects the enemy slot.
	/// </summary>
	public PlayerClientType PlayerClientTypeToRepresent;
	private Player PlayerToRepresent;

	[SerializeField]
	private List<RectTransform> Splits;
	private float PreviousMaxEnergyAmount;

	[SerializeField]
	private Text commandoPointTF;

	public GameObject GainEnergyIndicator;
	public UnitCostIndicatorData CostIndicatorData;

	public Animator VisAnimator;

	private void Start() {
		Level.Instance.OnPlayersCreated += SetupForPlayer;
		Init(0);
	}

	private void Init(float value) {
		// MaxValue of 1 with value 0 gives an empty bar until the player's real maximum is known.
		MaxValue = 1;
		CurrentValue = value;
		UpdateFill();
	}

	private void SetupForPlayer() {
		if( PlayerClientTypeToRepresent == PlayerClientType.Server ) {
			PlayerToRepresent = Level.Instance.GetPlayerForSlot(GameManager.Instance.LocalPlayerFaction);
		}
		else {
			PlayerToRepresent = Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(GameManager.Instance.LocalPlayerFaction));
		}

		// cp stuff
		PlayerToRepresent.OnEnergyPointsChanged += UpdateFillWithCP;

		MaxValue = PlayerToRepresent.MaxEnergyPoints;
		// Kept so SetSplits knows how many dividers were active before a capacity change.
		PreviousMaxEnergyAmount = MaxValue;
		PlayerToRepresent.OnMaxEnergyChanged += HandleMaxEnergyChanged;

		Level.Instance.OnEntitiesInHandAmountChanged += HandleUnitsToPlayAmountChanged;

		Level.Instance.OnCardsSelectedAmountChanged += HandleUnitsToPlayAmountChanged;
	}

	/// <summary>
	/// The overlay shows only when at least one unit is involved. Its width is the cost as a
	/// fraction of max energy, e.g. cost 3 with max 10 gives anchorMax.x 0.3.
	/// </summary>
	private void HandleUnitsToPlayAmountChanged(int amount, int totalCosts) {
		bool isMore = amount > 0;
		CostIndicatorData.IsVisible = isMore;
		CostIndicatorData.TotalEnergyCosts = totalCosts;
		CostIndicatorData.Root.SetActive(isMore);

		if( isMore ) {
			float newAnchorMax = totalCosts / MaxValue;
			RectTransform rectT = CostIndicatorData.ImgIndicator.transform as RectTransform;
			rectT.anchorMax = new Vector2(newAnchorMax, 1);
		}
	}

	private void UpdateFillWithCP(float value) {
		if( commandoPointTF != null ) {
			// The label shows the value truncated to an integer, e.g. 4.7 shows "4".
			commandoPointTF.text = ((int) value).ToString();
		}
		CurrentValue = value;
		this.UpdateFill();

		bool bIsMaxEnergyPoints = CurrentValue >= PlayerToRepresent.MaxEnergyPoints;
		// The gain indicator is visible only while energy is below the player's maximum.
		GainEnergyIndicator.gameObject.SetActive(!bIsMaxEnergyPoints);

		// The overlay color is re-evaluated only when energy changes, using the total cached by
		// HandleUnitsToPlayAmountChanged.
		if( CostIndicatorData.IsVisible ) {
			if( CurrentValue >= CostIndicatorData.TotalEnergyCosts ) {
				CostIndicatorData.ImgIndicator.color = CostIndicatorData.ColorEnoughEnergy;
			}
			else {
				CostIndicatorData.ImgIndicator.color = CostIndicatorData.ColorInsufficientEnergy;
			}
		}
	}

	private void HandleMaxEnergyChanged(float newAmount) {
		SetSplits((int) newAmount);
		MaxValue = newAmount;
	}

	private void SetSplits(int amount) {

		// Places amount - 1 dividers at (i + 1) / amount: with 4 energy they sit at 0.25, 0.5 and
		// 0.75. Missing dividers are cloned from the first one into the same parent.
		for( int i = 0; i < amount - 1; i++ ) {
			if( Splits.Count - 1 < i ) {
				//we need to create new ones because capacity got higher
				Splits.Add(Instantiate(Splits[0], Splits[0].transform.parent));
			}
			if( Splits[i].gameObject.activeSelf == false ) {
				Splits[i].gameObject.SetActive(true);
			}
			Splits[i].anchorMin = new Vector2((i + 1) * 1.0f / amount, 0);
			Splits[i].anchorMax = new Vector2((i + 1) * 1.0f / amount, 1);
		}

		//if the new capacity is lower, just deactivate the superflous splits
		if( amount < PreviousMaxEnergyAmount ) {
			// E.g. going from 6 to 4 hides Splits[3] and Splits[4], the two dividers no longer
			// needed.
			for( int i = amount; i < PreviousMaxEnergyAmount; i++ ) {
				Splits[i - 1].gameObject.SetActive(false);
			}
		}

		PreviousMaxEnergyAmount = amount;
	}

	public void SetVisibility(bool newVisState) {
		VisAnimator.SetBool("on", newVisState);
	}

	void OnDestroy() {
		// Null checks let teardown proceed when the player was never bound or the level is already
		// gone.
		if( PlayerToRepresent != null ) {
			PlayerToRepresent.OnMaxEnergyChanged -= HandleMaxEnergyChanged;
		}
		if( Level.Instance != null ) {
			Level.Instance.OnEntitiesInHandAmountChanged -= HandleUnitsToPlayAmountChanged;
		}
	}

	[Serializable]
	public class UnitCostIndicatorData {
		public GameObject Root;
		public Image ImgIndicator;

		public Color ColorEnoughEnergy;
		public Color ColorInsufficientEnergy;

		public bool IsVisible = false;
		public int TotalEnergyCosts = 0;
	}
}
