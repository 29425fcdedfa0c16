/*
 * Declares combinable special match rules and the UI fields that describe one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Values are powers of two, so Energy|Speed equals 6.
/// </summary>
[Flags]
public enum SpecialMatchRuleType
{
    None=0,
    SpecificGenerals=1,
    Energy=2,
    Speed=4
}

[Serializable]
public struct SpecialRuleUIElemets
{
    public Text TxtHeader;
    public Text TxtBody;
    public Image ImgIcon;
}
