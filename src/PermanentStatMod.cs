/*
 * StatModBase subclass that overrides UpdateStatMod with an empty body.
 */
using UnityEngine;
using MisaLio.Base;

public class PermanentStatMod : StatModBase
{
    public override void UpdateStatMod()
    {
    }
}
