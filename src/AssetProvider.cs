/*
 * Keeps one persistent pool of reusable scene objects, keyed by pool id, and hands them out
 * through GetAsset. On each active scene change it logs pool counts against the preload amounts,
 * destroys every pooled instance, and starts a coroutine that builds the new scene's configured
 * elements one per frame before raising OnAssetsPreloaded. A handed-out object is reset and
 * watched through its OnRelease callback. Releasing it parks it inactive under PoolRoot for the
 * next request with the same id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Warzone.Helper;
using Object = UnityEngine.Object;
public class AssetProvider : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake. Any later instance destroys its own GameObject, so only
    /// one provider survives scene loads.
    /// </summary>
    public static AssetProvider Instance;
    public List<PooledElementPersSceneMapping> ElementsToPreloadPerScene;
    public GameObject PoolRoot;

    private MultiValueDictionary<string, IPoolable> PooledElements;
    /// <summary>
    /// Preload amount per pool id for the current scene. It is rebuilt on each scene change and
    /// read only by the comparison log.
    /// </summary>
    private Dictionary<string, int> InitialPreloadedElementsCount;

    public event Action OnAssetsPreloaded = () => { };

    private void Awake()
    {
        if (Instance != null)
            Destroy(gameObject);
        else
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
            Setup();
            SceneManager.activeSceneChanged += HandleActiveSceneChange;
        }
    }

    void Setup()
    {
        PooledElements = new MultiValueDictionary<string, IPoolable>();
        InitialPreloadedElementsCount = new Dictionary<string, int>();
    }

    void HandleActiveSceneChange(Scene oldScene, Scene newScene)
    {
        CleanUp();
        PreloadElementsForScene(newScene.name);
    }

    void CleanUp()
    {
        // The log runs before the pools are emptied because it reads the current pool counts. Only
        // elements sitting in the pool are destroyed; instances handed out and not yet released
        // stay alive.
        PrintNeededAssetCompareResult();

        foreach (var key in PooledElements.Keys)
        {
            foreach (IPoolable obj in PooledElements[key])
            {
                Destroy(obj.GetRootObject());
            }
        }

        PooledElements.Clear();
    }

    void PreloadElementsForScene(string sceneName)
    {
        // Stops a preload still running for the previous scene. If no mapping matches the scene
        // name, nothing is preloaded and OnAssetsPreloaded is not raised.
        StopAllCoroutines();
        InitialPreloadedElementsCount = new Dictionary<string, int>();
        var sceneConfig = ElementsToPreloadPerScene.Find(x => x.SceneName == sceneName);
        if (sceneConfig != null)
            StartCoroutine(Co_PreLoadElements(sceneConfig.Config));
    }

    IEnumerator Co_PreLoadElements(List<PoolableElementConfig> preloadList)
    {
        foreach (var config in preloadList)
        {
            PooledElements.AddKey(config.Id);
            // Ids must be unique within one scene's list, because Dictionary.Add throws on a
            // duplicate key. An Amount of zero or less registers the key but creates nothing.
            InitialPreloadedElementsCount.Add(config.Id, config.Amount);
            for (int i = 0; i < config.Amount; i++)
            {
                IPoolable newObj = InstantiateElement(config.PooledObject, config.Id);
                ReturnElementToPool(newObj);
                // Spreads instantiation over frames, one element per frame, so an Amount of 3
                // takes three frames.
                yield return 0;
            }
        }
        yield return 0;
        OnAssetsPreloaded();
    }

    IPoolable InstantiateElement(GameObject poolableObjectGO, string poolId)
    {
        var newObjGO = Instantiate(poolableObjectGO);
        var newObj = newObjGO.GetComponentWithInterface<IPoolable>();
        newObj.GetRootObject().name = poolId;
        return newObj;
    }

    IPoolable GetElementFromPool(IPoolable poolableObject)
    {
        // Takes the last element, so the most recently returned one is reused first. The list must
        // not be empty; GetAsset checks this before calling.
        var lastElementIndex = PooledElements[poolableObject.PoolId].Count - 1;
        IPoolable obj = PooledElements[poolableObject.PoolId][lastElementIndex];
        PooledElements[poolableObject.PoolId].RemoveAt(lastElementIndex);
        GameObject rootObj = obj.GetRootObject();
        rootObj.transform.SetParent(null);
        rootObj.SetActive(true);
        return obj;
    }

    void ReturnElementToPool(IPoolable poolableObj)
    {
        // Unhooks the release handler so an element that is returned and later handed out again is
        // subscribed only once.
        poolableObj.OnRelease -= HandleElementReleased;
        GameObject rootObj = poolableObj.GetRootObject();
        rootObj.transform.position = new Vector3(-1000, 0 ,0);
        rootObj.transform.SetParent(PoolRoot.transform);
        rootObj.SetActive(false);
        PooledElements.Add(poolableObj.PoolId, poolableObj);
    }

    public T GetAsset<T>(IPoolable poolableObject) where T : class
    {
        return GetAsset(poolableObject) as T;
    }

    public IPoolable GetAsset(IPoolable poolableObject)
    {
        if (!PooledElements.ContainsKey(poolableObject.PoolId))
            PooledElements.AddKey(poolableObject.PoolId);

        IPoolable newObj;
        // With nothing pooled, a fresh copy of the template's root object is made, so a request
        // never waits on the pool.
        if (PooledElements[poolableObject.PoolId].Count <= 0)
            newObj = InstantiateElement(poolableObject.GetRootObject(), poolableObject.PoolId);
        else
            newObj = GetElementFromPool(poolableObject);

        // Reset runs on both new and reused elements, so each handout starts from the same state.
        newObj.Reset();
        newObj.OnRelease += HandleElementReleased;

        return newObj;
    }

    public bool HasElementReady(string elementPoolId)
    {
        return PooledElements.ContainsKey(elementPoolId) && PooledElements[elementPoolId].Count > 0;
    }

    void HandleElementReleased(IPoolable releasedObj)
    {
        ReturnElementToPool(releasedObj);
    }

    void PrintNeededAssetCompareResult()
    {
        string txt = "Needed assets compare result: \n";

        foreach (var key in PooledElements.Keys)
        {
            var initialCount = 0;
            var neededInScene = PooledElements[key].Count;
            if (InitialPreloadedElementsCount.ContainsKey(key))
            {
                initialCount = InitialPreloadedElementsCount[key];
            }
            // Difference is pool count minus preload amount: 8 pooled against 5 preloaded logs 3.
            // Ids never preloaded count from 0.
            txt += string.Format("Preloaded elements for {0}: {1} | Needed: {2}. Difference: {3} \n",key, initialCount, neededInScene, neededInScene - initialCount);
        }

        txt += "RESULT END";
        
        Debug.Log("AssetProvider - " + txt);
    }

    #region Editor Helpers


    [Serializable]
    public class PooledElementPersSceneMapping
    {
        public string SceneName;
        public List<PoolableElementConfig> Config;
    }

    [Serializable]
    public class PoolableElementConfig
    {
        public string Id;
        public GameObject PooledObject;
        public int Amount;
    }

    #endregion
}
