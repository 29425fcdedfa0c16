/*
 * Holds optional layout references. AdjustGameRoom sets a square aspect ratio fitted in its
 * parent, shows the blocker object, disables the rect mask and makes the canvas scaler match
 * height only; any reference left unassigned is skipped.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIFitter : MonoBehaviour {
    
    [SerializeField] AspectRatioFitter aspFitter = null;
    [SerializeField] RectTransform facebookBlocker = null;
    [SerializeField] RectMask2D rectMask = null;
    [SerializeField] CanvasScaler canvasScaler = null;


    void Start() { }

    private void AdjustGameRoom() {

        if (aspFitter){
            aspFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            aspFitter.aspectRatio = 1;
            aspFitter.enabled = true;
        }

        if (facebookBlocker) {
            facebookBlocker.gameObject.SetActive(true);
        }

        if (rectMask){
            rectMask.enabled = false;
        }

        if (canvasScaler){
            canvasScaler.matchWidthOrHeight = 1;
        }
    }
}
