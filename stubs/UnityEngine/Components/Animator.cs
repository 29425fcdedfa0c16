// Stand-in for the game engine's Animator (outside library): it keeps its parameters and current state and
// calls its StateMachineBehaviours' hooks; the state graph and its clips are art, so nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        private string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        public bool IsName(string name)
        {
            return m_Name != null && m_Name == name;
        }
    }

    public class Animator : Behaviour
    {
        // A behaviour sits on one state, or on the whole state machine (null state) and then hears every state.
        private List<KeyValuePair<string, StateMachineBehaviour>> m_Behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        private List<KeyValuePair<string, object>> m_Parameters = new List<KeyValuePair<string, object>>();
        private int m_BehavioursOwner;
        private string m_State;

        public float speed { get; set; } = 1f;

        public bool logWarnings { get; set; } = true;

        /// <summary>Stand-in: puts a behaviour on a state (or on every state), as the editor's controller holds it.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour, string state = null)
        {
            OwnBehaviours();
            m_Behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(state, behaviour));
        }

        /// <summary>Stand-in: enters the named state at once (no transition time), calling the exit and enter hooks.</summary>
        public void Play(string stateName)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            OwnBehaviours();
            string old = m_State;
            m_State = stateName;
            if (old != null)
            {
                foreach (KeyValuePair<string, StateMachineBehaviour> b in m_Behaviours.ToArray())
                {
                    if (b.Key == null || b.Key == old)
                    {
                        b.Value.OnStateExit(this, new AnimatorStateInfo(old), 0);
                    }
                }
            }
            foreach (KeyValuePair<string, StateMachineBehaviour> b in m_Behaviours.ToArray())
            {
                if (m_State == stateName && (b.Key == null || b.Key == stateName))
                {
                    b.Value.OnStateEnter(this, new AnimatorStateInfo(stateName), 0);
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] all = GetBehaviours<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            OwnBehaviours();
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, StateMachineBehaviour> b in m_Behaviours)
            {
                if (b.Value is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value);
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value);
        }

        /// <summary>The transitions are art, so a trigger takes the state named after it and is used up.</summary>
        public void SetTrigger(string name)
        {
            if (isActiveAndEnabled)
            {
                Set(name, false);
                Play(name);
            }
            else
            {
                Set(name, true);
            }
        }

        public void ResetTrigger(string name)
        {
            Set(name, false);
        }

        public bool GetBool(string name)
        {
            return Get(name) is bool b && b;
        }

        public float GetFloat(string name)
        {
            return Get(name) is float f ? f : 0f;
        }

        private object Get(string name)
        {
            int i = m_Parameters.FindIndex(p => p.Key == name);
            return i < 0 ? null : m_Parameters[i].Value;
        }

        private void Set(string name, object value)
        {
            int i = m_Parameters.FindIndex(p => p.Key == name);
            KeyValuePair<string, object> entry = new KeyValuePair<string, object>(name, value);
            if (i < 0)
            {
                m_Parameters.Add(entry);
            }
            else
            {
                m_Parameters[i] = entry;
            }
        }

        // The engine gives each animator its own behaviour instances: a copied animator copies them on first use.
        private void OwnBehaviours()
        {
            if (m_BehavioursOwner == GetInstanceID())
            {
                return;
            }
            if (m_BehavioursOwner != 0)
            {
                for (int i = 0; i < m_Behaviours.Count; i++)
                {
                    StateMachineBehaviour copy = Instantiate(m_Behaviours[i].Value);
                    m_Behaviours[i] = new KeyValuePair<string, StateMachineBehaviour>(m_Behaviours[i].Key, copy);
                }
            }
            m_BehavioursOwner = GetInstanceID();
        }
    }
}
