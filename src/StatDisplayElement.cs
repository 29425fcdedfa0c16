/*
 * Shows one stat value, optionally as a min-max range, in one of two modes. One mode shows a
 * static value. The other shows the old value with a "+diff" label and counts up to the new value,
 * using InvokeRepeating to call UpdateValues every 0.05 seconds after a one-second delay until the
 * shared lerp fraction reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatDisplayElement : MonoBehaviour {
	[SerializeField]
	private Text valueTF;

	[SerializeField]
	private Text diffTF;

	[SerializeField]
	private bool showNoDecimal;

	private float oldValue;
	private float newValue;
	private float oldMax;
	private float newMax;
	private float lerp = 0f;
	private const float interval = 0.05f;


	// HP BOOSTS
	public void Initialise( float val, float max = 0, int dontShowUntil = 0 ) {
		// Values at or below dontShowUntil hide the element; with the default of 0, a zero or
		// negative value hides it.
		if( val <= dontShowUntil ) {
			gameObject.SetActive( false );
			return;
		} else {
			gameObject.SetActive( true );
		}

		if( showNoDecimal ) {
			// A max of 0 means no range. With showNoDecimal, val 12.6 and max 0 show "13", and val
			// 12.6 with max 20 shows "13 - 20".
			valueTF.text = max == 0 ? val.ToString( "F0" ) : val.ToString( "F0" ) + " - " + max.ToString( "F0" );
		} else {
			valueTF.text = max == 0 ? val.ToString() : val.ToString() + " - " + max.ToString();
		}

		diffTF.text = string.Empty;
	}

	public void Initialise( float oldVal, float newVal, float oldMax = 0, float newMax = 0, bool bAnimate = true ) {
		oldValue = oldVal;
		newValue = newVal;
		this.oldMax = oldMax;
		this.newMax = newMax;

		// Only a zero new value hides the element; the old value may be zero.
		if( newValue == 0 ) {
			gameObject.SetActive( false );
			return;
		}

		gameObject.SetActive( true );

		valueTF.text = oldValue.ToString();
		diffTF.text = string.Empty;

		if( oldValue != newValue ) {
			float diff = newValue - oldValue;
			if( oldMax == 0 ) {
				valueTF.text = oldValue.ToString();
				diffTF.text = "+" + diff.ToString();
			} else {
				float diff2 = newMax - oldMax;
				valueTF.text = oldValue.ToString() + " - " + oldMax.ToString();
				// Range example: old 10-20 and new 15-30 show "10 - 20" next to "+5 - 10".
				diffTF.text = "+" + diff.ToString() + " - " + diff2.ToString();
			}
			if( bAnimate ) {
				InvokeRepeating( "UpdateValues", 1f, interval );
			}
		} else {
			if( oldMax == 0 ) {
				valueTF.text = oldValue.ToString();
			} else {
				valueTF.text = oldValue.ToString() + " - " + oldMax.ToString();
			}
		}
	}

	public void UpdateValues() {
		// lerp grows by 0.05 per call, so the count takes about twenty calls; Mathf.Lerp clamps
		// the fraction at 1.
		lerp += interval;
		if( oldMax == 0 ) {
			valueTF.text = Mathf.Lerp( oldValue, newValue, lerp ).ToString( showNoDecimal ? "F0" : string.Empty );
		} else {
			valueTF.text = Mathf.Lerp( oldValue, newValue, lerp ).ToString( showNoDecimal ? "F0" : string.Empty ) + " - " + Mathf.Lerp( oldMax, newMax, lerp ).ToString( showNoDecimal ? "F0" : string.Empty );
		}
		// Resetting lerp lets a later animation start from the old value again. diffTF keeps its
		// "+diff" text after the count ends.
		if( lerp >= 1f ) {
			lerp = 0f;
			CancelInvoke( "UpdateValues" );
		}
	}
}
