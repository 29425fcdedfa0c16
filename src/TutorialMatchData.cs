/*
 * Serializable data for tutorial steps: each field element holds a float or a string, typed
 * getters read the elements by position, and timeline entries and event listeners name the step
 * they trigger.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SerializedField
{
    public float Float;
    public string String;

    public SerializedField(string str)
    {
        // Each constructor sets one member; the other keeps its default, 0 or null.
        String = str;
    }

    public SerializedField(float flt)
    {
        Float = flt;
    }
}

[Serializable]
public class NUFStepSerializedFields
{
    public List<SerializedField> Elements;

    public NUFStepSerializedFields()
    {
        this.Elements = new List<SerializedField>();
    }

    public bool GetBoolAt(int index)
    {
        // Any nonzero value is true, e.g. 0.5 or -1; only exactly 0 is false.
        return Elements[index].Float == 0 ? false : true;
    }

    public int GetIntAt(int index)
    {
        // The cast truncates toward zero, e.g. 2.9 gives 2 and -1.5 gives -1.
        return (int)Elements[index].Float;
    }

    public float GetFloatAt(int index)
    {
        return Elements[index].Float;
    }

    public string GetStringAt(int index)
    {
        return Elements[index].String;
    }
}

[Serializable]
public class SerialzedNUFStepData
{
    public string Name;
    public List<TutorialMatchActionBase> Actions;
    public List<NUFStepSerializedFields> SerializedFields;
}

[Serializable]
public class NUFStepData
{
    public string Name;
    public List<TutorialMatchActionBase> Actions;
    public bool Completed;
}

[Serializable]
public class TutorialTimeLineElement
{
    public int TriggerTime;
    public string NUFStep;

    public TutorialTimeLineElement(int time, string nufStep)
    {
        TriggerTime = time;
        NUFStep = nufStep;
    }
}

[Serializable]
public class TutorialNUFStepEventListener
{
    public EventListenType EventType;
    public string NUFStep;
    public int EventCallCount;
}
