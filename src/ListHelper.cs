/*
 * Sorts lists by distance to a reference element and filters lists with a predicate. Distances
 * come from a position delegate; without one, the elements are treated as Vector3 values
 * themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListHelper {

	public static void SortEntityListByShortestDistanceToTarget(this List<Entity> entityList, Entity compareEntity) {
		// Uses each entity's transform position, so the entity closest to compareEntity ends up
		// first.
		SortListByDistanceToElement<Entity>(entityList, compareEntity, delegate (Entity entityElement) {
			return entityElement.transform.position;
		});
	}


    public static void SortListByDistanceToElement<T>(List<T> listToSort, T element, Func<T, Vector3?> getElementPositionDel = null) {
		if(getElementPositionDel == null) {
			// The default as-casts each element to Vector3?, so for a non-Vector3 T it yields null
			// and the .Value below throws InvalidOperationException.
			getElementPositionDel = ReturnSelfAsVector;
		}

		listToSort.Sort(delegate(T x, T y) {
            Vector3 xPosition = (getElementPositionDel(element) - getElementPositionDel(x)).Value;
            Vector3 yPosition = (getElementPositionDel(element) - getElementPositionDel(y)).Value;

			float distanceNumberOne = xPosition.magnitude;
			float distanceNumberTwo = yPosition.magnitude;

			float distance = distanceNumberOne - distanceNumberTwo;

			// Only the sign of the difference matters: distances 2 and 5 give -1, placing x before
			// y. List.Sort is unstable, so equally distant elements may swap places.
			int result = distance < 0 ? -1 : (distance > 0 ? 1 : 0);
			return result;
		});
	}


    public static List<T> FilterList<T>(this List<T> elements, Func<T, bool> filterDelegate)
    {
		// A null list or a null predicate logs an error and returns an empty list instead of
		// throwing.
		if(elements == null) {
			Debug.LogError("ListHelper: List to filter cannot be null!");
			return new List<T>();
		}

		if(filterDelegate == null) {
			Debug.LogError("ListHelper: No filter delegate given!");
			return new List<T>();
		}
		
		List<T> filteredList = new List<T>();

		foreach(T element in elements) {
			bool passesFilterCheck = filterDelegate(element);
			if(passesFilterCheck) {
				filteredList.Add(element);
			}
		}

		return filteredList;
	}


    private static Vector3? ReturnSelfAsVector<T>(T element) {
        return element as Vector3?;
    }
}
