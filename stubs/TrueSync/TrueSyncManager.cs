// Stand-in for TrueSync (outside library): the synced behaviours, the manager that drives them each frame, and the 2D transform.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TrueSync
{
    public class TrueSyncBehaviour : MonoBehaviour
    {
        public TSTransform2D tsTransform2D
        {
            get { return GetComponent<TSTransform2D>(); }
        }

        public virtual void OnSyncedStart()
        {
        }

        public virtual void OnSyncedUpdate()
        {
        }
    }

    /// <summary>
    /// While a manager lives, every frame is one synced tick: each enabled TrueSyncBehaviour gets
    /// OnSyncedStart once (on the frame after it is first seen, so its Start has run), then
    /// OnSyncedUpdate every tick, with DeltaTime the frame's time step.
    /// </summary>
    public class TrueSyncManager : MonoBehaviour
    {
        public static TrueSyncManager instance;

        static FP s_deltaTime;
        static readonly Dictionary<TrueSyncBehaviour, bool> s_started =
            new Dictionary<TrueSyncBehaviour, bool>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Never read here: no network session, lockstep or rollback runs, unlike TrueSync's
        /// manager.
        /// </summary>
        public int syncWindow;
        public int rollbackWindow;
        public int panicWindow;

        /// <summary>
        /// Never raised in this stub.
        /// </summary>
        public event Action<string> OnPlayerDisconnected = delegate { };

        public static FP DeltaTime
        {
            get { return s_deltaTime; }
        }

        protected TrueSyncManager()
        {
            instance = this;
            Engine.FrameStarted -= Tick;
            Engine.FrameStarted += Tick;
        }

        static void Tick()
        {
            if (instance == null)
            {
                Engine.FrameStarted -= Tick;
                s_started.Clear();
                return;
            }
            // Follows each frame's Time.deltaTime, so it varies between ticks, while TrueSync
            // steps by a fixed locked time step.
            s_deltaTime = FP.FromFloat(Time.deltaTime);
            foreach (TrueSyncBehaviour gone in s_started.Keys.Where(b => b == null).ToList())
            {
                s_started.Remove(gone);
            }
            foreach (TrueSyncBehaviour b in FindObjectsOfType<TrueSyncBehaviour>())
            {
                bool started;
                if (b == null || !b.enabled)
                {
                    continue;
                }
                if (!s_started.TryGetValue(b, out started))
                {
                    s_started[b] = false;
                    continue;
                }
                try
                {
                    if (!started)
                    {
                        s_started[b] = true;
                        b.OnSyncedStart();
                    }
                    if (b != null && b.enabled)
                    {
                        b.OnSyncedUpdate();
                    }
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }

    public class TSTransform2D : MonoBehaviour
    {
        bool m_read;
        TSVector2 m_position;
        FP m_rotation;

        void Read()
        {
            if (!m_read)
            {
                m_read = true;
                m_position = new TSVector2(FP.FromFloat(transform.position.x), FP.FromFloat(transform.position.y));
                m_rotation = FP.FromFloat(transform.eulerAngles.z);
            }
        }

        public void Translate(TSVector2 translation)
        {
            Read();
            m_position = new TSVector2(m_position.x + translation.x, m_position.y + translation.y);
            transform.position = new Vector3(m_position.x.AsFloat(), m_position.y.AsFloat(), transform.position.z);
        }

        public void Rotate(FP degrees)
        {
            Read();
            m_rotation = m_rotation + degrees;
            transform.rotation = Quaternion.Euler(0f, 0f, m_rotation.AsFloat());
        }
    }

    /// <summary>
    /// An empty component here: no collision shape or physics, unlike TrueSync's collider.
    /// </summary>
    public class TSCircleCollider2D : MonoBehaviour
    {
    }
}
