/*
 * Reads a float, an int, a bool and a string from the raw serialized elements 0 to 3.
 */
using System;
using UnityEngine;

public class TMA_MultiplePropertiesTest : TutorialMatchActionBase
{
	public float TestFloat { get; set; }
	public int TestInt { get; set; }
	public bool TestBool { get; set; }
	public string TestString { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		TestFloat = mapping.Elements[0].Float;
		// The int and the bool come from float values: 2.7 becomes 2, and any nonzero value
		// becomes true.
		TestInt = (int)mapping.Elements[1].Float;
		TestBool = mapping.Elements[2].Float == 0f ? false : true;
		TestString = mapping.Elements[3].String;
	}
}
