/*
 * Singleton MonoBehaviour that lets other code start coroutines on its object; Instance is
 * whichever CoroutineManager ran Awake last, and is null before any has.
 */
using System.Collections;
using UnityEngine;


namespace Warzone.System
{
	public class CoroutineManager : MonoBehaviour
	{
        //-------------------------------------------------
        private static CoroutineManager _instance;

		//-------------------------------------------------
		public static CoroutineManager Instance { get { return _instance; } }

	    //-------------------------------------------------
		private void Awake() { _instance = this; }

        //-------------------------------------------------
		public Coroutine RunCoroutine(IEnumerator routine) { return StartCoroutine(routine); }
	}
}
