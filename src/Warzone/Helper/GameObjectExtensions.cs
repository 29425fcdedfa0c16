/*
 * Finds components on a GameObject: the first component that implements a given interface, and a
 * cached lookup of a Triggerable2DColliderRelay. The cache holds one result shared by all callers
 * and is refreshed whenever a different GameObject is queried.
 */
using UnityEngine;

namespace Warzone.Helper
{
	public static class GameObjectExtensions
	{
		private static bool _searchedForRelay;
		private static Triggerable2DColliderRelay _foundRelay;
		private static GameObject _relayOwner;
		public static T GetComponentWithInterface<T>(this GameObject gameObject) where T : class
		{
			// T must be an interface; any other type throws before any component is scanned.
			if(!typeof(T).IsInterface) {
				throw new System.Exception("GameObjectExtensions-GetComponentWithInterface: Given type-paramter: " + typeof(T) + " is not an interface!");
			}
			
			Component[] allComponents = gameObject.GetComponents<Component>();
			
			T castedComponent = null;
			foreach(Component component in allComponents) {
				// Returns the first match in GetComponents order, or null if no component
				// implements T.
				castedComponent = component as T;
				if(castedComponent != null) return castedComponent;
			}
			
			return null;
		}


		public static Triggerable2DColliderRelay GetColliderRelay(this GameObject gameObject) {
			// Only the last queried object is cached, so a relay added to that same object after
			// the lookup is not picked up until another object is queried in between.
			if(!_searchedForRelay || _relayOwner != gameObject) {
				_foundRelay = gameObject.GetComponent<Triggerable2DColliderRelay>();
				_relayOwner = gameObject;
				_searchedForRelay = true;
			}
			return _foundRelay;
		}
	}
}
