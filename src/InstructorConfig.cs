/*
 * Serializable pairing of an instructor type with its sprite; Name is the enum value's text.
 */
using UnityEngine;

[System.Serializable]
public class InstructorConfig
{
	public string Name { get { return Type.ToString(); }}
	public InstructorType Type;
    public Sprite Image;
}
