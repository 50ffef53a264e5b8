/*
 * Runs on each stage tile to spawn neighbours around the player and recycle tiles left behind.
 * OnEnable resets the tile and randomises its optional objects. Every 0.29 seconds DoCheck
 * deactivates the tile when it is too far from the last visited tile, and fills each free grid
 * position around it from StagePooler when the player enters. Disabling frees the tile's grid
 * point so it can be filled again.
 */
using UnityEngine;

public class StagePopulate : MonoBehaviour {
	public bool starterPiece;
	public bool specialEncounter;
	public string specialID="TILE_NAME";
	public bool waitForVisit;
	public int waitingTime=10;
	private float waitingEndsAt;

	private bool visited;
	public GameObject[] allChildren;
	public GameObject[] altObjects;
	public GameObject[] specialObjects;
	private bool alreadyDone;
	private bool vapaa;
	/// <summary>
	/// The four right-angle turns that new tiles are randomly given.
	/// </summary>
	private int[] kulmat = new int[4] { 90, 180, -90, 0 };
	private bool starterDone;
	/// <summary>
	/// Special objects show only if the time score exceeds this when the tile is enabled.
	/// </summary>
	private int specialTimeTreshold = 45;


	void OnEnable(){
		starterDone = false;
		alreadyDone=false;
		// Delays the first check until 0.29 seconds after enabling.
		checkTimer=Time.time+0.29f;
		visited=false;
		waitingEndsAt=Time.time+waitingTime;
		if (allChildren.Length > 0)
		{
			for(int i=0;i<allChildren.Length;i++)
			{
				allChildren[i].SetActive(true);
			}
		}

		if (altObjects.Length > 0)
		{
			PerObject();
		}
        if (specialObjects.Length > 0)
        {
            if (GameManager.Instance != null && GameManager.Instance.getTimeScore() > specialTimeTreshold)
            {
                SpessuObut(true);
            }
            else
            {
                SpessuObut(false);
            }
        }

        if (specialEncounter)
        {
            if (GameManager.Instance != null) {
                GameManager.Instance.SpecialNameTimer("RANDOM ENCOUNTER NEARBY",2.1f);
            }
            MyDebug.Log ("<color=#00FF33>Special encounter spawned:</color> "+ specialID);
        }
	}

    void SpessuObut(bool status)
    {
        if (specialObjects != null && specialObjects.Length > 0)
        {
            for (int i = 0; i < specialObjects.Length; i++)
            {
                if (specialObjects[i] != null)
                {
                    specialObjects[i].SetActive(status);
                }
            }
        }
    }

	void OnDisable(){
		// Frees this tile's position so a neighbour can place a new tile there.
		StagePooler.current.RemoveGridPoint (new Vector2 (transform.position.x, transform.position.z));
		alreadyDone = false;
	}

	private float checkTimer=0.3f;

    void Update()
    {
        // The starter tile spawns its neighbours on its first frame, before the game-over check,
        // without waiting for the player to enter.
        if (starterPiece && !starterDone)
        {
            PlayerArrived();
            starterDone = true;
        }
        
        if (GameManager.Instance != null && GameManager.Instance.isGameOver())
        {
            return;
        }

        if (Time.time > checkTimer)
        {
            DoCheck();
            checkTimer = Time.time + 0.29f;
        }

    }

    void DoCheck()
    {
        if (!starterPiece)
        {
            // A waiting tile is not recycled until visited or until waitingTime seconds have
            // passed.
            if (waitForVisit && !visited)
            {
                if (Time.time > waitingEndsAt)
                {
                    visited = true;
                }
            }
            else
            {
                myPos.x = transform.position.x;
                myPos.y = transform.position.z;
                playerPos = StagePooler.current.getLatestTileLocation();

                Vector2 tmp = playerPos - myPos;
                float d = tmp.sqrMagnitude;
                // With the defaults, a tile farther than about 105.6 units from the last visited
                // tile is deactivated.
                if (d > StagePooler.current.haivytysEtaisyysPow())
                {
                    Destroy();
                }
            }
        }

        // alreadyDone stays set while the player is inside, so spawning happens once per entry;
        // leaving clears it so re-entry spawns again.
        if (!alreadyDone && IsPlayerInside())
        {
            PlayerArrived();
        }


        if (alreadyDone && !IsPlayerInside())
        {
            PlayerLeft();
        }


    }

