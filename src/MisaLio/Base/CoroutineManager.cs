/*
 * Runs coroutines for code that has no MonoBehaviour of its own. The first instance constructed
 * creates a hidden runner GameObject that persists across scene loads and registers itself as
 * Instance. Later constructions skip setup and are not stored. Coroutines are started and stopped
 * on that runner.
 */
using System.Collections;
using UnityEngine;

namespace MisaLio.Base
{
    public class CoroutineManager {
        private static CoroutineManager _instance;

        private GameObject CoroutineRunnerGO;
        private MonoBehaviour CoroutineRunner;

        public CoroutineManager() {

            // Only the first instance creates a runner.
            if (_instance != null) {
                return;
            }
            
            Setup();
            _instance = this;
        }

        public static CoroutineManager Instance => _instance;

        private void Setup() {
            CreateCoroutineRunnerGO();
        }

        private void CreateCoroutineRunnerGO() {
            CoroutineRunnerGO = new GameObject("CM_CoroutineRunner");
            CoroutineRunner = CoroutineRunnerGO.AddComponent<EmptyMonoBehaviour>();
            // Keeps the runner, and so its running coroutines, alive across scene loads.
            Object.DontDestroyOnLoad(CoroutineRunnerGO);
        }

        public Coroutine RunCoroutine(IEnumerator routine) {
            return CoroutineRunner.StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine) {
            // Skipped when there is no registered instance or the runner is gone.
            if ((Instance != null) && (CoroutineRunner != null)) {
                CoroutineRunner.StopCoroutine(routine);
            }
        }

        private class EmptyMonoBehaviour : MonoBehaviour {
        }
    }
}
