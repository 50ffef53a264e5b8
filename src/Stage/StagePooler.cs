/*
 * Keeps pools of inactive stage tiles and a list of grid positions that hold a tile, shared
 * through the static current reference. Start sizes the despawn distance and fills three pools: a
 * fixed count of random basic tiles that are reused, and shuffled uncommon and unique tiles that
 * leave their pools when handed out, so each is given once. GetStagePiece picks which pool to draw
 * from, and DestroyStage tears everything down along with this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class StagePooler : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so other scripts can rely on it only after this object has awoken.
	/// </summary>
	public static StagePooler current;
	public GameObject starterPiece;
	private GameObject starteri;
	public GameObject[] variousPieces;
	public GameObject[] uncommonPieces;
	public GameObject[] uniquePieces;
	private List<GameObject> stagePieces=new List<GameObject>();
    private List<GameObject> uncommonStagePieces=new List<GameObject>();
    private List<GameObject> specialPieces=new List<GameObject>();
    private List<GameObject> busyGos=new List<GameObject>();
    /// <summary>
    /// Holds world x,z positions of tiles, not tile indices; the origin is added in Start and
    /// RemoveGridPoint keeps it.
    /// </summary>
    public List<Vector2> takenGridPoints;

    /// <summary>
    /// Seconds since level load after which an uncommon tile may be given; each handout moves it 9
    /// seconds later.
    /// </summary>
    private float nextUncommonAt = 45;

    /// <summary>
    /// Kept squared so tiles can compare squared distances without a square root.
    /// </summary>
    private float haivytysEtaisyys=100;

	public int count = 36;
	public int gridSize = 66;
	[Tooltip("Use odd numbers, minimum: 3")]
	public int gridSquares = 3;
	
    private Vector2 latestTileLocation=Vector2.zero;

	void Awake () {
		current = this;
		starteri = (GameObject)Instantiate (starterPiece, Vector3.zero, Quaternion.identity);
		starteri.SetActive (true);
		starteri.name="STARTER_GROUND_ZERO";
	}

	void Start()
	{
		// With gridSquares 3 and gridSize 66, gridSplit is 1, so 1 * 66 * 1.6 = 105.6 units,
		// squared to about 11151.
		haivytysEtaisyys = ((float)gridSplit () * (float)gridSize)*1.6f;
		haivytysEtaisyys *= haivytysEtaisyys;
		AddGridPoint (new Vector2 (0, 0));
		StoreBasePieces ();
        StoreUncommonPieces();
        StoreUniquePieces();
        CarManager.Instance.UpdateSpecialTileAt();
	}

	public void DestroyStage(){
		// Resets the last visited tile to the origin before the pools are emptied.
		LatestTileVisited (0, 0);
        if (starteri != null)
        {
            Destroy(starteri);
        }
		for(int i=0;i<stagePieces.Count;i++)
		{
			Destroy (stagePieces [i]);
		}
		stagePieces=new List<GameObject>();
		for(int i=0;i<uncommonStagePieces.Count;i++)
		{
			Destroy (uncommonStagePieces [i]);
		}
		uncommonStagePieces=new List<GameObject>();
		for(int i=0;i<specialPieces.Count;i++)
		{
			Destroy (specialPieces [i]);
		}
		specialPieces=new List<GameObject>();
		takenGridPoints = new List<Vector2> ();
		busyGos=new List<GameObject>();
		Destroy (this.gameObject);
	}
	
	private void StoreBasePieces()
	{
		// A full pool returns early, so a repeated call creates no extra copies.
		if (stagePieces.Count >= count) {
			Debug.Log ("<color=#FF00FFFF>StagePieces already stored. Cancelling...</color>");
			return;		
		}
		Debug.Log ("<color=#00FFFFFF>Storing pieces...</color>");
		stagePieces=new List<GameObject>();
		for (int i=0; i<count; i++) {
			// Each slot is a random basic prefab, so one prefab can appear many times.
			GameObject piece = (GameObject)Instantiate (variousPieces [Random.Range (0, variousPieces.Length)]);
			piece.SetActive (false);
			stagePieces.Add (piece);
		}
	}

    private void StoreUncommonPieces()
    {
        uncommonStagePieces=new List<GameObject>();
        if (uncommonPieces == null || uncommonPieces.Length == 0)
        {
            return;
        }
        // Shuffling gives uncommon tiles a new order each run, since they are handed out front to
        // back.
        uncommonPieces = MyUtils.shuffledGameObjects(uncommonPieces);
        for (int i = 0; i < uncommonPieces.Length; i++)
        {
            GameObject pieceUncommon = (GameObject)Instantiate(uncommonPieces[i]);
            pieceUncommon.SetActive(false);
            uncommonStagePieces.Add(pieceUncommon);
        }
    }

    private void StoreUniquePieces()
    {
        specialPieces=new List<GameObject>();
        if (uniquePieces == null || uniquePieces.Length == 0)
        {
            return;
        }
        uniquePieces = MyUtils.shuffledGameObjects(uniquePieces);
        for (int i = 0; i < uniquePieces.Length; i++)
        {
            GameObject pieceUnique = (GameObject)Instantiate(uniquePieces[i]);
            pieceUnique.SetActive(false);
            specialPieces.Add(pieceUnique);
        }
    }

	public void LatestTileVisited(float x,float z)
	{
		latestTileLocation.x = x;
		latestTileLocation.y = z;
	}

	public Vector2 getLatestTileLocation()
	{
		return latestTileLocation;
	}

    public GameObject GetStagePiece()
    {
        // A unique tile has a 30 percent chance when the car manager allows one; otherwise an
        // uncommon tile once its time has passed; otherwise the first inactive basic tile. The
        // first two branches return their search result directly, even null.
        if (CarManager.Instance.isSpecialAvailable() && specialPieces.Count > 0 && Random.value < 0.3f)
        {
            return GetUniquePiece();
        }
		else if(Time.timeSinceLevelLoad > nextUncommonAt && uncommonStagePieces.Count > 0)
		{
			return GetUncommonPiece();
		}
		else if (stagePieces.Count == 0) {
			MyDebug.Log ("<color=#FFAA00FF>WARNING: No StagePieces set up. Fixing now...</color> (basic).");
			StoreBasePieces();
		}
        // Basic tiles stay in the list and become free again once deactivated.
        for (int i = 0; i < stagePieces.Count; i++)
        {
            if (!stagePieces[i].activeInHierarchy)
            {
                return stagePieces[i];
            }
        }
		MyDebug.Log ("<color=#FFFF00FF>NO PIECE FOUND</color> (basic). stagePieces: "+stagePieces.Count);
        return null;
    }

	public GameObject GetUncommonPiece()
	{
		for(int i=0;i<uncommonStagePieces.Count;i++)
		{
			if(!uncommonStagePieces[i].activeInHierarchy)
			{
				GameObject uncommonGo = uncommonStagePieces[i];
				// Leaving the pool means this uncommon tile is given out only once per stage.
				uncommonStagePieces.RemoveAt(i);
                nextUncommonAt = Time.timeSinceLevelLoad + 9f;
				return uncommonGo;
			}
		}
		Debug.Log ("<color=#FFFF00FF>NO PIECE FOUND</color>");
		return null;
	}

	public GameObject GetUniquePiece()
	{
		for(int i=0;i<specialPieces.Count;i++)
		{
			if(!specialPieces[i].activeInHierarchy)
			{
				GameObject specialGo = specialPieces[i];
				specialPieces.RemoveAt(i);
				CarManager.Instance.UpdateSpecialTileAt();
				return specialGo;
			}
		}
		Debug.Log ("<color=#FFFF00FF>NO PIECE FOUND</color>");
		return null;
	}

	public bool isBusy(){
		return busyGos.Count>0;
	}

	public bool isTaken(Vector2 tmp){
		return takenGridPoints.Contains (tmp);
	}

	public void AddGridPoint(Vector2 tmp){
		if (!takenGridPoints.Contains (tmp)) {
			takenGridPoints.Add (tmp);
		}
	}

	public void RemoveGridPoint(Vector2 tmp){
		// The origin is never removed, so the starter position always reads as taken.
		if (takenGridPoints.Contains (tmp) && tmp != Vector2.zero) {
			takenGridPoints.Remove (tmp);
		}
	}

	public float haivytysEtaisyysPow(){
		return haivytysEtaisyys;
	}

	public int gridSplit()
	{
		// Tiles on each side of the centre: 3 squares give 1, 5 give 2.
		return ((gridSquares - 1) / 2);
	}
}
