/*
 * Shows or hides this overlay object and its loading spinner. Show makes the overlay visible and
 * sets the spinner. Hide deactivates the overlay and leaves the spinner's own state as it was.
 * SetShowState sets both at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastBlockerHandler : MonoBehaviour
{
    public GameObject LoadingSpinner;

    public void Show(bool showSpinner)
    {
        bool bLoadingIndicatorVis = showSpinner;
        LoadingSpinner.SetActive(bLoadingIndicatorVis);
        SetOwnVisState(true);
    }

    public void Hide()
    {
        SetOwnVisState(false);
    }

    public void SetShowState(bool newState, bool showSpinner)
    {
        bool bLoadingIndicatorVis = showSpinner;
        LoadingSpinner.SetActive(bLoadingIndicatorVis);
        SetOwnVisState(newState);
    }

    private void SetOwnVisState(bool newVisState)
    {
        this.gameObject.SetActive(newVisState);
    }
}
