using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The medal objects shown for one achievement level.
/// </summary>
[Serializable]
public class MedalsGOMapping
{
    public List<GameObject> MedalGOs;
}