    bool IsPlayerInside()
    {

        // gridSize / 2 is integer division: 66 gives 33, so the inside test is strictly within ±33
        // on x and z.
        float targetPos_Z1 = transform.position.z + StagePooler.current.gridSize / 2;
        float targetPos_Z2 = transform.position.z - StagePooler.current.gridSize / 2;
        float targetPos_X1 = transform.position.x - StagePooler.current.gridSize / 2;
        float targetPos_X2 = transform.position.x + StagePooler.current.gridSize / 2;

        return (GameManager.Instance.playerPos().z > targetPos_Z2
                && GameManager.Instance.playerPos().z < targetPos_Z1
                && GameManager.Instance.playerPos().x > targetPos_X1
                && GameManager.Instance.playerPos().x < targetPos_X2);

    }



	private Vector2 myPos=Vector2.zero;
	private Vector2 playerPos=Vector2.zero;

	void PlayerArrived()
	{
		if (alreadyDone == true) {
			return;
		}
		alreadyDone = true;
		visited = true;
		if (specialEncounter)
		{
			GameManager.Instance.SpecialEncounter(specialID);
		}

		int count = 0;
		StagePooler.current.LatestTileVisited (transform.position.x, transform.position.z);
		// Visits every offset in a gridSquares by gridSquares block, this tile included; for 3
		// that is 9 positions.
		for (int x = -StagePooler.current.gridSplit(); x <= StagePooler.current.gridSplit(); x++) {
			for (int z = -StagePooler.current.gridSplit(); z <= StagePooler.current.gridSplit(); z++) {
				Tarkista (x *StagePooler.current.gridSize, z *StagePooler.current.gridSize);
				if (vapaa) {
					Create (x *StagePooler.current.gridSize, z *StagePooler.current.gridSize);
					count++;
				}

			}
		}
	}

	void PlayerLeft(){
		alreadyDone = false;
	}

	void Tarkista(int x,int z){
		Vector2 tmp = new Vector2 (transform.position.x + x, transform.position.z + z);
		// Taken positions are compared as exact float coordinates.
		vapaa=!StagePooler.current.isTaken (tmp);
	}

	void Create(int x,int z)
	{
		GameObject piece=StagePooler.current.GetStagePiece();
		if (piece == null) {
			return;
		}
		piece.transform.position=transform.position+ new Vector3(x,0,z);
        piece.transform.rotation = Quaternion.identity;
        piece.transform.Rotate(Vector3.up * kulmat[UnityEngine.Random.Range(0, kulmat.Length)]);
        piece.SetActive (true);
		
		// Truncation toward zero names tiles, e.g. x 132 gives 2 and x -66 gives -1.
		int tmpx = (int)(piece.transform.position.x / StagePooler.current.gridSize);
		int tmpz = (int)(piece.transform.position.z / StagePooler.current.gridSize);
		string strombaName="stage_"+tmpx+"_"+tmpz;
		// Marking the spot at once makes later loop steps and other tiles skip it.
		StagePooler.current.AddGridPoint (new Vector2(piece.transform.position.x,piece.transform.position.z));

		piece.gameObject.name=strombaName;
	}

	void PerObject() {
		if (altObjects == null) {
			return;		
		}
		if (altObjects.Length < 1) {
			return;		
		}
		for(int i=0;i<altObjects.Length;i++)
		{
			// Each alternative object is hidden with even chance.
			if(UnityEngine.Random.value <0.5f)
			{
				altObjects[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Deactivates rather than destroys, so the tile can be reused, and OnDisable frees its grid
	/// point.
	/// </summary>
	void Destroy(){
		this.gameObject.SetActive (false);
	}

}
