/*
 * Adds list helpers: picking the element with the highest or lowest computed score, copying,
 * indexed iteration, last-element access, appending and splitting into fixed-size chunks. The
 * highest and lowest pickers both delegate to GetElementWithCondition, each passing a comparison
 * that decides whether a new score beats the current best.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class ListExtensions {
	public delegate float GetCompareValue<T>(T element);

	public delegate bool CompareCondition(float newValue, float currentlyBestValue);

	public static T GetElementWithHighestValue<T>(this List<T> elements, GetCompareValue<T> getCompareValue)
		where T : class
	{
		// The strict > keeps the earliest element among equal scores.
		return elements.GetElementWithCondition<T>(getCompareValue, delegate(float x, float y) { if(x > y) return true; return false; } );
	}

	public static T GetElementWithLowestValue<T>(this List<T> elements, GetCompareValue<T> getCompareValue)
		where T : class
	{
		return elements.GetElementWithCondition<T>(getCompareValue, delegate(float x, float y) { if(x < y) return true; return false; } );
	}

	/// <summary>
	/// The first element becomes the starting best, and each later one replaces it only when
	/// compareCondition(new, best) is true; with scores 3, 7, 7 and &gt;, the first element scoring
	/// 7 wins. An empty list returns null.
	/// </summary>
	public static T GetElementWithCondition<T>(this List<T> elements, GetCompareValue<T> getCompareValue, CompareCondition compareCondition)
		where T : class
	{
		T bestElement = null;
		float bestValue = 0;

		foreach(T element in elements) {
			// A null element leaves bestElement null, so the next element is adopted without any
			// comparison.
			if(bestElement == null) {
				bestElement = element;
				bestValue = getCompareValue(element);
			} else {
				float newValue = getCompareValue(element);
				bool isBetter = compareCondition(newValue, bestValue);
				if(isBetter) {
					bestElement = element;
					bestValue = newValue;
				}
			}
		}

		return bestElement;
	}

    /// <summary>
    /// Creates a new list holding the same element references, so adding or removing items does not
    /// affect the original.
    /// </summary>
    public static List<T> AsHardCopy<T>(this List<T> origList)
    {
        List<T> result = new List<T>();

        origList.ForEach(x => result.Add(x));
        
        return result;
    }

	/// <summary>
	/// Passes each element together with its index; Count is re-read on every pass.
	/// </summary>
	public static void For<T>(this List<T> thisList, System.Action<T, int> actionCallback) {
		for(int i = 0; i < thisList.Count; i++) {
			var obj = thisList[i];
			actionCallback(obj, i);
		}
	}


	public static T LastElement<T>(this List<T> list) 
	{
		// An empty list throws ArgumentOutOfRangeException because the index becomes -1.
		return list[list.Count - 1];
	}


	public static void Append<T>(this List<T> sourceList, List<T> listToAppend) 
	{
		sourceList.AddRange (listToAppend);
	}



	/// <summary>
	/// Elements are grouped by index / chunkSize, so five elements with a size of 2 give [a,b],
	/// [c,d], [e]; a chunkSize of 0 throws DivideByZeroException when ToList runs the query.
	/// </summary>
	public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
	{
		return source
			.Select((x, i) => new
			        {
				Index = i,
				Value = x
			})
				.GroupBy(x => x.Index / chunkSize)
				.Select(x => x
				        .Select(v => v.Value)
				        .ToList()
				        )
				.ToList();
	}
}
