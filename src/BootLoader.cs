/*
 * Startup component that waits for the READ_EXTERNAL_STORAGE permission before doing anything. It
 * then initializes analytics and runs the ABTestManager coroutine, and loads scene index 1 from
 * that coroutine's callback. If permission is refused, the refusal callback is empty and the game
 * never starts.
 */
using UnityEngine;

public class BootLoader : MonoBehaviour
{
    private void Awake()
    {
    }

    void Start()
    {
        // Request READ_EXTERNAL_STORAGE permission if it is not granted yet
        if (UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE))
        {
            StartGame();
        }
        else
        {
            Debug.Log("[SSLog] Requesting READ_EXTERNAL_STORAGE permission");
            UniAndroidPermission.RequestPremission(AndroidPermission.READ_EXTERNAL_STORAGE, () =>
            {
                Debug.Log("[SSLog] Got READ_EXTERNAL_STORAGE permission");
                StartGame();
            }, () => { /* Can't continue without permission */ });
        }
    }

    private void StartGame()
    {
        AlmeliaDDNAManager.Initialize();
        StartCoroutine(ABTestManager.Initialize((success) =>
        {
            // The success flag is ignored, so scene 1 loads whether or not initialization
            // succeeded.
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
        }));
    }
}
