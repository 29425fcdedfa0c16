/*
 * Binds one clan level config row to a list entry's level, XP, feature texts and icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.UI;

public class ClanLevelScrollingListEntryHandler : MonoBehaviour
{
	[SerializeField] Text levelTF;
	[SerializeField] Image clanIcon;
	[SerializeField] Text xpRequiredTF;
	[SerializeField] Text featureTF;
	[SerializeField] Image featureIcon;

	public List<Sprite> GameFeatureIcons;

	public void Initialise(clanLevelConfig data){
		levelTF.text = StringUtility.GetLocalizedString ("level") + " " +data.clanLevel.ToString();
		xpRequiredTF.text = data.xpBase.ToString();
		if (!String.IsNullOrEmpty (data.label)) {
			Debug.Log (StringUtility.GetLocalizedString (data.label));
			Debug.Log(data.maxPlayers);
			// The localized label is a format string whose {0} slot takes maxPlayers; without a
			// label the feature text is left unchanged.
			featureTF.text = String.Format (StringUtility.GetLocalizedString (data.label), data.maxPlayers);
		}
		// The icon is the sprite whose name equals iconId, or null if none matches.
		featureIcon.sprite = GameFeatureIcons.Find (x => x.name == data.iconId);
		// Every entry shows the current clan's emblem, so ClanData.Current must be set before this
		// runs.
		clanIcon.sprite = ClanData.GetClanEmblem (ClanData.Current.emblemID);
	}
}
