/*
 * A hero mechanic that adds nothing beyond what HeroMechanicBase already provides.
 */
using UnityEngine;

public class EmpyHeroMechanic : HeroMechanicBase {
}
