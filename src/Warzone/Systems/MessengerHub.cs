using System.Collections.Generic;
using UnityEngine;

namespace Warzone.Systems {
	/// <summary>
	/// Communication between distant objects without having to know of their existence.
	/// </summary>
	public class MessengerHub : MonoBehaviour {
		/// <summary>
		/// MessageReceiverCallback combines the interface of the receiver and its delegate function.
		/// </summary>
		public struct MessageReceiverCallback {
			/// <summary>
			/// Object of receiving participant. Cast to interface type at which it is used.
			/// </summary>
			public object Receiver;

			/// <summary>
			/// Delegate function for the interface type of recv.
			/// </summary>
			public System.Action<object[]> Delegate;
		}


		public static MessengerHub Instance = null;
		
		private string LastMsg = "";

		/// <summary>
		/// Gets filled up at startup and when new receivers are registered.
		/// </summary>
		private MultiValueDictionary<MessageType, MessageReceiverCallback> RegisteredReceivers;


		/// <summary>
		/// Singleton instantiation.
		/// </summary>
		void Awake() {
			// The first instance survives scene loads and later duplicates destroy themselves.
			// Awake still runs on through the next step on a duplicate.
			if(Instance == null) {
				Instance = this;
				DontDestroyOnLoad(gameObject);
			} else if(Instance != this) {
				Destroy(gameObject);
			}

			RegisteredReceivers = new MultiValueDictionary<MessageType, MessageReceiverCallback>();
		}

		
		/// <summary>
		/// Registers a callback function for messages with msgtype.
		/// </summary>
		public void RegisterReceiver(object receiver, MessageType msgtype, System.Action<object[]> callback) {
			// Duplicate pairs are not checked, so a pair registered twice is called twice per
			// message.
			RegisteredReceivers.Add(msgtype, new MessageReceiverCallback { Receiver = receiver, Delegate = callback });
		}


		/// <summary>
		/// Unregisters a callback function for messages with msgtype.
		/// </summary>
		public void Unregister(object receiver, MessageType msgType, System.Action<object[]> callback) {
			if(!RegisteredReceivers.ContainsKey(msgType)) {
				string logMsg = string.Format("MessengerHub: Unable to unregister callback for receiver. No registered receiver for msgType '{0}' defined! Ignoring.", msgType.ToString());

				// Repeats of the same warning are suppressed until a different one is logged.
				if(LastMsg != logMsg) {
					Debug.LogWarning(logMsg);
				}

				LastMsg = logMsg;
				return;
			}


			// Remove the first receiver/callback pair with an id matching the given receiver.
			var receiverCallbacks = RegisteredReceivers[msgType].FindAll(x => x.Receiver == receiver);
			// Only the first pair matching both receiver and callback is removed, so duplicate
			// registrations need one call each.
			foreach(var receiverCallbackPair in receiverCallbacks) {
				if(receiverCallbackPair.Delegate == callback) {
					RegisteredReceivers[msgType].Remove(receiverCallbackPair);
					break;
				}
			}
		}


		/// <summary>
		/// Sends an message of msgType with the given parameter object.
		/// </summary>
		public void ShoutMessage(MessageType msgType, object parameter) {
			// Wraps the single parameter, so a null parameter arrives as a one-element array
			// holding null.
			ShoutMessage(msgType, new object[] { parameter });
		}
		
		/// <summary>
		/// Sends an message of msgType with the given parameters.
		/// </summary>
		public void ShoutMessage(MessageType msgType, object[] parameters = null) {
			if(!RegisteredReceivers.ContainsKey(msgType)) {
				Debug.Log("MessengerHub: Unable to call callbacks for receiver. No registered receiver for msgType defined!");
				return;
			}

			// Remove null receivers first
			var newReceiverCallbackList = new List<MessageReceiverCallback>();

			foreach(MessageReceiverCallback receiverCallbackPair in RegisteredReceivers[msgType]) {
				if(receiverCallbackPair.Receiver != null && !(receiverCallbackPair.Receiver is UnityEngine.Object && (UnityEngine.Object)receiverCallbackPair.Receiver == null)) {
					newReceiverCallbackList.Add(receiverCallbackPair);
				} else {
					Debug.LogError("MessengerHub: A registered Callback Receiver is null! Removing from callback list.");
				}
			}


			// Save pruned list back to MultiValueDictionary
			RegisteredReceivers.SetMultiValue(msgType, newReceiverCallbackList);


			// Call the actual callbacks after all null receivers are removed.
			for(int i = 0; i < newReceiverCallbackList.Count; i++) {
				var receiverCallbackPair = newReceiverCallbackList[i];
				
				// Invoke the callback
				if(receiverCallbackPair.Delegate != null) {
					receiverCallbackPair.Delegate(parameters);
				} else {
					Debug.LogError("MessengerHub: A registered Callback Delegate is null! Skipping.");
				}
			}
		}
	}
}
