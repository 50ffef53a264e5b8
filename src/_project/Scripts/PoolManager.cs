/*
 * Keeps fixed pools of premade effect objects (explosions, flashes, ghost explosions, debris and
 * fire) that survive scene loads, so effects are handed out instead of instantiated at runtime.
 * Awake claims the shared Instance, and Start fills each pool with nine inactive copies. The
 * GetPooled methods return the first inactive copy, or null when all are busy, and Explode and
 * GetGhostExplosion place and activate one. A copy returns to its pool just by being deactivated,
 * either by its own behaviour or by Reset. The lists exist only after Start, so none of these
 * methods may be called before Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {

    /// <summary>
    /// The first PoolManager to wake claims this static reference, and any later duplicate destroys
    /// its own GameObject.
    /// </summary>
    public static PoolManager Instance = null;

    public GameObject explosion;
    public GameObject explosionLarge;
    public GameObject flash;
    public GameObject bigFlash;
    public GameObject ghostExplosion;
    public GameObject carDebris;
    public GameObject burningFire;
    public GameObject laser;
    public GameObject amok;
    public GameObject airstrike;
    public GameObject godmodeParticle;

    private List<GameObject> pooledMediumExplosion;
    private List<GameObject> pooledLargeExplosion;
    private List<GameObject> pooledFlashExplosion;
    private List<GameObject> pooledLargeFlashExplosion;
    private List<GameObject> pooledGhostExplosion;
    private List<GameObject> pooledDebrisExplosion;
    private List<GameObject> pooledFire;

    /// <summary>
    /// Size of every pool. Once all nine of one kind are active, requests for that kind return null
    /// and the effect is skipped.
    /// </summary>
    private int pooledCount = 9;

    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(this.gameObject);

        // Keeps the manager and its lists alive across scene loads. The pooled copies are marked
        // separately below.
        DontDestroyOnLoad(this.gameObject);
    }

	// Use this for initialization
	void Start () {

        CreateMediumExplosions();
        CreateLargeExplosions();
        CreateFlashExplosions();
        CreateGhostExplosions();
        CreateDebrisExplosions();
        CreateFire();

	}

    /// <summary>
    /// Deactivates every active object in all seven lists, returning them all to the free state at
    /// once.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < pooledMediumExplosion.Count; i++)
        {
            if (pooledMediumExplosion[i].activeInHierarchy)
                pooledMediumExplosion[i].SetActive(false);
        }
        for (int i = 0; i < pooledLargeExplosion.Count; i++)
        {
            if (pooledLargeExplosion[i].activeInHierarchy)
                pooledLargeExplosion[i].SetActive(false);
        }
        for (int i = 0; i < pooledFlashExplosion.Count; i++)
        {
            if (pooledFlashExplosion[i].activeInHierarchy)
                pooledFlashExplosion[i].SetActive(false);
        }
        for (int i = 0; i < pooledLargeFlashExplosion.Count; i++)
        {
            if (pooledLargeFlashExplosion[i].activeInHierarchy)
                pooledLargeFlashExplosion[i].SetActive(false);
        }
        for (int i = 0; i < pooledGhostExplosion.Count; i++)
        {
            if (pooledGhostExplosion[i].activeInHierarchy)
                pooledGhostExplosion[i].SetActive(false);
        }
        for (int i = 0; i < pooledDebrisExplosion.Count; i++)
        {
            if (pooledDebrisExplosion[i].activeInHierarchy)
                pooledDebrisExplosion[i].SetActive(false);
        }

        for (int i = 0; i < pooledFire.Count; i++)
        {
            if (pooledFire[i].activeInHierarchy)
                pooledFire[i].SetActive(false);
        }

    }

    void CreateMediumExplosions()
    {
        pooledMediumExplosion = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            // The copy is deactivated immediately so it counts as free. It needs its own
            // DontDestroyOnLoad because Instantiate without a parent places it at the scene root,
            // outside the manager's hierarchy.
            GameObject obj = (GameObject)Instantiate(explosion);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledMediumExplosion.Add(obj);
        }
    }

    void CreateLargeExplosions()
    {
        pooledLargeExplosion = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            GameObject obj = (GameObject)Instantiate(explosionLarge);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledLargeExplosion.Add(obj);
        }
    }

    void CreateFlashExplosions()
    {
        pooledFlashExplosion = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            GameObject obj = (GameObject)Instantiate(flash);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledFlashExplosion.Add(obj);
        }

        // This method fills two lists: the large flash pool is built here as well, from bigFlash.
        pooledLargeFlashExplosion = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            GameObject obj = (GameObject)Instantiate(bigFlash);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledLargeFlashExplosion.Add(obj);
        }

    }

    void CreateGhostExplosions()
    {
        pooledGhostExplosion = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            GameObject obj = (GameObject)Instantiate(ghostExplosion);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledGhostExplosion.Add(obj);
        }
    }

    void CreateDebrisExplosions()
    {
        pooledDebrisExplosion = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            GameObject obj = (GameObject)Instantiate(carDebris);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledDebrisExplosion.Add(obj);
        }
    }

    void CreateFire()
    {
        pooledFire = new List<GameObject>();

        for (int i = 0; i < pooledCount; i++)
        {
            GameObject obj = (GameObject)Instantiate(burningFire);
            obj.SetActive(false);
            DontDestroyOnLoad(obj);
            pooledFire.Add(obj);
        }
    }

    /// <summary>
    /// Linear scan returning the first copy that is not active in the hierarchy. A null result
    /// means every copy is in use, so callers must check for it. All the GetPooled methods follow
    /// this rule.
    /// </summary>
    public GameObject GetPooledFire()
    {
        for (int i = 0; i < pooledFire.Count; i++)
        {
            if (!pooledFire[i].activeInHierarchy)
            {
                return pooledFire[i];
            }
        }
        return null;
    }

    public GameObject GetPooledFlashExplosion()
    {
        for (int i = 0; i < pooledFlashExplosion.Count; i++)
        {
            if (!pooledFlashExplosion[i].activeInHierarchy)
            {
                return pooledFlashExplosion[i];
            }
        }
        return null;
    }

    public GameObject GetPooledLargeFlashExplosion()
    {
        for (int i = 0; i < pooledLargeFlashExplosion.Count; i++)
        {
            if (!pooledLargeFlashExplosion[i].activeInHierarchy)
            {
                return pooledLargeFlashExplosion[i];
            }
        }
        return null;
    }

    public GameObject GetPooledMediumExplosion()
    {
        for (int i = 0; i < pooledMediumExplosion.Count; i++)
        {
            if (!pooledMediumExplosion[i].activeInHierarchy)
            {
                return pooledMediumExplosion[i];
            }
        }
        return null;
    }

    public GameObject GetPooledLargeExplosion()
    {
        for (int i = 0; i < pooledLargeExplosion.Count; i++)
        {
            if (!pooledLargeExplosion[i].activeInHierarchy)
            {
                return pooledLargeExplosion[i];
            }
        }
        return null;
    }

    public GameObject GetPooledDebrisExplosion()
    {
        for (int i = 0; i < pooledDebrisExplosion.Count; i++)
        {
            if (!pooledDebrisExplosion[i].activeInHierarchy)
            {
                return pooledDebrisExplosion[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Any size below 1, including negatives, uses the medium pool, and 1 or more uses the large
    /// pool. For example, Explode(0, p) activates a medium explosion at p and Explode(3, p) a large
    /// one. Rotation is reset because a reused copy keeps its previous transform.
    /// </summary>
    public void Explode(int size, Vector3 pos)
    {
        if (size < 1)
        {
            GameObject obj = GetPooledMediumExplosion();
            if (obj != null)
            {
                obj.transform.position = pos;
                obj.transform.rotation = Quaternion.identity;
                // The copy is activated last, so anything it starts in OnEnable already sees the
                // new position.
                obj.SetActive(true);
            }
        }
        else
        {
            GameObject obj = GetPooledLargeExplosion();
            if (obj != null)
            {
                obj.transform.position = pos;
                obj.transform.rotation = Quaternion.identity;
                obj.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Unlike Explode, this sets only the position, so a reused ghost explosion keeps the rotation
    /// it last had. If the pool is exhausted, nothing happens.
    /// </summary>
    public void GetGhostExplosion(Vector3 pos)
    {
        GameObject obj = GetPooledGhostExplosion();
        if (obj != null)
        {
            obj.transform.position = pos;
            obj.SetActive(true);
        }
    }

    public GameObject GetPooledGhostExplosion()
    {
        for (int i = 0; i < pooledGhostExplosion.Count; i++)
        {
            if (!pooledGhostExplosion[i].activeInHierarchy)
            {
                return pooledGhostExplosion[i];
            }
        }
        return null;
    }

}
