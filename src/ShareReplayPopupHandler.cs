/*
 * Shows the two player names of a replay and sends its id with the typed message to the clan;
 * Setup must run before ShareReplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareReplayPopupHandler : MonoBehaviour {
	public Text TxtPlayerName;
	public Text TxtEnemyName;
	public InputField IPMessage;

	private ReplayInfo CurrentReplayInfo;

	public void Setup( ReplayInfo replayInfo ) {
		CurrentReplayInfo = replayInfo;
		TxtPlayerName.text = replayInfo.PlayerInfos[0].Name;
		TxtEnemyName.text = replayInfo.PlayerInfos[1].Name;
	}

	public void ShareReplay() {
		BackendManager.Instance.ShareReplayWithClan( CurrentReplayInfo.ReplayId, IPMessage.text );
	}
}
