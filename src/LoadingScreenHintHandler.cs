using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a random localized tip on enable and a new one on each click, never the same tip twice in
/// a row when more than one exists.
/// </summary>
public class LoadingScreenHintHandler : MonoBehaviour {

    [SerializeField]
    private Text hintTF;   // A reference to the type Text

    private int lastPickedNumber = -1;

    private void OnEnable() {
        // Get a random hint to show the users
        showRandomLoadingScreenHint();
    }

    // Update is called once per frame
    void Update () {

        if (Input.GetMouseButtonUp(0)) {
            // Get a random hint to show the users
            showRandomLoadingScreenHint();

        }
        

    }

    /// <summary>
    /// Get a random hint to show the users
    /// </summary>
    private void showRandomLoadingScreenHint() {
        // Picked up a random object from all the loading screen hints
        loadingScreenHints hintText = GlobalAppData.instance.loadingScreenHintsList[getRandomNumber()];

        // Set the localised hint text
        hintTF.text = StringUtility.GetLocalizedString(hintText.uniqueID);
        
    }

    /// <summary>
    /// Get a new random number, but a number different than the last number picked
    /// </summary>
    private int getRandomNumber() {

        // With a single hint the repeat is accepted, otherwise the recursion would never end; an
        // empty list makes Range return 0 and the lookup fails.
        int count = GlobalAppData.instance.loadingScreenHintsList.Count;

        // Variable that store the random number
        int number = UnityEngine.Random.Range(0, count);

        if ( number == lastPickedNumber && count > 1) {
            return getRandomNumber();
        }else {
            lastPickedNumber = number;
            return number;
        }



    }

}
