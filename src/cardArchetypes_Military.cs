/// <summary>
/// Minimal record that carries only a unique ID for this archetype.
/// </summary>
public class cardArchetypes_Military {
	public cardArchetypes_Military ()
	{
	}
	public string uniqueID {get;set;}
}
