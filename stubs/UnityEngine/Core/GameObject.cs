// Stand-in for the game engine (UnityEngine): GameObject, with its components, activation and look-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A layer outside 0 to 31 is stored as given in this stub, unlike Unity, which rejects it with
    /// an error.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Scene m_scene;
        bool m_activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_scene = Engine.SceneForNewObjects;
            Engine.Register(this);
            AddComponent<Transform>();
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return m_scene; }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// An undefined tag just compares unequal in this stub, unlike Unity, which reports the tag
        /// as not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return m_activeSelf && !m_destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.HierarchyActivationChanged(this, !was);
            }
        }

        internal void MoveToScene(Scene scene)
        {
            m_scene = scene;
            foreach (Transform child in transform)
            {
                child.gameObject.MoveToScene(scene);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_components.Count > 0 && typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Engine.InitSerialized(c, 0);
            c.m_gameObject = this;
            c.name = name;
            m_components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        // A UI object's RectTransform takes the place of its plain Transform, keeping the hierarchy.
        Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_gameObject = this;
            t.name = name;
            t.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
            }
            t.m_children.AddRange(old.m_children);
            foreach (Transform child in t.m_children)
            {
                child.m_parent = t;
            }
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            old.m_destroyed = true;
            m_components[0] = t;
            return t;
        }

        public T GetComponent<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// The options argument is ignored in this stub, so RequireReceiver with no matching method
        /// stays silent, unlike Unity, which logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (MonoBehaviour b in m_components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.m_destroyed)
                {
                    Engine.Message(b, methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.activeInHierarchy && (go.name == name || (name.Contains("/") && go.transform.Path().EndsWith(name.TrimStart('/')))))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllGameObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }
}
