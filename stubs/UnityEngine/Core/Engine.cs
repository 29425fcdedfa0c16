// Stand-in for the game engine (UnityEngine): the player loop that the host drives. It keeps every live
// object, calls the scripts' messages by name in the engine's order, runs coroutines and invokes, copies
// objects for Instantiate, and loads the scenes that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        sealed class SceneDef
        {
            public int index;
            public string name;
            public Action build;
        }

        sealed class LoadRequest
        {
            public SceneDef def;
            public LoadSceneMode mode;
            public Scene unload;
            public AsyncOperation op;
        }

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
        static readonly List<SceneDef> s_sceneDefs = new List<SceneDef>();
        static readonly List<LoadRequest> s_loads = new List<LoadRequest>();
        static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
        static readonly HashSet<Behaviour> s_started = new HashSet<Behaviour>();
        static int s_suspend;
        static Scene s_loading;

        internal static readonly Dictionary<int, string> SceneNames = new Dictionary<int, string>();
        internal static readonly Dictionary<int, int> SceneIndices = new Dictionary<int, int>();
        internal static readonly List<Scene> LoadedScenes = new List<Scene>();
        internal static Scene ActiveScene;
        internal static readonly Scene DontDestroyScene = NewScene("DontDestroyOnLoad", -1);
        static int s_nextScene;

        /// <summary>Fires at the start of every frame, before Update.</summary>
        public static event Action FrameStarted;

        /// <summary>The simulated length of one frame, in seconds.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Exceptions that scripts threw inside engine messages; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Folder for PlayerPrefs and Application.persistentDataPath.</summary>
        public static string DataFolder
        {
            get { return PlayerPrefs.folder; }
            set { PlayerPrefs.Open(value); }
        }

        public static bool QuitRequested { get; set; }

        public static void RegisterScene(int index, string name, Action build)
        {
            s_sceneDefs.RemoveAll(d => d.index == index || d.name == name);
            s_sceneDefs.Add(new SceneDef { index = index, name = name, build = build });
        }

        public static IEnumerable<Scene> Scenes()
        {
            return LoadedScenes.Concat(new[] { DontDestroyScene });
        }

        /// <summary>Destroys everything and forgets the scenes, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToList())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroy.Clear();
            s_loads.Clear();
            s_sceneDefs.Clear();
            s_started.Clear();
            LoadedScenes.Clear();
            ActiveScene = default(Scene);
            Exceptions.Clear();
            FrameStarted = null;
            QuitRequested = false;
            Time.Reset();
            Resources.Reset();
        }

        /// <summary>
        /// A frame here has no physics step: FixedUpdate is never sent. Unity calls FixedUpdate on
        /// its fixed timestep, in addition to Update and LateUpdate.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(FrameStep);
            RunLoads();
            FrameStarted?.Invoke();
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
            {
                if (b.isActiveAndEnabled && s_started.Add(b))
                {
                    Message(b, "Start", null);
                }
            }
            foreach (Behaviour b in live)
            {
                if (b.isActiveAndEnabled && s_started.Contains(b))
                {
                    Message(b, "Update", null);
                }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in live)
            {
                if (b.isActiveAndEnabled && s_started.Contains(b))
                {
                    Message(b, "LateUpdate", null);
                }
            }
            RunCoroutines(true);
            RunDestroys();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                Frame();
            }
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_objects.Where(go => !go.m_destroyed).ToList();
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in s_objects.ToList())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.m_components.OfType<Behaviour>().Where(b => !b.m_destroyed));
                }
            }
            return list;
        }

        internal static Scene SceneForNewObjects
        {
            get { return s_loading.IsValid() ? s_loading : ActiveScene; }
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        #region Messages

        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (s_messages.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                if (found != null)
                {
                    break;
                }
            }
            s_messages[key] = found;
            return found;
        }

        /// <summary>Calls a script's message by name, as the engine does; an exception is logged, not thrown.</summary>
        internal static void Message(Behaviour b, string name, object arg)
        {
            MethodInfo m = FindMessage(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message whose method returns IEnumerator is run as a coroutine here,
                // whatever the message is. Unity accepts a coroutine this way only for Start and
                // certain event messages, not for Update.
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && s_suspend == 0 && c.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        static void Wake(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Message(b, "Awake", null);
            }
            if (b.enabled && !b.m_enabledCalled && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_enabledCalled = true;
                Message(b, "OnEnable", null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_suspend > 0 || b.gameObject == null || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Wake(b);
            }
            else if (b.m_enabledCalled)
            {
                b.m_enabledCalled = false;
                Message(b, "OnDisable", null);
            }
        }

        internal static void HierarchyActivationChanged(GameObject root, bool nowActive)
        {
            if (s_suspend > 0)
            {
                return;
            }
            Visit(root, root, nowActive);
        }

        static void Visit(GameObject go, GameObject root, bool nowActive)
        {
            if (go != root && !go.activeSelf)
            {
                return;
            }
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList())
            {
                if (b.m_destroyed)
                {
                    continue;
                }
                if (nowActive)
                {
                    Wake(b);
                }
                else
                {
                    if (b.m_enabledCalled)
                    {
                        b.m_enabledCalled = false;
                        Message(b, "OnDisable", null);
                    }
                    s_coroutines.RemoveAll(c => c.owner == b);
                }
            }
            foreach (Transform child in go.transform)
            {
                Visit(child.gameObject, root, nowActive);
            }
        }

        static void ActivateTree(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                Visit(go, go, true);
            }
        }

        #endregion

        #region Coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine) { methodName = methodName };
            c.lastFrame = Time.frameCount;
            s_coroutines.Add(c);
            StepSafely(c);
            return c;
        }

        static void StepSafely(Coroutine c)
        {
            try
            {
                c.Step();
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
            }
            if (c.done)
            {
                s_coroutines.Remove(c);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToList())
            {
                if (c.done || !s_coroutines.Contains(c))
                {
                    continue;
                }
                if (c.owner.m_destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    s_coroutines.Remove(c);
                    continue;
                }
                if ((endOfFrame || c.lastFrame != Time.frameCount) && c.Ready(endOfFrame))
                {
                    c.lastFrame = Time.frameCount;
                    StepSafely(c);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_coroutines.Where(c => c.owner == owner && which(c)).ToList())
            {
                c.done = true;
                s_coroutines.Remove(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToList())
            {
                if (!s_invokes.Contains(i) || Time.time < i.time)
                {
                    continue;
                }
                if (i.owner.m_destroyed)
                {
                    s_invokes.Remove(i);
                    continue;
                }
                if (i.repeat > 0f)
                {
                    i.time += i.repeat;
                }
                else
                {
                    s_invokes.Remove(i);
                }
                Message(i.owner, i.method, null);
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            obj.m_destroyPending = true;
            s_destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in s_destroy.ToList())
            {
                if (Time.time >= d.Value)
                {
                    s_destroy.Remove(d);
                    if (!d.Key.m_destroyed)
                    {
                        DestroyNow(d.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Visit(go, go, false);
                }
                DestroyTree(go);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.m_enabledCalled)
                    {
                        b.m_enabledCalled = false;
                        Message(b, "OnDisable", null);
                    }
                    if (b.m_awoken)
                    {
                        Message(b, "OnDestroy", null);
                    }
                    s_coroutines.RemoveAll(x => x.owner == b);
                    s_started.Remove(b);
                }
                c.m_destroyed = true;
                c.gameObject?.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                DestroyTree(child.gameObject);
            }
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList())
            {
                if (b.m_awoken)
                {
                    Message(b, "OnDestroy", null);
                }
                s_coroutines.RemoveAll(x => x.owner == b);
                s_invokes.RemoveAll(x => x.owner == b);
                s_started.Remove(b);
            }
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> placement)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                ConstructorInfo ctor = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(copy, null);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_suspend++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform && pair.Key.GetType() == typeof(Transform)))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldPositionStays);
                }
                if (placement != null)
                {
                    clone.transform.position = placement.Item1;
                    clone.transform.rotation = placement.Item2;
                }
            }
            finally
            {
                s_suspend--;
            }
            ActivateTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            if (!source.activeSelf)
            {
                go.SetActive(false);
            }
            map[source] = go;
            foreach (Component c in source.m_components.Where(c => !c.m_destroyed))
            {
                Component copy = c is Transform && c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType());
                if (copy is Behaviour bc)
                {
                    bc.enabled = ((Behaviour)c).enabled;
                }
                map[c] = copy;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly HashSet<Type> s_engineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform)
        };

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && !s_engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerialized(f))
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (engineType || IsSerializable(f.FieldType))
                    {
                        f.SetValue(to, CopyValue(value, map, engineType, 0));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Every struct passes here. Unity's serializer skips a custom struct that lacks
            // SerializableAttribute, which this stub then copies and fills as if it were
            // serialized.
            if (t.IsValueType)
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            // A non-List collection class such as Dictionary passes this test because it carries
            // SerializableAttribute. Unity's serializer stores no dictionaries.
            return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// Fills the serialized fields that are null, as the engine's serializer does: a string becomes "", a list
        /// or array empty, and a serializable class a new instance.
        /// </summary>
        internal static void InitSerialized(object target, int depth)
        {
            // Nesting stops after eight levels here. Unity's serializer goes to a depth of 10
            // before it stops.
            if (depth > 7)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && !s_engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!IsSerialized(f) || !IsSerializable(ft) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType)
                    {
                        continue;
                    }
                    object value;
                    if (ft == typeof(string))
                    {
                        value = "";
                    }
                    else if (ft.IsArray)
                    {
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        InitSerialized(value, depth + 1);
                    }
                    else
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool engineType, int depth)
        {
            if (value == null || depth > 8)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            // A serializable struct is copied as a serializable class is: its references inside the copy point at the copy.
            if ((t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false)) || t.IsPrimitive || t.IsEnum || t == typeof(string) || value is Delegate)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, engineType, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, engineType, depth + 1));
                }
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    bool engine = engineType || (bt.Namespace != null && bt.Namespace.StartsWith("UnityEngine"));
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(value);
                        if (engine || (IsSerialized(f) && IsSerializable(f.FieldType)))
                        {
                            v = CopyValue(v, map, engine, depth + 1);
                        }
                        f.SetValue(copy, v);
                    }
                }
                return copy;
            }
            return value;
        }

        #endregion

        #region Scenes

        static Scene NewScene(string name, int buildIndex)
        {
            Scene s = new Scene(++s_nextScene);
            SceneNames[s.handle] = name;
            SceneIndices[s.handle] = buildIndex;
            return s;
        }

        internal static AsyncOperation RequestLoad(object scene, LoadSceneMode mode)
        {
            Debug.Log("[Engine] Scene " + scene + " requested (" + mode + ")");
            SceneDef def = s_sceneDefs.FirstOrDefault(d => scene is int i ? d.index == i : d.name == (string)scene);
            if (def == null)
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            LoadRequest request = new LoadRequest { def = def, mode = mode, op = new AsyncOperation() };
            s_loads.Add(request);
            return request.op;
        }

        internal static AsyncOperation RequestUnload(Scene scene)
        {
            // Only a scene that is not loaded is refused here. Unity also refuses to unload the
            // last loaded scene, which this stub queues like any other.
            if (!scene.isLoaded)
            {
                return null;
            }
            LoadRequest request = new LoadRequest { unload = scene, op = new AsyncOperation() };
            s_loads.Add(request);
            return request.op;
        }

        static void RunLoads()
        {
            // Every queued request, from the plain or the async API, finishes in full at the start
            // of the next Frame, before FrameStarted. In Unity, an async load may take several
            // frames.
            foreach (LoadRequest request in s_loads.ToList())
            {
                s_loads.Remove(request);
                if (request.def == null)
                {
                    Unload(request.unload);
                }
                else
                {
                    Load(request.def, request.mode);
                }
                request.op.Complete();
            }
        }

        static void Unload(Scene scene)
        {
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                DestroyNow(root);
            }
            LoadedScenes.Remove(scene);
            if (ActiveScene == scene && LoadedScenes.Count > 0)
            {
                SetActive(LoadedScenes[0]);
            }
        }

        static void Load(SceneDef def, LoadSceneMode mode)
        {
            Debug.Log("[Engine] Loading scene " + def.index + " '" + def.name + "' (" + mode + ")");
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in LoadedScenes.ToList())
                {
                    Unload(old);
                }
                Time.LevelLoaded();
            }
            Scene scene = NewScene(def.name, def.index);
            LoadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || !ActiveScene.IsValid())
            {
                SetActive(scene);
            }
            s_suspend++;
            s_loading = scene;
            try
            {
                def.build?.Invoke();
            }
            finally
            {
                s_loading = default(Scene);
                s_suspend--;
            }
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                ActivateTree(root);
            }
        }

        internal static void SetActive(Scene scene)
        {
            Scene old = ActiveScene;
            ActiveScene = scene;
            SceneManager.RaiseActiveSceneChanged(old, scene);
        }

        internal static IEnumerable<GameObject> RootsOf(Scene scene)
        {
            return s_objects.Where(go => !go.m_destroyed && go.scene == scene && go.transform.parent == null).ToList();
        }

        #endregion
    }
}
