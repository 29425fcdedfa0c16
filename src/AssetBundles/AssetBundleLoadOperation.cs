/*
 * Defines load operations that a Unity coroutine can wait on. Each operation is an IEnumerator
 * whose MoveNext returns true until IsDone, so a coroutine that yields one keeps waiting frame
 * after frame until it finishes. Update is the step contract and returns true while more work
 * remains. The simulation variant is finished at once and hands back an object supplied up front.
 * The manifest variant publishes its loaded manifest to AssetBundleManager when its request
 * completes, and LoadedAssetBundle pairs a bundle with a reference count.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Carrying forth the main logic of WWW in Asset Bundle download
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public abstract bool Update();

        public abstract bool IsDone();

        protected AssetBundleLoadOperation()
        {
        }

        public object Current
        {
            get
            {
                return null;
            }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Load Asset Operation
    /// </summary>
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // The as-cast gives null when the supplied object is not a T, so callers must check
            // the result.
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
        }


        /// <summary>
        /// Runs the base step first. Once m_Request has finished, it stores the manifest in the
        /// shared AssetBundleManager.AssetBundleManifestObject and returns false so no further
        /// updates are needed; while the request is missing or pending, it returns true.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            return true;

        }
    }

    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // The count starts at 1 because creating the entry counts as the first reference.
            m_ReferencedCount = 1;
        }
    }
}
