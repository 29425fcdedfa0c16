/*
 * Serializable group of UI objects tied to one dialog head position.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PositionSpecificElementContainer
{
    public List<GameObject> SpecificUIElements;
    public DialogHeadPosition Position;
}
