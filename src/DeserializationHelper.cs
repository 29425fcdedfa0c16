/*
 * Turns a separator-delimited string into a typed list. The text is split into string pieces, each
 * piece is parsed according to T (int, float, bool, enum or string), and the boxed results are
 * cast back to T. For example, "3:4" with T = int gives [3, 4]. Unsupported types log an error and
 * yield an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DeserializationHelper {
	private static readonly char DEFAULT_SPLIT_CHAR = ':';


	public static List<T> GetParsedListFromSerializedList<T>(string serializedList) {
		// Splitting keeps empty pieces, so an empty input yields one empty string and "1::2"
		// yields an empty middle entry; the int, float and bool parsers throw on these.
		List<string> serializedElementList = DeserializeElementList(serializedList, DEFAULT_SPLIT_CHAR);
		List<T> parsedList = GetParsedListFromStringList<T>(serializedElementList);
		return parsedList;
	}


	public static List<string> DeserializeElementList(string originalString, char specificSeparatorSymbol = ':') {
		string[] split = originalString.Split(specificSeparatorSymbol);
		return new List<string>(split);
	}


	public static List<T> GetParsedListFromStringList<T>(List<string> stringList) {
		// Parsed values are collected as objects because a concrete int, float or bool cannot be
		// stored as T directly; the final loop unboxes each one as T, which works because the
		// matching branch produced exactly that type.
		List<object> objectList = new List<object>();

		if(typeof(T) == typeof(int)) {
			for(int i = 0; i < stringList.Count; i++) {
				// int.Parse uses the current culture, float.Parse the invariant one; both throw on
				// malformed entries, which aborts the whole list.
				objectList.Add(int.Parse(stringList[i]));
			}
		} else if(typeof(T) == typeof(float)) {
			for(int i = 0; i < stringList.Count; i++) {
				objectList.Add(float.Parse(stringList[i], CultureInfo.InvariantCulture));
			}
		} else if(typeof(T) == typeof(bool)) {
			for(int i = 0; i < stringList.Count; i++) {
				objectList.Add(bool.Parse(stringList[i]));
			}
		} else if(typeof(T).IsEnum) {
			for(int i = 0; i < stringList.Count; i++) {
				// Enum.Parse matches member names case-sensitively and also accepts numeric
				// strings.
				objectList.Add(Warzone.Helper.EnumHelper.ParseValue<T>(stringList[i]));
			}
		} else if(typeof(T) == typeof(string)) {
			for(int i = 0; i < stringList.Count; i++) {
				objectList.Add(stringList[i]);
			}
		} else {
			Debug.LogError("DeserializationHelper: Unhandled parse type: " + typeof(T));
			return new List<T>();
		}

		List<T> returnList = new List<T>();
		foreach(var obj in objectList) {
			T castedObject = (T)obj;
			returnList.Add(castedObject);
		}
		return returnList;
	}
}
