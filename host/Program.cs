// The host: plays the engine's part. It registers the game's scenes (each as the code that makes its root
// objects), loads scene 0 and runs frames. A player's touch is read as lines on standard input:
//   tap Type.Method [arg]   calls that public method on the live component, as a button wired to it would
//   type Name text          types the text into the live input field on the object of that name
//   tree Type               prints the objects shown under the newest live component of that type, with their texts
//   touch down|move X Y     puts the finger down on (or moves it to) that position of the field, in field units
//   touch up                lifts the finger
//   field                   prints the units on the match's field (host/Scenes.Units.cs)
//   frames N                runs N frames
//   scenes                  prints the loaded scenes and their root objects
//   show Type               prints what the player sees of the newest component of that type (host/Show.cs)
//   quit
// With no input it runs the start and quits.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    /// <summary>Frames the start may take before the host gives up waiting for it.</summary>
    public const int StartFrames = 3000;

    public static int Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), ".playerdata"));
        RunStart();
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            Command(line.Trim());
        }
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Resets the engine, points it at the game's Assets folder and a data folder, and registers the scenes.</summary>
    public static void Start(string dataFolder)
    {
        Engine.Reset();
        Engine.DataFolder = dataFolder;
        Application.dataPath = FindAssets();
        HostScenes.Register();
        SceneManager.LoadScene(0);
    }

    /// <summary>Runs frames until the start is done: the next scene has been asked for and nothing is left to load.</summary>
    public static void RunStart()
    {
        for (int i = 0; i < StartFrames && !Engine.QuitRequested && !HostScenes.StartDone(); i++)
        {
            Engine.Frame();
        }
    }

    static string FindAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "DataTable")))
            {
                return Path.Combine(dir.FullName, "Assets");
            }
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    }

    public static void Command(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return;
        }
        switch (parts[0])
        {
            case "tap":
                Tap(parts[1], parts.Length > 2 ? parts[2] : null);
                break;
            case "type":
                // A field the editor fills is an object named after the field that holds it (clanNameIF...).
                UnityEngine.UI.InputField field = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>().LastOrDefault(f => f.gameObject.name == parts[1]);
                Console.WriteLine(field == null ? "type: no live input field " + parts[1] : "type " + parts[1] + " " + (field.text = parts.Length > 2 ? parts[2] : ""));
                break;
            case "tree":
                Component shown = UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>().LastOrDefault(c => c.GetType().Name == parts[1]);
                Console.WriteLine(shown == null ? "tree: no live " + parts[1] : "tree " + parts[1]);
                Show(shown == null ? null : shown.transform, "  ");
                break;
            case "touch":
                Touch(parts[1], parts.Length > 2 ? parts[2] : null);
                break;
            case "frames":
                Engine.Frames(int.Parse(parts[1]));
                break;
            case "scenes":
                foreach (Scene scene in Engine.Scenes())
                {
                    Console.WriteLine("scene " + scene.buildIndex + " '" + scene.name + "'" + (scene == SceneManager.GetActiveScene() ? " (active)" : ""));
                    foreach (GameObject root in scene.GetRootGameObjects())
                    {
                        Console.WriteLine("  " + root.name + (root.activeSelf ? "" : " (inactive)"));
                    }
                }
                break;
            case "show":
                HostShow.Show(parts[1]);
                break;
            case "field":
                HostScenes.ShowField();
                break;
            case "quit":
                Engine.QuitRequested = true;
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>The player's finger, through the engine's Input: a field position is the screen point the main camera
    /// shows it at.</summary>
    static void Touch(string action, string at)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            Console.WriteLine("touch: no camera");
            return;
        }
        Console.WriteLine("touch " + action + (at == null ? "" : " " + at));
        if (action == "up")
        {
            Input.Lift();
            return;
        }
        float[] xy = at.Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Vector3 screen = camera.WorldToScreenPoint(new Vector3(xy[0], xy[1], 0f));
        if (action == "down")
        {
            Input.Press(screen);
        }
        else
        {
            Input.Move(screen);
        }
    }

    /// <summary>Prints the active objects under the transform, each with the text it shows, if any.</summary>
    static void Show(Transform transform, string indent)
    {
        if (transform == null || !transform.gameObject.activeInHierarchy)
        {
            return;
        }
        UnityEngine.UI.Text text = transform.GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.InputField input = transform.GetComponent<UnityEngine.UI.InputField>();
        string shown = text != null ? text.text : input != null ? input.text : null;
        Console.WriteLine(indent + transform.name + (string.IsNullOrEmpty(shown) ? "" : ": " + shown));
        for (int i = 0; i < transform.childCount; i++)
        {
            Show(transform.GetChild(i), indent + "  ");
        }
    }

    /// <summary>Calls Type.Method on the newest live component of that type (the one a later scene put on top), or a hidden
    /// one if none is live, with the argument converted to the parameter's type.</summary>
    public static void Tap(string target, string arg)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot);
        string methodName = target.Substring(dot + 1);
        // A button may be wired to a hidden object's method (a popup's Initialise shows it), as the editor's listener is.
        Component component = Find(typeName) ?? Find(typeName, true);
        if (component == null)
        {
            Console.WriteLine("tap: no live " + typeName);
            return;
        }
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null)
        {
            Console.WriteLine("tap: " + typeName + " has no public " + methodName + (arg == null ? "()" : "(arg)"));
            return;
        }
        object[] values = null;
        if (arg != null)
        {
            Type type = method.GetParameters()[0].ParameterType;
            // An object argument (as the editor's listener passes one) is named by its type: the newest live one.
            values = new[] { typeof(Component).IsAssignableFrom(type) ? Find(arg) : type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type) };
        }
        Console.WriteLine("tap " + target + (arg == null ? "" : " " + arg));
        try
        {
            method.Invoke(component, values);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    /// <summary>The newest live component of that type (or of the loaded scenes, hidden too); "Parent/Type" takes the newest
    /// one on an object named Parent or directly under it (one tile of a list).</summary>
    public static Component Find(string typeName, bool hidden = false)
    {
        int slash = typeName.IndexOf('/');
        string parent = slash < 0 ? null : typeName.Substring(0, slash);
        typeName = typeName.Substring(slash + 1);
        Component[] components = hidden
            ? Engine.Scenes().SelectMany(s => s.GetRootGameObjects()).SelectMany(go => go.GetComponentsInChildren<Component>(true)).ToArray()
            : UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>().ToArray();
        // A prefab is an asset, no object of a scene.
        return components.LastOrDefault(c => c.GetType().Name == typeName && c.transform.root != SceneLinker.PrefabHolder()
            && (parent == null || c.gameObject.name == parent || (c.transform.parent != null && c.transform.parent.name == parent)));
    }
}
