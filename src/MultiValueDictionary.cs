using System.Collections.Generic;

/// <summary>
/// This class allows multiple entries of the same value type for one key.
/// </summary>
public class MultiValueDictionary<T1, T2>
{
	/// <summary>
	/// The data dictionary that stores the mulitple entries as lists.
	/// </summary>
	private Dictionary<T1, List<T2>> ContentDictionary;


	public MultiValueDictionary() {
		ContentDictionary = new Dictionary<T1, List<T2>>();
	}


	/// <summary>
	/// Returns all the multiple entries for key.
	/// </summary>
	public List<T2> this[T1 key] {
		get {
			// Throws for a key that was never added; check ContainsKey first.
			return ContentDictionary[key];
		}
	}


	public IEnumerable<T1> Keys {
		get {
			return ContentDictionary.Keys;
		}
	}


	public IEnumerable<List<T2>> Values {
		get {
			return ContentDictionary.Values;
		}
	}

	
	/// <summary>
	/// Adds a value to key.
	/// </summary>
	public void Add(T1 key, T2 value) {
		if(!ContentDictionary.ContainsKey(key)) {
			ContentDictionary[key] = new List<T2>();
		}

		ContentDictionary[key].Add(value);
	}


	/// <summary>
	/// Adds a key with an empty list to the MultiValueDictionary. 
	/// </summary>
	public void AddKey(T1 newKey) {
		// Replaces any existing list for the key, discarding its entries.
		ContentDictionary[newKey] = new List<T2>();
	}


	/// <summary>
	/// Removes all entries of multivalue at key.
	/// </summary>
	public void ClearEntry(T1 key) {
		if(ContentDictionary.ContainsKey(key)) {
			// The key stays present with an empty list, so ContainsKey still returns true.
			ContentDictionary[key].Clear();
		}
	}


	/// <summary>
	/// Returns true if key is defined.
	/// </summary>
	public bool ContainsKey(T1 key) {
		return ContentDictionary.ContainsKey(key);
	}


	/// <summary>
	/// Sets the entire multiValue content at key.
	/// </summary>
	public void SetMultiValue(T1 key, List<T2> multiValue) {
		// Stores the given list instance itself, so later changes to it show up here.
		ContentDictionary[key] = multiValue;
	}


	/// <summary>
	/// Removes all multiValue contents from MultiValueDictionary.
	/// </summary>
	public void Clear() {
		ContentDictionary.Clear();
	}
}
