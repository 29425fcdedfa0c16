/*
 * Fills one farm option in the clan farm list with its name, description, level stats, pictures
 * and cost, taken from the farm data table for the given type and level. Initialise must be called
 * before OnClick, since it stores the plot index, type, change flag and backend callback that
 * OnClick forwards. OnClick compares the clan's currency with the level's upgrade cost and either
 * asks the backend to unlock the farm on that plot or shows a localized error popup.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class FarmTypeButton : MonoBehaviour {

	private int plotIndex;
	private ClanFarmType type;
	private Action<BackendErrorCode> callback;
	private bool changeFarmType;

	[SerializeField] private Image buildingPicture;
	[SerializeField] private Image iconHolder;
	[SerializeField] private Sprite[] icons;

	private clanFarmDataMatrix upgradeData;

	[SerializeField] private Text farmNameTF;
	[SerializeField] private Text farmDescriptionTF;
	[SerializeField] private Text levelTF;

	[SerializeField] private Text productionTF;
	[SerializeField] private Image ImgProductionIcon;

	[SerializeField] private Text storageTF;
	[SerializeField] private Image ImgStorageIcon;

	public List<Sprite> ProducedGoodIcons;

	[SerializeField] private Text constructionTimeTF;
	[SerializeField] private Text costTF;


	public void Initialise(int plotIndex, ClanFarmType type, Action<BackendErrorCode> callback, int level, bool changeFarmType = false) {
		this.plotIndex = plotIndex;
		this.type = type;
		this.callback = callback;
		this.changeFarmType = changeFarmType;

		// name and desc
		farmNameTF.text = StringUtility.GetLocalizedString(type.ToString());
		// Localization keys are the enum name and the enum name plus "_desc".
		farmDescriptionTF.text = StringUtility.GetLocalizedString(type.ToString() + "_desc");

		// data
		upgradeData = clanFarmDataMatrix.GetFarmDataByFarmType(type)[level - 1];

		// level text
		levelTF.text = StringUtility.GetLocalizedString("level") + " " + level.ToString();

		//production
		productionTF.text = upgradeData.production.ToString();


		//storage
		storageTF.text = upgradeData.max.ToString();

		//upg time
		constructionTimeTF.text = upgradeData.upgTime.ToString() + "H";


		// pic
		string name = type.ToString() + "_" + level.ToString() + "_icon";
		buildingPicture.sprite = GlobalAppData.instance.GetUnitIcon(name);


		//icons
		ImgProductionIcon.sprite = GetIconForProducedGoodFromFarmType(type);
		ImgStorageIcon.sprite = GetIconForProducedGoodFromFarmType(type);

		this.UpdateIcon();

		this.UpdateCostDisplay();
	}

	private Sprite GetIconForProducedGoodFromFarmType(ClanFarmType type) {
		string producedGoodIconId = GetProdIconFromFarmType(type);
		// Matches by sprite asset name. Types outside the three handled cases give an empty id,
		// and Find then returns null when no sprite has that name.
		return ProducedGoodIcons.Find(x => x.name == producedGoodIconId);
	}

	private string GetProdIconFromFarmType(ClanFarmType type) {
		switch ( type ) {
			case ClanFarmType.XPFarm:
				return "ui_xp_icon";
			case ClanFarmType.GoldFarm:
				return "ui_coin_icon";
			case ClanFarmType.ChestFarm:
				return "ui_box_icon";
			default:
				return string.Empty;
		}
	}

	private void UpdateIcon() {
		// The first icon belongs to the farm type whose numeric value is 2. Lower values would
		// give a negative index.
		this.iconHolder.sprite = icons[(int) type - 2];
	}

	private void UpdateCostDisplay() {
		int normalCost = upgradeData.upgCostSC;
		this.costTF.text = normalCost.ToString();
	}

	public void OnClick() {
		// Compares against the clan's currency, not the player's, and an equal balance is enough.
		long balance = ClanData.Current.clanCurrency;
		int normalCost = upgradeData.upgCostSC;
		if( balance >= normalCost ) {
			GlobalAppData.instance.GetBackendManager().UnlockClanFarm(plotIndex, type, changeFarmType, callback);
		}
		else {
			ClanCityUIHandler.instance.ShowErrorMessage(StringUtility.GetLocalizedString("errorHeader"), StringUtility.GetLocalizedString("notEnoughClanSC"));
		}
	}

}
