// The host's "show Type" command: prints what a player sees of the newest component of that type, shown or hidden:
// the text of each of its serialized labels, inputs and drop-downs, whether each button takes taps and whether
// each object it holds is shown.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class HostShow
{
    public static void Show(string typeName)
    {
        Component component = Host.Find(typeName, true);
        if (component == null)
        {
            Console.WriteLine("show: no " + typeName);
            return;
        }
        Console.WriteLine("show " + typeName + (component.gameObject.activeInHierarchy ? "" : " (hidden)"));
        for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                string state = State(f.GetValue(component) as UnityEngine.Object);
                if (state != null)
                {
                    Console.WriteLine("  " + f.Name + ": " + state);
                }
            }
        }
    }

    static string State(UnityEngine.Object value)
    {
        if (value == null)
        {
            return null;
        }
        if (value is Text)
        {
            return "\"" + ((Text)value).text + "\"";
        }
        if (value is InputField)
        {
            return "\"" + ((InputField)value).text + "\"";
        }
        if (value is Dropdown)
        {
            return "\"" + ((Dropdown)value).captionText.text + "\"";
        }
        if (value is Selectable)
        {
            return ((Selectable)value).interactable ? "takes taps" : "takes no taps";
        }
        if (value is GameObject)
        {
            return ((GameObject)value).activeSelf ? "shown" : "hidden";
        }
        return null;
    }
}
