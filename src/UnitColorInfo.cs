/*
 * Holds a team colour, highlight colour, alpha and highlight intensity, serializable by Unity.
 */
using System;
using UnityEngine;

[Serializable]
public struct UnitColorInfo
{
    public Color TeamColor;
    public Color HighlightColor;
    public float Alpha;
    public float HighlightIntensity;
}
