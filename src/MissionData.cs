using GameSparks.Collection;
using System.Globalization;
using UnityEngine;

public class missionData : multiplayerBotData
{
	public missionData() { }

	public string reward1 { get; set; }
    public string reward2 { get; set; }
    public string reward3 { get; set; }
    public string gameMode { get; set; }
    public string scene { get; set; }
    public string sceneC { get; set; }
    public string locationVector { get; set; }
    public string desc { get; set; }
    public string unlockHero { get; set; }
    public float enemyBBHPFactor { get; set; }
    public int difficulty { get; set; }

    /// <summary>
    /// locationVector is expected as "x:y:z" and each part is scaled by ten, so "1.5:0:2" gives
    /// (15, 0, 20).
    /// </summary>
    public Vector3 GetWorldPosition()
    {
        // Throws if locationVector is null or has fewer than three parts. float.Parse uses the
        // invariant culture.
        var pos = locationVector.Split(':');
        return new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture)*10f, float.Parse(pos[1], CultureInfo.InvariantCulture)*10f, float.Parse(pos[2], CultureInfo.InvariantCulture)*10f);
    }
}
