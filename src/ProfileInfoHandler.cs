/*
 * Shows the player's name, trophy count, clan name and clan emblem. Clan info comes from the
 * cached ClanData.Current when it is set, and otherwise from a request whose callback fills the
 * fields. Being kicked out of a clan re-requests the info through the same callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileInfoHandler : MonoBehaviour {
	[SerializeField]
	private Text nameTF;

	[SerializeField]
	private Text clanNameTF;

	[SerializeField]
	private Image clanEmblemHolder;

	[SerializeField]
	private Text trophiesCountTF;

	[SerializeField]
	private Sprite defaultClanSprite;

	private void Awake() {
		GlobalAppData.instance.OnKickedOutOfClan += Reload;
	}

	private void OnDestroy() {
		// GlobalAppData may already be gone during teardown, so the unsubscribe is skipped then.
		if( GlobalAppData.instance )
			GlobalAppData.instance.OnKickedOutOfClan -= Reload;
	}

	public void Initialise( ) {
		var profile = GlobalAppData.instance.playerProfile;

		nameTF.text = profile.username;
		trophiesCountTF.text = profile.trophies.ToString();

		if( ClanData.Current != null ) {
			ClanDataCallback( ClanData.Current );
		} else {
			Reload();
		}
	}

	private void Reload() {
		GlobalAppData.instance.RequestPlayerClanInfo( ClanDataCallback );
	}

	private void ClanDataCallback( ClanData data ) {
		// A null result or an empty clan name shows the localized no-clan text and the default
		// emblem.
		if( data == null || string.IsNullOrEmpty( data.clanName ) ) {
			clanNameTF.text = StringUtility.GetLocalizedString( "ingame_noClan" );
			clanEmblemHolder.sprite = defaultClanSprite;
		} else {
			if( clanNameTF != null ) {
				clanNameTF.text = data.clanName;
			}
			if( clanEmblemHolder != null ) {
				clanEmblemHolder.sprite = ClanData.GetClanEmblem( data.emblemID );
			}
		}
	}
}
