/*
 * Sets a PunPrefabPool as PhotonNetwork's prefab pool before the first scene loads. Each prefab
 * asset keys a queue of inactive instances, and every instance handed out is tracked by instance
 * ID so ReturnToPool can find its queue. InitializePool, run from Awake, claims the static
 * Instance and warms every PrefabToSpawn entry. Resources paths are cached in the static PathToGo
 * so repeat lookups skip Resources.Load. Returned objects sit deactivated under this component
 * until reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class PunPooling : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; maps a Resources path to its loaded prefab, and the first entry for
    /// a path is kept.
    /// </summary>
    public static Dictionary<string, GameObject> PathToGo = new Dictionary<string, GameObject>();


    [System.Serializable]
    public class WarmPrefab
    {
        public GameObject Prefab;
        public int Count = 2;
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void SetPooling()
    {
        PhotonNetwork.PrefabPool = new PunPrefabPool();
    }

    public static PunPooling Instance { get; private set; }

    private bool initialized;

    public List<WarmPrefab> PrefabToSpawn = new List<WarmPrefab>();

    /// <summary>
    /// Maps each prefab asset to its queue of inactive instances ready for reuse.
    /// </summary>
    private Dictionary<GameObject, Queue<GameObject>> goToPoolDic = new Dictionary<GameObject, Queue<GameObject>>();
    /// <summary>
    /// Maps the instance ID of each object currently out of the pool to the queue it must go back
    /// to; the entry is removed on return.
    /// </summary>
    private Dictionary<int, Queue<GameObject>> spawnIdToPoolDic = new Dictionary<int, Queue<GameObject>>();

    private void Awake()
    {
        InitializePool();
    }

    // 이거 awake에서 호출하는 함수인데 호출자를 알 수 없으니까 혹시 몰라서 public함
    public void InitializePool()
    {
        // A repeated call is ignored, so warm-up runs only once per component.
        if(initialized)
        {
            return;
        }

        Instance = this;
        initialized = true;

        for(int i = 0; i < PrefabToSpawn.Count; i++)
        {
            AddPoolingObjectWithWarmUp(PrefabToSpawn[i].Prefab, PrefabToSpawn[i].Count);
        }
    }

    public void AddPoolingObjectWithWarmUp(string path, int warmCount)
    {
        // A path that does not load as a GameObject is skipped silently.
        var go = Resources.Load(path) as GameObject;
        if (go == null) {
            return;
        }

        if(!PathToGo.ContainsKey(path)) {
            PathToGo.Add(path, go);
        }

        AddPoolingObjectWithWarmUp(go, warmCount);
    }

    public void AddPoolingObjectWithWarmUp(GameObject go, int warmCount)
    {
        // scene.isLoaded is true for objects in a loaded scene, so scene objects are rejected and
        // only assets can key a pool.
        if(go.scene.isLoaded)
        {
            throw new System.Exception("Is not prefab");
        }
        
        List<GameObject> temp = new List<GameObject>();

        // All spawns happen before any return, which forces warmCount distinct instances; e.g.
        // warmCount 2 on an empty pool instantiates two and leaves both queued.
        for (int i = 0; i < warmCount; ++i)
        {
            GameObject spawned = GetFromPool(go, Vector3.zero, Quaternion.identity);

            if(spawned != null)
            {
                temp.Add(spawned);
            }
        }

        for(int i = 0; i <temp.Count; i++)
        {
            ReturnToPool(temp[i]);
        }
        
    }
    
    
    // Pun Prefab pool에서 쓰는 PoolingSystem
    public GameObject GetFromPool(GameObject go, Vector3 position, Quaternion rotation)
    {
        if (go.scene.isLoaded)
        {
            throw new System.Exception("Is not prefab");
        }
        if (!goToPoolDic.TryGetValue(go, out var pool))
        {
            pool = new Queue<GameObject>();
            goToPoolDic.Add(go, pool);
        }

        // An empty queue instantiates a fresh copy. Otherwise the oldest returned instance is
        // detached from the pool parent, placed and reactivated, and either way its ID is
        // registered against this queue.
        if (pool.Count == 0)
        {
            var spawned = Instantiate(go, position, rotation);
            spawnIdToPoolDic.Add(spawned.GetInstanceID(), pool);
            return spawned;
        }
        else
        {
            var spawned = pool.Dequeue();
            spawned.transform.SetParent(null);
            spawned.transform.position = position;
            spawned.transform.rotation = rotation;
            spawned.SetActive(true);
            spawnIdToPoolDic.Add(spawned.GetInstanceID(), pool);
            return spawned;
        }
    }

    // path는 Resources의 부모 폴더 기준 이후의 경로
    // ex) 이펙트 프리팹의 경로가 'Assets\Scripts\Resources\Effect'면 "Effect"
    public GameObject GetFromPool(string path, Vector3 position, Quaternion rotation)
    {
        GameObject go = null;
        // An unknown path loads from Resources once and is cached, and a failed load returns null.
        // The rest matches the prefab overload without the scene-object check.
        if(!PathToGo.TryGetValue(path, out go)) {
            go = Resources.Load<GameObject>(path);
            if (go == null) {
                return null;
            }
            PathToGo.Add(path, go);
        }

        if (!goToPoolDic.TryGetValue(go, out var pool))
        {
            pool = new Queue<GameObject>();
            goToPoolDic.Add(go, pool);
        }

        if (pool.Count == 0)
        {
            var spawned = Instantiate(go, position, rotation);
            spawnIdToPoolDic.Add(spawned.GetInstanceID(), pool);
            return spawned;
        }
        else
        {
            var spawned = pool.Dequeue();
            spawned.transform.SetParent(null);
            spawned.transform.position = position;
            spawned.transform.rotation = rotation;
            spawned.SetActive(true);
            spawnIdToPoolDic.Add(spawned.GetInstanceID(), pool);
            return spawned;
        }
    }

    public void ReturnToPool(GameObject spawned, float timer)
    {
        StartCoroutine(CoReturnToPool(spawned, timer));
    }



    private System.Collections.IEnumerator CoReturnToPool(GameObject spawned, float timer)
    {
        // Counts scaled frame time, and a timer of 0 or less returns the object within this call.
        for (float i = 0; i < timer; i += Time.deltaTime)
        {
            yield return null;
        }

        ReturnToPool(spawned);
    }

    public void ReturnToPool(GameObject spawned)
    {
        if(spawned == null)
        {
            return;
        }

        var key = spawned.GetInstanceID();
        // An object this pool did not hand out is destroyed rather than queued.
        if (!spawnIdToPoolDic.TryGetValue(key, out var pool))
        {
            Destroy(spawned);
            return;
        }

        spawnIdToPoolDic.Remove(spawned.GetInstanceID());
        
        // Idle instances are kept under this component and hidden until GetFromPool reactivates
        // them.
        spawned.transform.SetParent(this.transform);
        spawned.SetActive(false);
        
        pool.Enqueue(spawned);
    }
}
