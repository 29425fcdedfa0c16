/*
 * Holds compile-time byte constants for input mapping; the class has no fields, state or behaviour
 * beyond these values.
 */
using UnityEngine;

public class TrueSyncInputMapping : MonoBehaviour
{
    // Create unit
    public const byte CREATE_UNIT_INPUT_KEY = 1;
    public const byte CREATE_UNIT_POS_KEY = 2;
    public const byte CREATE_UNIT_ID_KEY = 4;
    public const byte CREATE_UNIT_LEVEL_KEY = 5;
    public const byte CREATE_UNIT_MASTER_ID = 6;
    public const byte CREATE_UNIT_IS_CARD = 7;
    public const byte CREATE_UNIT_ENERGY = 8;

    public const byte SHOW_MSG = 10;
}
