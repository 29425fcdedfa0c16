using UnityEngine;
using SimpleJson;

/// <summary>
/// Tutorial entry that is started from a given screen and button.
/// </summary>
public class ConditionalTutorialData:IUniqueId
{
    public string uniqueID { get; set; }
    public string stringID { get; set; }
    public string buttonID { get; set; }
    // index of the screen on which the tutorial will be started
    public int screenIndex { get; set; }

    
}
