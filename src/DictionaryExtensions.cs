/*
 * Adds convenience operations to dictionaries: a lookup that returns null for reference values, an
 * insert-or-merge that combines a new value with an existing one, and copies of keys or values
 * into new lists. The key/value overload of the merge wraps its arguments in a pair and hands them
 * to the pair overload, which holds the actual logic.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class DictionaryExtensions {

	public static T2 GetValueOrNull<T1, T2>(this IDictionary<T1, T2> dic, T1 key) 
		where T2 : class 
	{
		// The key is checked for null first because ContainsKey throws on a null key.
		if(key != null && dic.ContainsKey(key)) {
			return dic[key];
		} else {
			return null;
		}
	}


	public static void MergeOrInsertValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value, Func<TValue, TValue, TValue> mergeDelegate = null) 
	{
		KeyValuePair<TKey, TValue> kvp = new KeyValuePair<TKey, TValue>(key, value);
		dic.MergeOrInsertValue(kvp, mergeDelegate);
	}


	public static void MergeOrInsertValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, KeyValuePair<TKey, TValue> kvp, Func<TValue, TValue, TValue> mergeDelegate = null) 
	{
		// With no delegate, an existing entry is combined by type: bools are OR'ed, and ints and
		// floats are added, so an existing 3 merged with 4 stores 7. Other types log an error and
		// leave the entry unchanged.
		if(dic.ContainsKey(kvp.Key)) {
			if(mergeDelegate != null) {
				dic[kvp.Key] = mergeDelegate(dic[kvp.Key], kvp.Value);
			} else {
				// Going through object lets the generic values be cast to bool, int or float and
				// back to TValue, which the compiler would not allow directly.
				object val1 = dic[kvp.Key];
				object val2 = kvp.Value;

				if(typeof(TValue) == typeof(bool)) {
					object newVal = (bool)val1 || (bool)val2;
					dic[kvp.Key] = (TValue)newVal;
				} else if(typeof(TValue) == typeof(int)) {
					object newVal = (int)val1 + (int)val2;
					dic[kvp.Key] = (TValue)newVal;
				} else if(typeof(TValue) == typeof(float)) {
					object newVal = (float)val1 + (float)val2;
					dic[kvp.Key] = (TValue)newVal;
				} else {
					Debug.LogError("DictionaryExtensions: Cannot merge new key-value-pair content to existing dictionary entry for type: " + typeof(TValue) + ". Please provide merge delegate!");
				}

			}
		} else {
			dic.Add(kvp.Key, kvp.Value);
		}
	}


	/// <summary>
	/// The keys are copied into a new list, so the dictionary can be changed while this list is
	/// iterated.
	/// </summary>
	public static List<T1> KeysAsList<T1, T2>(this Dictionary<T1, T2> dic) 
	{
		List<T1> returnList = new List<T1>();

		foreach(T1 key in dic.Keys) {
			returnList.Add(key);
		}

		return returnList;
	}


	public static List<T2> ValuesAsList<T1, T2>(this Dictionary<T1, T2> dic) 
	{
		List<T2> returnList = new List<T2>();
		
		foreach(T2 val in dic.Values) {
			returnList.Add(val);
		}
		
		return returnList;
	}
}
