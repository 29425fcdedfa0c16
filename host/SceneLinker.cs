// The host's scene builder: makes a scene's root objects from the game's own component types and sets their
// serialized references as the editor would. A reference to one of the game's components points at the scene's
// own one (made as a child of the referrer when the scene has none); an engine-typed reference that only art
// fills (Text, Image, Animator, a prefab GameObject...) gets a blank placeholder: a child object with that component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneLinker
{
    /// <summary>
    /// Entries in a list the editor fills (slots, icons, highlights...) when the scene holds none: four, the lucky-box
    /// slots the menu shows, which also covers its three daily battle boxes.
    /// </summary>
    public static int ListLength = 4;

    static readonly List<GameObject> s_made = new List<GameObject>();
    static GameObject s_prefabs;

    public static Type[] Of(params Type[] types)
    {
        return types;
    }

    /// <summary>Makes an object named after its first component, with those components, for the scene being built.</summary>
    public static GameObject Root(params Type[] components)
    {
        GameObject go = new GameObject(components[0].Name);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        s_made.Add(go);
        return go;
    }

    /// <summary>Makes a prefab asset with those components, linked, under the holder that outlives scenes.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = Root(components);
        prefab.name = name;
        prefab.transform.SetParent(PrefabHolder(), false);
        Build();
        return prefab;
    }

    /// <summary>Makes one object per entry, then links every object made for this scene.</summary>
    public static void Build(params Type[][] objects)
    {
        foreach (Type[] components in objects)
        {
            Root(components);
        }
        List<Component> scene = s_made.SelectMany(go => go.GetComponentsInChildren<Component>(true)).Distinct().ToList();
        s_made.Clear();
        // The scene holds every game component its objects refer to: a missing one is a child of the referrer. Where a
        // component has more than one field of a type, each field has an object of its own, named after it, unless the
        // type is one the scene holds once (a manager or a screen); a list holds none of these. Such an object's own parts
        // that the scene holds nowhere else are its own too, as each copy of a prefab holds its own.
        Dictionary<(Component, string), Component> own = new Dictionary<(Component, string), Component>();
        for (int i = 0; i < scene.Count; i++)
        {
            List<FieldInfo> fields = SerializedFields(scene[i].GetType()).ToList();
            foreach (FieldInfo f in fields)
            {
                Type type = ElementType(f.FieldType) ?? f.FieldType;
                if (ElementType(f.FieldType) == null && typeof(Component).IsAssignableFrom(type) && !IsEngineType(type) && !type.IsAbstract && f.GetValue(scene[i]) as UnityEngine.Object == null
                    && (fields.Count(g => (ElementType(g.FieldType) ?? g.FieldType) == type) > 1 || own.ContainsValue(scene[i]) && !scene.Any(c => type.IsInstanceOfType(c) && !own.ContainsValue(c)))
                    && !type.Name.EndsWith("Manager") && !typeof(ScreenHandlerBase).IsAssignableFrom(type))
                {
                    own[(scene[i], f.Name)] = Child(f.Name, type, scene[i].transform).AddComponent(type);
                    scene.Add(own[(scene[i], f.Name)]);
                }
                else if (typeof(Component).IsAssignableFrom(type) && !IsEngineType(type) && !type.IsAbstract && !scene.Any(c => type.IsInstanceOfType(c) && (ElementType(f.FieldType) == null || !own.ContainsValue(c))))
                {
                    for (int n = 0; n < (ElementType(f.FieldType) == null ? 1 : ListLength); n++)
                    {
                        scene.Add(Child(f.Name, type, scene[i].transform).AddComponent(type));
                    }
                }
            }
        }
        foreach (Component c in scene.ToList())
        {
            Link(c, scene, own);
        }
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                {
                    yield return f;
                }
            }
        }
    }

    static Type ElementType(Type ft)
    {
        return ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
    }

    static void Link(Component component, List<Component> scene, Dictionary<(Component, string), Component> own)
    {
        foreach (FieldInfo f in SerializedFields(component.GetType()))
        {
            Type ft = f.FieldType;
            Type element = ElementType(ft);
            if (element != null && typeof(Component).IsAssignableFrom(element) && !IsEngineType(element))
            {
                // A list of the game's components holds every one of that type in the scene.
                IList current = f.GetValue(component) as IList;
                if (current == null || current.Count == 0)
                {
                    IList all = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (Component c in scene.Where(c => element.IsInstanceOfType(c) && c != component && !own.ContainsValue(c)))
                    {
                        all.Add(c);
                    }
                    f.SetValue(component, ft.IsArray ? all.GetType().GetMethod("ToArray").Invoke(all, null) : all);
                }
                continue;
            }
            if (element != null && typeof(UnityEngine.Object).IsAssignableFrom(element) && IsEngineType(element) && !element.IsAbstract)
            {
                // A list of art gets ListLength blank entries.
                IList current = f.GetValue(component) as IList;
                if (current == null || current.Count == 0)
                {
                    IList art = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    for (int i = 0; i < ListLength; i++)
                    {
                        art.Add(Placeholder(element, f.Name + i, component.transform));
                    }
                    f.SetValue(component, ft.IsArray ? art.GetType().GetMethod("ToArray").Invoke(art, null) : art);
                }
                continue;
            }
            if (ft == typeof(AnimationCurve) && f.GetValue(component) == null)
            {
                // The editor stores a curve field never set as an empty curve.
                f.SetValue(component, new AnimationCurve());
            }
            if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) || f.GetValue(component) as UnityEngine.Object != null)
            {
                continue;
            }
            UnityEngine.Object value = IsEngineType(ft) ? null : own.TryGetValue((component, f.Name), out Component mine) ? mine
                : scene.Where(c => ft.IsInstanceOfType(c) && c != component).OrderBy(c => own.ContainsValue(c)).FirstOrDefault();
            if (value == null && (IsEngineType(ft) || typeof(ScriptableObject).IsAssignableFrom(ft)))
            {
                value = Placeholder(ft, f.Name, component.transform);
            }
            if (value != null)
            {
                f.SetValue(component, value);
            }
        }
    }

    /// <summary>
    /// A child object for a reference: a prefab (or a list's entry) lies under an inactive holder that outlives scenes, as an asset
    /// does; a popup (not a manager of popups) starts hidden; anything else is an active child of the object that refers to it.
    /// </summary>
    static GameObject Child(string name, Type type, Transform owner)
    {
        GameObject child = new GameObject(name);
        if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.EndsWith("Entry"))
        {
            child.transform.SetParent(PrefabHolder(), false);
            return child;
        }
        child.transform.SetParent(owner, false);
        if ((name + type.Name).IndexOf("popup", StringComparison.OrdinalIgnoreCase) >= 0 && !type.Name.EndsWith("Manager"))
        {
            child.SetActive(false);
        }
        return child;
    }

    public static Transform PrefabHolder()
    {
        if (s_prefabs == null)
        {
            s_prefabs = new GameObject("Prefabs");
            s_prefabs.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(s_prefabs);
        }
        return s_prefabs.transform;
    }

    static bool IsEngineType(Type t)
    {
        return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
    }

    /// <summary>A blank stand-in for art: a child object (with the component asked for) or a blank asset.</summary>
    static UnityEngine.Object Placeholder(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject child = Child(name, type, parent);
            if (type == typeof(GameObject))
            {
                // An object named as a button is one: the code reads its Button.
                if (name.EndsWith("Button", StringComparison.OrdinalIgnoreCase))
                {
                    child.AddComponent<UnityEngine.UI.Button>();
                }
                return child;
            }
            if (type == typeof(Transform) || type == typeof(Component))
            {
                return child.transform;
            }
            return type.IsAbstract ? null : child.AddComponent(type);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
        {
            // Named after its field, as every blank asset is (a localisation entry's name is its string's key).
            ScriptableObject data = ScriptableObject.CreateInstance(type);
            data.name = name;
            return data;
        }
        if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
        {
            return null;
        }
        UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
        asset.name = name;
        return asset;
    }
}
