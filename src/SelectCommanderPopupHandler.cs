/*
 * Popup that lists commanders to choose from. Initialise rebuilds the grid: it destroys the
 * previous cards, sorts GlobalAppData's commander list in place by indexPos, and adds a card for
 * each commander except the current hand's. Each card gets a flag that is true when the commander
 * is not in the player's CommanderCollection. Picking a card changes the general, refreshes the
 * deck screen and closes the popup, even when closing was blocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectCommanderPopupHandler : MonoBehaviour {
	[SerializeField]
	private GridLayoutGroup cardScrollerContent;

	[SerializeField]
	private CommanderCardHandler UnitCardPrefab;

	private Action closeCallback;
	private bool bBlockClose = false;

	public void Initialise( Action closeCallback, bool bBlockClose = false ) {
		this.bBlockClose = bBlockClose;
		this.closeCallback = closeCallback;
		PopulateCardScroller();
	}
	
	private void PopulateCardScroller() {
		// Clear contents if it's not empty (ex. When DeckScreen is initialised multiple times)
		int childrenCount = cardScrollerContent.transform.childCount;
		if( childrenCount > 0 ) {
			// Destroy is deferred to the end of the frame, so the old children still exist during
			// this call and the new cards are added after them.
			for( int i = childrenCount - 1; i >= 0; i-- ) {
				GameObject.Destroy( cardScrollerContent.transform.GetChild( i ).gameObject );
			}
		}

		List<CommanderData> CommanderCards = GlobalAppData.instance.commanderData;
		// This sorts the shared list itself, so the new order persists in GlobalAppData.
		// Subtracting the indexPos values sorts them ascending; e.g. 2 and 5 give -3, so 2 comes
		// first.
		CommanderCards.Sort( ( CommanderData x, CommanderData y ) => {
			return x.indexPos - y.indexPos;
		} );

		foreach( CommanderData item in CommanderCards ) {
			// The commander of the current hand is left out of the list.
			if( string.Compare( item.uniqueID, GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].generalID ) == 0 ) {
				continue;
			}
			var newCard = Instantiate( UnitCardPrefab );
			bool enabled = GlobalAppData.instance.playerProfile.CommanderCollection.Contains( item.uniqueID );
			newCard.Initialise( item, OnGeneralSelection, !enabled );
			newCard.gameObject.transform.SetParent( cardScrollerContent.gameObject.transform, false );
		}
	}

	private void OnGeneralSelection( string id ) {
		GlobalAppData.instance.ChangePlayerGeneral( id );
		if( UIManager.instance != null ) {
			UIManager.instance.ReInitialiseDeckScreen();
		}

		// Clearing the block makes the close that follows a selection always run the close
		// callback.
		bBlockClose = false;
		ClosePopup();
	}

	public void ClosePopup() {
		// If tutorial instance exists, reset all tutorial UI to be safe
		var hook = GameObject.Find( "TutorialElements" );
		if( hook != null ) {
			TutorialUIManager manager = hook.GetComponent<TutorialUIManager>();
			if( manager != null ) {
				manager.OnTutorialButtonPressed( "selectCommander" );
			}
		}

		// The tutorial is notified before this check, so it hears about the close even when
		// closing is blocked.
		if( bBlockClose ) {
			return;
		}

		if( closeCallback != null ) {
			closeCallback();
		}
	}
}
