/*
 * Spawns a burst of pooled floating reward icons for one reward, places each one on the given
 * canvas at the start position and starts its flight to the target. The loop index becomes each
 * element's stagger delay, and the loop stops early when the pool has none ready.
 */
using UnityEngine;
using Warzone.Systems;

public class FloatingElementSpawner
{
    private GameObject FloatyElementPrefab;
    private IPoolable FloatyElementPoolableObj;

	public FloatingElementSpawner()
	{
        FloatyElementPrefab = Resources.Load("FloatingElement") as GameObject;
        FloatyElementPoolableObj = FloatyElementPrefab.GetComponent<FloatingElementHandler>();

    }

    public void Spawn(FloatingElementHandler.RewardType rewardType, Vector3 startPos, Vector3 targetPos, int amount, Canvas canvas)
    {
        // Amounts above 10 grow by square root: 110 gives 10 + √100 = 20, and 35 gives 10 + √25 =
        // 15.
        int spawnCount = (amount <= 10) ? amount : 10 + (int)Mathf.Round(Mathf.Sqrt((amount - 10)));

        for (int i = 0; i < spawnCount; i++)
        {
            if (!AssetProvider.Instance.HasElementReady(FloatyElementPoolableObj.PoolId))
            {
                break;
            }

            FloatingElementHandler instance = AssetProvider.Instance.GetAsset<FloatingElementHandler>(FloatyElementPoolableObj);
            instance.transform.SetParent(canvas.transform);
            instance.transform.position = startPos;
            instance.Initialise(rewardType, i, targetPos);
        }
    }
}
