/*
 * Plain data holder for a charge's time, stage values, damage values and target type.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChargeInfo
{
    public float ChargeTime;
    public List<float> ChargeStates;
    public List<float> ChargeDamage;
    public string ChargeUnitTargetType;
}
