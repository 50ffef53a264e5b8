/*
 * Keeps the single persistent record of every car, its unlock state, lifetime statistics and the
 * selected car, and also holds the camera sizing values and a replay recording buffer. Awake sets
 * up the singleton and can wipe all save data. Start loads from the binary file, or from
 * PlayerPrefs when the file can't be read, or builds a fresh list, then adds any missing cars and
 * saves. After each round, UpdateCarSpecs adds the round's figures to the current car and
 * UnlockQuery turns them into unlocks through the counting helpers. Save writes the same SaveData
 * to both PlayerPrefs and the file.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

public class GeneralManager : MonoBehaviour
{
	#region Variables
	/// <summary>
	/// Set by the first Awake to run; any later copy destroys itself, so other scripts reach the
	/// shared data through this field.
	/// </summary>
	public static GeneralManager Instance = null;

	/// <summary>
	/// Keyed by car name. Each CarData carries its own index, and that index, not the dictionary
	/// position, is what currentVehicleIndex refers to.
	/// </summary>
	public Dictionary<string, CarData> cars;
	/// <summary>
	/// Matches a CarData.index. It is written to SaveData, so the selection survives restarts.
	/// </summary>
	int currentVehicleIndex;

	bool portraitMode;
	/// <summary>
	/// When set in the inspector, Awake clears PlayerPrefs and the save file on every launch.
	/// </summary>
	public bool deleteSavedata;
	bool restarting;
	bool lockedWasClicked;
	float clickEndTime;
	bool carPackOnePurchased;
	bool carPackTwoPurchased;

	/// <summary>
	/// Ortho and perspective are the current camera sizes. In portrait they are the originals
	/// multiplied by aspectRatio, and in landscape they equal the originals.
	/// </summary>
	private float perspective = 23.625f;
	private float origPerspective = 23.625f;
	private float ortho = 22f;
	public float origOrtho = 22f;
	private float aspectRatio = 1.778f;

	/// <summary>
	/// recordData fills during a run. savedRecordData is the copy that playback reads from.
	/// </summary>
	public List<CarRecordData> recordData = new List<CarRecordData>();
	public List<CarRecordData> savedRecordData = new List<CarRecordData>();
	/// <summary>
	/// The last frame asked for through getSavedRecord. It is -1 after ResetRecorder.
	/// </summary>
	public int frameindex = -1;

	#endregion

	#region Initialisation

	public void Awake()
	{
		//Check if instance already exists
		if (Instance == null)
		{

			//if not, set instance to this
			Instance = this;

		}
		//If instance already exists and it's not this:
		else if (Instance != this)
		{

			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
			Debug.Log ("<color=#ff8800>Removing extra GM</color>");
			// The early return keeps a duplicate from marking itself persistent or deleting save
			// data.
			Destroy(gameObject);
			return;
		}

		//Sets this to not be destroyed when reloading scene - also sets to dontdestroy all game objects parented to this.
		DontDestroyOnLoad(gameObject);

		// Delete removes the file and builds a dictionary without saving it. Start's Load then
		// finds no file and creates and saves a fresh set.
		if (deleteSavedata)
		{
			Debug.Log("DELETING DATA");
			PlayerPrefs.DeleteAll();
			Delete();
		}

	}

	void Start()
	{
		// Order matters: Load must set cars before UpdateCarDataDictionary, which returns early
		// when cars is null and otherwise adds cars missing from an older save.
		Load();
		UpdateCarDataDictionary();
		float cWidth = Screen.width; 
		float cHeight = Screen.height; 
		// The ratio is always long side over short side, so it is 1 or more. A 1080x1920 screen
		// gives 1920/1080 ≈ 1.778.
		if		(cHeight > cWidth) { aspectRatio = cHeight / cWidth; }
		else					   { aspectRatio = cWidth / cHeight; }
		// The initial mode is portrait. From the first Update on, ScreenOrientation replaces it
		// based on the real screen shape.
		PortraitMode();
	}

	public void ResetRecorder()
	{
		// A new list is assigned instead of clearing the old one, so a list handed to
		// savedRecordData earlier is left as it was.
		recordData = new List<CarRecordData>();
		frameindex = -1;
    }

	public void Recorder(Vector3 p, Quaternion r)
	{
		recordData.Add(new CarRecordData(p, r));
    }

	public void SaveRecord()
	{
		// Copies the list, so later Recorder calls on recordData don't change the saved recording.
		savedRecordData = new List<CarRecordData>(recordData);
	}

	public int getSavedRecordFrameCount()
	{
		if (savedRecordData != null && savedRecordData.Count > 0)
		{
			return savedRecordData.Count;
        }
		return 0;
	}

	/// <summary>
	/// Frames past the end give the last recorded frame, so playback holds its final pose. With no
	/// recording, it returns a pose 999 units below the origin. The frame is expected to be zero or
	/// more.
	/// </summary>
	public CarRecordData getSavedRecord(int frame)
	{
		frameindex = frame;
		if (frameindex < savedRecordData.Count)
		{
			return savedRecordData[frameindex];
		}
		else if (savedRecordData != null && savedRecordData.Count > 0)
		{
			return savedRecordData[savedRecordData.Count-1];
		}
		return new CarRecordData(-Vector3.up*999, Quaternion.identity);

    }
	#endregion

	#region Runtime
	void Update()
	{
		ScreenOrientation();

		// Uses real time, so the 0.1 second window set by ClickLocked still runs out while
		// Time.timeScale is zero.
		if (lockedWasClicked && Time.realtimeSinceStartup > clickEndTime)
		{
			lockedWasClicked = false;
		}
	}

	/// <summary>
	/// Holding no state of its own, this unlocks every car in the dictionary when P is pressed.
	/// </summary>
	void Developer()
	{
		if (Input.GetKeyDown(KeyCode.P))
		{
			foreach (string wCar in cars.Keys)
			{
				Unlock(cars[wCar].myName);
			}
		}
	}

	/// <summary>
	/// Unlocks each car in turn. Unlock skips cars that are already unlocked, and it doesn't save.
	/// </summary>
	public void UnlockEverything()
	{
		foreach (string wCar in cars.Keys)
		{
			Unlock(cars[wCar].myName);
		}
	}

	public void DoRestart(bool status)
	{
		restarting = status;
	}

	public bool RestartInProgress()
	{
		return restarting;
	}

	void ScreenOrientation()
	{
		// A square screen counts as portrait. Because aspectRatio is 1 there, the sizes stay at
		// their originals.
		if (Screen.width > Screen.height) { LandscapeMode(); }
		else { PortraitMode(); }
	}

	void LandscapeMode()
	{
		portraitMode = false;
		ortho		= origOrtho;
		perspective = origPerspective;
	}
	void PortraitMode()
	{
		portraitMode = true;
		// With origOrtho 22 and aspectRatio 1.778, portrait ortho is about 39.1, so the view stays
		// wide enough in a tall window.
		ortho		= origOrtho     * aspectRatio;
        perspective = origPerspective * aspectRatio;
	}

	public bool isPortrait()
	{
		return portraitMode;
	}
	public float getAspectRatio()
	{
		return aspectRatio;
	}
	public float currentOrtho()
	{
		return ortho;
	}
	public float currentPerspective()
	{
		return perspective;
    }

	#endregion

	#region CarData Utility

	/// <summary>
	/// Adds one round's results to the current car only. A name not in the dictionary, such as
	/// "???", is ignored.
	/// </summary>
	public void UpdateCarSpecs(float timeScore, int crashCount, float traveledDistance, int itemsThisRound, bool specialFound)
	{
		string wCarName = getCurrentCarName();

		if (cars != null && cars.ContainsKey(wCarName))
		{
			cars[wCarName].UpdateData(timeScore, crashCount, traveledDistance, itemsThisRound, specialFound);
		}
    }

    /// <summary>
    /// Meant to run after UpdateCarSpecs, since most rules read records stored across all cars
    /// rather than the arguments. Only crashCount and itemsThisRound are judged for this single
    /// round.
    /// </summary>
    public void UnlockQuery(float timeScore, int crashCount, float traveledDistance, int itemsThisRound, bool specialFound)
    {
		MyDebug.Log("<color=#FFFFFFFF>Check unlocks for</color> carID: " + currentVehicleIndex + ", timeScore: " + timeScore + " crashCount: " + crashCount + ", traveledDistance: " + traveledDistance);

        // Each rule counts the cars whose stored record meets a threshold. For example, HEARSE
        // needs two different cars each with a time record of 30 seconds or more. Unlock returns
        // at once for cars already unlocked, so calling this again is harmless.
        if (CarCountTimeRecord(20) >= 1)    { Unlock("MUSCLE"); }
		if (CarCountTimeRecord(30) >= 2)    { Unlock("HEARSE"); }
		if (CarCountDistRecord(1000) >= 1)  { Unlock("GROOVEBUS"); }
		if (CarCountTimeRecord(90) >= 1)    { Unlock("RICKSHAW"); }
		if (TimeRecord("HEARSE") >= 45)     { Unlock("SEDAN"); }
		if (crashCount >= 150)				{ Unlock("RALLY"); }
		if (itemsThisRound >= 10)			{ Unlock("PICKUP"); }
		if (CarCountTimeRecord(45) >= 5)	{ Unlock("COUPE"); }

		if (GamesPlayedTotal() >= 1000)     { Unlock("BEAST"); }
        if (CarCountTimeRecord(60) >= 10)   { Unlock("SUPER"); }
        if (CarCountDistRecord(2000) >= 1)  { Unlock("TRUCK"); }
        if (CarCountTimeRecord(60) >= 15)  
		{ 	
			Unlock("TAXI");
        }
        if (CarCountTimeRecord(90) >= 3)    { Unlock("POLICE"); }
        if (GamesPlayedTotal() >= 1500)     { Unlock("BULLDOZER"); }
        // These two counters are read straight from PlayerPrefs keys kept elsewhere, not from
        // CarData.
        if (PlayerPrefs.GetInt("MedkitsFound") >= 10)	{Unlock("AMBULANCE"); }
        if (CarCountTimeRecord(45) >= 20)   { Unlock("FROG"); }
        if (TotalOdometer() >= 1000000)		{ Unlock("CLASSIC"); }
        if (PlayerPrefs.GetInt("SnowmanCount") >= 30) { Unlock("SAFARI"); }

		// The 20 and 10 checks run independently, so 20 or more unlocked cars reports both. The 5
		// report fires only when fewer than 10 are unlocked.
		if (unlockedCount() >=20)
		{
			GameManager.Instance.ReportAchievement("ACHIEVEMENT_ID_20_UNLOCKED");
		}
        if (unlockedCount() >=10)
        {
            GameManager.Instance.ReportAchievement("ACHIEVEMENT_ID_10_UNLOCKED");
        }
		else if (unlockedCount() >= 5)
		{
			GameManager.Instance.ReportAchievement("ACHIEVEMENT_ID_5_UNLOCKED");
		}

	}

	/// <summary>
	/// Each helper below returns 0 or 0f when cars is null.
	/// </summary>
	int TotalItemsPicked()
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				mrk += cars[wCar].itemsPicked;
			}
		}
		return mrk;
	}

	/// <summary>
	/// Counts cars whose item total is at or above the threshold.
	/// </summary>
	int CarPickedItemsRecord(int rajaArvo)
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].itemsPicked >= rajaArvo)
				{
					mrk++;
				}
			}
		}
		return mrk;
	}

	int CarOdometerRecord(int rajaArvo)
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].odometer >= rajaArvo)
				{
					mrk++;
				}
			}
		}
		return mrk;
	}

	/// <summary>
	/// Counts cars, not games. A car counts once its best survival time is at or above the
	/// threshold.
	/// </summary>
	int CarCountTimeRecord(float rajaArvo)
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].timeRecord >= rajaArvo)
				{
					mrk++;
				}
            }
		}
		return mrk;
	}

	int CarCountDistRecord(float rajaArvo)
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].distanceRecord >= rajaArvo)
				{
					mrk++;
				}
			}
		}
		return mrk;
	}

	/// <summary>
	/// Returns the highest time record of any car. Since it starts at 0, it never goes below 0.
	/// </summary>
	float TimeRecord()
	{
		float mrk = 0f;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].timeRecord > mrk)
				{
					mrk = cars[wCar].timeRecord;
                }
			}
		}
		return mrk;
    }

	float DistRecord()
	{
		float mrk = 0f;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].distanceRecord > mrk)
				{
					mrk = cars[wCar].distanceRecord;
				}
			}
		}
		return mrk;
    }

	int CarCountSpecial(int rajaArvo)
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				if (cars[wCar].specialsFound >= rajaArvo)
				{
					mrk++;
				}
            }
		}
		return mrk;
	}

	public int GamesPlayedTotal()
	{
		int mrk = 0;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				mrk += cars[wCar].games;
            }
		}
		return mrk;
	}

	/// <summary>
	/// Same sum as above, but over a dictionary the caller passes in, such as a subset of cars.
	/// </summary>
	public int GamesPlayedTotal(Dictionary<string, CarData> carSelection)
	{
		int mrk = 0;
		if (carSelection != null)
		{
			foreach (string wCar in carSelection.Keys)
			{
				mrk += carSelection[wCar].games;
			}
		}
		return mrk;
	}

	public int UnlockCount(Dictionary<string, CarData> carSelection)
	{
		int mrk = 0;
		if (carSelection != null)
		{
			foreach (string wCar in carSelection.Keys)
			{
				if (carSelection[wCar].unlocked)
				{
					mrk++;
				}
			}
		}
		return mrk;
	}

	/// <summary>
	/// Returns 0 for a name not in the dictionary instead of throwing.
	/// </summary>
	public float TimeRecord(string wCar)
	{
		float time = 0f;
		if (cars != null && cars.ContainsKey(wCar))
		{
			time = cars[wCar].timeRecord;
		}
		return time;
	}

	public float TimePlayedTotal()
	{
		float mrk = 0f;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				mrk += cars[wCar].totalTime;
			}
		}
		return mrk;
	}

	float TotalOdometer()
	{
		float mrk = 0f;
		if (cars != null)
		{
			foreach (string wCar in cars.Keys)
			{
				mrk += cars[wCar].odometer;
			}
		}
		return mrk;
	}

	/// <summary>
	/// Sets the index of the car whose myName matches. If nothing matches, the selection doesn't
	/// change.
	/// </summary>
	public void selectCar(string selection)
	{
		foreach (string wCar in cars.Keys)
		{
			if (cars[wCar].myName == selection) { currentVehicleIndex = cars[wCar].index; }
		}
	}

	/// <summary>
	/// Meant to only be used in paused menu logic.
	/// </summary>
	public void browseCars(int suunta)
	{
		// Wraps at both ends. With 29 cars, stepping +1 from 28 gives 0 and stepping -1 from 0
		// gives 28. A step that overshoots the end lands on 0, not on a wrapped position.
		currentVehicleIndex += suunta;

		if (currentVehicleIndex >= cars.Count) { currentVehicleIndex = 0; }
		else if (currentVehicleIndex < 0)
		{
			currentVehicleIndex = cars.Count -1;
		}

        // Only unlocked cars are saved, so after a restart the stored index is the last unlocked
        // car reached.
        if (isUnlocked(getCurrentCarName()))
        {
            Save();
        }
	}

	/// <summary>
	/// Meant to be used during game play, when need to revert the gameplay back to default.
	/// </summary>
	public void CheckCurrentCarUnlockStatus()
	{
		// Index 0 is OG, which both builders create unlocked, so falling back to it gives a
		// playable car.
		if (!isUnlocked(getCurrentCarName()))
		{
			//The curCar is not unlocked, so set back to 0
			currentVehicleIndex = 0;
		}
	}

	public void setCurrentCarIndex(int id)
	{
		// Any index outside 0 to Count-1 becomes 0. This relies on car indices running from 0 to
		// Count-1.
		if (id >= 0 && id < cars.Count)
		{
			currentVehicleIndex = id;
        }
		else
		{
			currentVehicleIndex = 0;
        }
	}

	public int getCurrentCarIndex()
	{
		return currentVehicleIndex;
	}

	public int getTotalCarCount()
	{
		if (cars != null)
		{
			return cars.Count;
		}
		return 0;
	}

	/// <summary>
	/// Scans every car for a matching index and returns "???" when none matches. If two cars ever
	/// shared an index, the later one in the scan would win.
	/// </summary>
	public string getCurrentCarName()
	{
		string wCarName = "???";
		foreach (string wCar in cars.Keys)
		{
			if (cars[wCar].index == currentVehicleIndex)
			{
				wCarName = cars[wCar].myName;
			}
		}
		return wCarName;
	}

	public string getCurrentCarSpecs()
	{
		string wCarSpecs = string.Empty;
		foreach (string wCar in cars.Keys)
		{
			if (cars[wCar].index == currentVehicleIndex)
			{
				wCarSpecs = cars[wCar].Specs();
				// Progress text is added only to locked cars, so unlocked cars show just their
				// specs.
				if (!(cars[wCar].unlocked))
				{
					wCarSpecs += DynamicUnlockInfo();
				}
			}
		}
		return wCarSpecs;
	}

	/// <summary>
	/// Each branch shows progress toward the car's unlock rule. Cars with no branch, such as MEGA,
	/// get an empty string.
	/// </summary>
	string DynamicUnlockInfo()
	{
        string dynamicInfo = string.Empty;

		if (getCurrentCarName() == "MUSCLE")
        {
			dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nBEST TIME: " + TimeRecord("OG") + " SECONDS</color>";
        }
        else if (getCurrentCarName() == "HEARSE")
        {
			// The ternary picks singular or plural. A count of 1 reads "1 CAR HAVE SURVIVED", and
			// 3 reads "3 CARS HAVE SURVIVED".
			dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + CarCountTimeRecord(30) + (CarCountTimeRecord(30) == 1 ? " CAR " : " CARS ") + "HAVE SURVIVED 30 SECONDS</color>";
        }
        else if (getCurrentCarName() == "GROOVEBUS")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nLONGEST DRIVE: " + DistRecord() + " METERS</color>";
        }
        else if (getCurrentCarName() == "RICKSHAW")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nBEST TIME: " + TimeRecord() + " SECONDS</color>";
        }
        else if (getCurrentCarName() == "SEDAN")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nHEARSE HAS SURVIVED: " + TimeRecord("HEARSE") + " SECONDS</color>";
        }
        else if (getCurrentCarName() == "RALLY")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nMOST CRASHES: " + PlayerPrefs.GetInt("BestCrashCount") + "</color>";
        }
        else if (getCurrentCarName() == "PICKUP")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nMOST POWERUPS PICKED: " + PlayerPrefs.GetInt("BestItemCount") + "</color>";
        }
        else if (getCurrentCarName() == "COUPE")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + CarCountTimeRecord(45) + (CarCountTimeRecord(45) == 1 ? " CAR " : " CARS ") + "HAVE SURVIVED 45 SECONDS</color>";
        }
        else if (getCurrentCarName() == "BEAST")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + GamesPlayedTotal() + " GAMES PLAYED</color>";
        }
        else if (getCurrentCarName() == "SUPER")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + CarCountTimeRecord(60) + (CarCountTimeRecord(60) == 1 ? " CAR " : " CARS ") + "HAVE SURVIVED 60 SECONDS</color>";
        }
        else if (getCurrentCarName() == "TRUCK")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nLONGEST DRIVE: " + DistRecord() + " METERS</color>";
        }
        else if (getCurrentCarName() == "TAXI")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + CarCountTimeRecord(60) + (CarCountTimeRecord(60) == 1 ? " CAR " : " CARS ") + "HAVE SURVIVED 60 SECONDS</color>";
        }
        else if (getCurrentCarName() == "POLICE")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + CarCountTimeRecord(90) + (CarCountTimeRecord(90) == 1 ? " CAR " : " CARS ") + "HAVE SURVIVED 90 SECONDS</color>";
        }
        else if (getCurrentCarName() == "BULLDOZER")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + GamesPlayedTotal() + (GamesPlayedTotal() == 1 ? " GAME " : " GAMES ") + "PLAYED</color>";
        }
        else if (getCurrentCarName() == "AMBULANCE")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nMEDKITS FOUND: " + PlayerPrefs.GetInt("MedkitsFound") + "</color>";
        }
        else if (getCurrentCarName() == "SAFARI")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nSNOWMEN DESTROYED: " + PlayerPrefs.GetInt("SnowmanCount") + "</color>";
        }
        else if (getCurrentCarName() == "CLASSIC")
        {
            // Distance is formatted by MyUtils because the total here can be in the millions,
            // against the 1000000 CLASSIC threshold in UnlockQuery.
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\nTOTAL DISTANCE DRIVEN: " + MyUtils.formattedDistance(TotalOdometer()) + "</color>";
        }
        else if (getCurrentCarName() == "FROG")
        {
            dynamicInfo = "\n\n<color=#BBBBBB>CURRENT STATUS\n" + CarCountTimeRecord(45) + (CarCountTimeRecord(45) == 1 ? " CAR " : " CARS ") + "HAVE SURVIVED 45 SECONDS</color>";
        }

        return dynamicInfo;
	}

	/// <summary>
	/// Builds the full car set from scratch and discards any current dictionary. Only OG starts
	/// unlocked. It doesn't save, so callers must call Save when needed.
	/// </summary>
	void CreateCarDataDictionary()
	{
		MyDebug.Log("Creating car data directory");

		if (cars != null)
		{
			MyDebug.Log("Warning: overriding cars directory");
		}

		// Add throws on a duplicate key, so each name below must appear only once.
		cars = new Dictionary<string, CarData>();

		#region UnlockStory
		//DEFAULT UNLOCKED
		cars.Add("OG", new CarData(0, "OG", true, "YOUR FIRST CAR"));

		// The first argument becomes CarData.index. The values run 0 to 28 in order, which the
		// index-based selection methods depend on.
		cars.Add("MUSCLE", new CarData(1, "MUSCLE", false, "SURVIVE 20 SECONDS"));

		cars.Add("HEARSE", new CarData(2, "HEARSE", false, "SURVIVE 30 SECONDS\nWITH 2 CARS"));

		//UNLOCKED IF:
		// 1. Hearse has been alive for 45 seconds
		cars.Add("SEDAN", new CarData(3, "SEDAN", false, "SURVIVE 45 SECONDS\nWITH HEARSE"));

		cars.Add("RICKSHAW", new CarData(4, "RICKSHAW", false, "SURVIVE 90 SECONDS"));

		cars.Add("GROOVEBUS", new CarData(5, "GROOVEBUS", false, "DRIVE 1000 METERS\nFROM THE START POINT"));

		cars.Add("RALLY", new CarData(6, "RALLY", false, "150 CAR CRASHES\nIN ONE GAME"));

        cars.Add("PICKUP", new CarData(7, "PICKUP", false, "PICK 10 ITEMS\nIN ONE GAME"));

		//UNLOCKED IF:
		// 1. Survive 45 seconds with 5 cars
		cars.Add("COUPE", new CarData(8, "COUPE", false, "SURVIVE 45 SECONDS\nWITH 5 CARS"));

		cars.Add("HEAVY VAN", new CarData(9, "HEAVY VAN", false, "SURVIVE THE PAKOCALYPSE"));

		#endregion

		#region CarPackOneStory

		cars.Add("MEGA", new CarData(10, "MEGA", false, "DRIVE THROUGH THE CHECKPOINT"));

		cars.Add("RV", new CarData(11, "RV", false, "RELEASE THE GHOSTS"));

		cars.Add("SCRAP", new CarData(12, "SCRAP", false, "WAKE UP THE RUMBLER"));

		//UNLOCKED IF:
		// 1. Survive 60 seconds with 10 cars
		cars.Add("SUPER", new CarData(13, "SUPER", false, "SURVIVE 60 SECONDS\nWITH 10 CARS"));

		cars.Add("SUV", new CarData(14, "SUV", false, "DESTROY UFO EVIDENCE"));

		cars.Add("TRUCK", new CarData(15, "TRUCK", false, "DRIVE 2000 METERS\nFROM THE START POINT"));

		// 1. Play 1000 games
		cars.Add("BEAST", new CarData(16, "BEAST", false, "1000 GAMES PLAYED"));

        cars.Add("COOL BUS", new CarData(17, "COOL BUS", false, "DISTRACT THE HELICOPTER"));
        cars.Add("MINIPLANE", new CarData(18, "MINIPLANE", false, "FIND THE MINIPLANE"));

		//UNLOCKED IF:
		// 1. Survive 60 seconds with 15 cars
		cars.Add("TAXI", new CarData(19, "TAXI", false, "SURVIVE 60 SECONDS\nWITH 15 CARS"));

		cars.Add("POLICE", new CarData(20, "POLICE", false, "SURVIVE 90 SECONDS\nWITH 3 CARS"));

		cars.Add("AMBULANCE", new CarData(21, "AMBULANCE", false, "COLLECT 10 MEDKITS"));

		cars.Add("FIRE TRUCK", new CarData(22, "FIRE TRUCK", false, "DRIVE AROUND THE FIRE POST"));

		cars.Add("BULLDOZER", new CarData(23, "BULLDOZER", false, "ACCUMULATE\n1500 GAMES PLAYED"));

		#endregion

		#region CarPackTwoStory
		cars.Add("FEST VAN", new CarData(24, "FEST VAN", false, "DRIVE AROUND THE BIG TREE"));

		cars.Add("SAFARI", new CarData(25, "SAFARI", false, "DESTROY 30 SNOWMEN"));

		cars.Add("SNOWCAT", new CarData(26, "SNOWCAT", false, "SURVIVE THE ICICLES"));

		cars.Add("FROG", new CarData(27, "FROG", false, "SURVIVE 45 SECONDS\nWITH 20 CARS"));

		cars.Add("CLASSIC", new CarData(28, "CLASSIC", false, "ACCUMULATE 1000 KM DRIVEN"));

		#endregion

	}

	/// <summary>
	/// Brings an older saved dictionary up to the current car set without touching existing
	/// progress. Missing cars are added locked, some indices and unlock texts are then overwritten,
	/// and the result is saved.
	/// </summary>
	void UpdateCarDataDictionary()
	{
		MyDebug.Log("Updating car data directory");

		if (cars == null)
		{
			MyDebug.Log("Warning: no car directory found");
			return;
		}

		#region UnlockStory
		//DEFAULT UNLOCKED
		if (!cars.ContainsKey("OG")) { cars.Add("OG", new CarData(0, "OG", true, "YOUR FIRST CAR"));	}

		if (!cars.ContainsKey("MUSCLE")) { cars.Add("MUSCLE", new CarData(1, "MUSCLE", false, "SURVIVE 20 SECONDS") ); }

		if (!cars.ContainsKey("HEARSE"))  { cars.Add("HEARSE", new CarData(2, "HEARSE", false, "SURVIVE 30 SECONDS\nWITH 2 CARS") ); }

		//UNLOCKED IF:
		// 1. Hearse has been alive for 45 seconds
		if (!cars.ContainsKey("SEDAN"))  { cars.Add("SEDAN", new CarData(3, "SEDAN", false, "SURVIVE 45 SECONDS\nWITH HEARSE") ); }

		if (!cars.ContainsKey("RICKSHAW"))  { cars.Add("RICKSHAW", new CarData(4, "RICKSHAW", false, "SURVIVE 90 SECONDS") ); }

		if (!cars.ContainsKey("GROOVEBUS"))  { cars.Add("GROOVEBUS", new CarData(5, "GROOVEBUS", false, "DRIVE 1000 METERS\nFROM THE START POINT" )); }

		if (!cars.ContainsKey("RALLY"))  { cars.Add("RALLY", new CarData(6, "RALLY", false, "150 CAR CRASHES\nIN ONE GAME" ) ); }

        if (!cars.ContainsKey("PICKUP"))  { cars.Add("PICKUP", new CarData(7, "PICKUP", false, "PICK 10 ITEMS\nIN ONE GAME" ) ); }

		//UNLOCKED IF:
		// 1. Survive 45 seconds with 5 cars
		if (!cars.ContainsKey("COUPE"))  { cars.Add("COUPE", new CarData(8, "COUPE", false, "SURVIVE 45 SECONDS\nWITH 5 CARS" ) ); }

		if (!cars.ContainsKey("HEAVY VAN"))  { cars.Add("HEAVY VAN", new CarData(9, "HEAVY VAN", false, "SURVIVE THE PAKOCALYPSE" ) ); }
		#endregion


		#region CarPackOneStory
		if (!cars.ContainsKey("MEGA")) { cars.Add("MEGA", new CarData(10, "MEGA", false, "DRIVE THROUGH THE CHECKPOINT")); }

		if (!cars.ContainsKey("RV")) { cars.Add("RV", new CarData(11, "RV", false, "RELEASE THE GHOSTS")); }

		if (!cars.ContainsKey("SCRAP")) { cars.Add("SCRAP", new CarData(12, "SCRAP", false, "WAKE UP THE RUMBLER")); }

		//UNLOCKED IF:
		// 1. Survive 60 seconds with 10 cars
		if (!cars.ContainsKey("SUPER")) { cars.Add("SUPER", new CarData(13, "SUPER", false, "SURVIVE 60 SECONDS\nWITH 10 CARS")); }

		if (!cars.ContainsKey("SUV")) { cars.Add("SUV", new CarData(14, "SUV", false, "DESTROY UFO EVIDENCE")); }

		if (!cars.ContainsKey("TRUCK")) { cars.Add("TRUCK", new CarData(15, "TRUCK", false, "DRIVE 2000 METERS\nFROM THE START POINT")); }

		// 1. Play 1000 games
		if (!cars.ContainsKey("BEAST")) { cars.Add("BEAST", new CarData(16, "BEAST", false, "1000 GAMES PLAYED")); }

		if (!cars.ContainsKey("COOL BUS")) { cars.Add("COOL BUS", new CarData(17, "COOL BUS", false, "DISTRACT THE HELICOPTER")); }
		if (!cars.ContainsKey("MINIPLANE")) { cars.Add("MINIPLANE", new CarData(18, "MINIPLANE", false, "FIND THE MINIPLANE")); }

		//UNLOCKED IF:
		// 1. Survive 60 seconds with 15 cars
		if (!cars.ContainsKey("TAXI")) { cars.Add("TAXI", new CarData(19, "TAXI", false, "SURVIVE 60 SECONDS\nWITH 15 CARS")); }

		if (!cars.ContainsKey("POLICE")) { cars.Add("POLICE", new CarData(20, "POLICE", false, "SURVIVE 90 SECONDS\nWITH 3 CARS")); }

		if (!cars.ContainsKey("AMBULANCE")) { cars.Add("AMBULANCE", new CarData(21, "AMBULANCE", false, "COLLECT 10 MEDKITS")); }

		if (!cars.ContainsKey("FIRE TRUCK")) { cars.Add("FIRE TRUCK", new CarData(22, "FIRE TRUCK", false, "DRIVE AROUND THE FIRE POST")); }

		if (!cars.ContainsKey("BULLDOZER")) { cars.Add("BULLDOZER", new CarData(23, "BULLDOZER", false, "ACCUMULATE\n1500 GAMES PLAYED")); }

		#endregion

		#region CarPackTwoStory
		if (!cars.ContainsKey("FEST VAN")) { cars.Add("FEST VAN", new CarData(24, "FEST VAN", false, "DRIVE AROUND THE BIG TREE")); }

		if (!cars.ContainsKey("SAFARI")) { cars.Add("SAFARI", new CarData(25, "SAFARI", false, "DESTROY 30 SNOWMEN")); }

		if (!cars.ContainsKey("SNOWCAT")) { cars.Add("SNOWCAT", new CarData(26, "SNOWCAT", false, "SURVIVE THE ICICLES")); }

		if (!cars.ContainsKey("FROG")) { cars.Add("FROG", new CarData(27, "FROG", false, "SURVIVE 45 SECONDS\nWITH 20 CARS")); }

		if (!cars.ContainsKey("CLASSIC")) { cars.Add("CLASSIC", new CarData(28, "CLASSIC", false, "ACCUMULATE 1000 KM DRIVEN")); }
		#endregion

		// These assignments run after the adds above, so every key exists. They replace whatever
		// text or index was saved, so changes to the wording take effect on the next start.
		cars["SEDAN"].unlockDescription = "LOCKED\n\nSURVIVE 45 SECONDS\nWITH HEARSE";
		cars["SEDAN"].index = 3;

        cars["GROOVEBUS"].index = 5;
		
        cars["COUPE"].unlockDescription = "LOCKED\n\nSURVIVE 45 SECONDS\nWITH 5 CARS";

        cars["HEAVY VAN"].unlockDescription = "LOCKED\n\nSURVIVE\nTHE PAKOCALYPSE";
        cars["MEGA"].unlockDescription = "LOCKED\n\nDRIVE THROUGH\nTHE CHECKPOINT";
        cars["RV"].unlockDescription = "LOCKED\n\nRELEASE\nTHE GHOSTS";
        cars["SCRAP"].unlockDescription = "LOCKED\n\nWAKE UP\nTHE RUMBLER";
		cars["SUPER"].unlockDescription = "LOCKED\n\nSURVIVE 60 SECONDS\nWITH 10 CARS";
		cars["SUV"].unlockDescription = "LOCKED\n\nDESTROY\nUFO EVIDENCE";
		cars["TRUCK"].unlockDescription = "LOCKED\n\nDRIVE 2000 METERS\nFROM THE START POINT";
		cars["BEAST"].unlockDescription = "LOCKED\n\nACCUMULATE\n1000 GAMES PLAYED";
        cars["MINIPLANE"].unlockDescription = "LOCKED\n\nFIND THE MINIPLANE";
        cars["COOL BUS"].unlockDescription = "LOCKED\n\nDISTRACT THE HELICOPTER";
        cars["PICKUP"].unlockDescription = "LOCKED\n\nPICK 10 POWERUPS\nIN ONE GAME";
		cars["TAXI"].unlockDescription = "LOCKED\n\nSURVIVE 60 SECONDS\nWITH 15 CARS";
        cars["POLICE"].unlockDescription = "LOCKED\n\nSURVIVE 90 SECONDS\nWITH 3 CARS";
        cars["BULLDOZER"].unlockDescription = "LOCKED\n\nACCUMULATE\n1500 GAMES PLAYED";
        cars["FIRE TRUCK"].unlockDescription = "LOCKED\n\nDRIVE AROUND THE FIRE POST";
        cars["AMBULANCE"].unlockDescription = "LOCKED\n\nCOLLECT 10 MEDKITS";
		cars["FEST VAN"].unlockDescription = "LOCKED\n\nDRIVE AROUND THE BIG TREE";
        cars["SAFARI"].unlockDescription = "LOCKED\n\nDESTROY 30 SNOWMEN";
        cars["SNOWCAT"].unlockDescription = "LOCKED\n\nSURVIVE THE ICICLES";
		cars["CLASSIC"].unlockDescription = "LOCKED\n\nACCUMULATE 1000 KM DRIVEN";
        cars["FROG"].unlockDescription = "LOCKED\n\nSURVIVE 45 SECONDS\nWITH 20 CARS";

		// Drops an entry that is no longer in the car set. Its saved data is lost at the Save that
		// follows.
		if (cars.ContainsKey("ICE CLEANER")) { cars.Remove("ICE CLEANER"); }
		Save();
	}

	/// <summary>
	/// Writes each car's Specs text to the console.
	/// </summary>
	void PrintCarData()
	{
		foreach (string wCar in cars.Keys)
		{
			print(cars[wCar].Specs() );
		}
	}

	/// <summary>
	/// Does nothing for cars already unlocked. It doesn't write the save file, so callers that need
	/// the change kept must call Save afterward.
	/// </summary>
	public void Unlock(string carName)
	{
		if (isUnlocked(carName)) {return;}

		bool carMissing = false;

		foreach (string wCar in cars.Keys)
		{
			if (wCar == carName)
			{
				// Despite its name, this flag turns true when the car is found. The log below
				// fires only when it stays false.
				carMissing = true;

                MyDebug.Log("Unlock:" + carName);

				cars[wCar].UnlockMe();
				// Both services are optional. Each is used only if its singleton exists in the
				// scene.
				if (MainosManager.Instance != null)
				{
					MainosManager.Instance.RewindAdCounter();
				}
				if (GPManager.Instance != null)
				{
					GPManager.Instance.SaveToCloud();
				}
			}
		}
		if (!carMissing) { MyDebug.Log("CAR MISSING FROM DICTIONARY: " + carName); }
	}

	public void ClickLocked()
	{
		// Marks the click as active for 0.1 seconds. Update clears it once real time passes
		// clickEndTime.
		clickEndTime = Time.realtimeSinceStartup + 0.1f;
		lockedWasClicked = true;
	}

	public bool isLockedClicked()
	{
		return lockedWasClicked;
	}

	public bool isCurrentUnlocked()
	{
		return isUnlocked(getCurrentCarName());
	}

	public int unlockedCount()
	{
		int i = 0;
		foreach (string wCar in cars.Keys)
		{
			if (cars[wCar].unlocked)
			{
				i++;
			}
		}
		return i;
	}

	/// <summary>
	/// Returns false for unknown names and logs them, so an unknown name passed to Unlock is logged
	/// twice.
	/// </summary>
	public bool isUnlocked(string carName)
	{
		bool carExists = false;
		bool unlockStatus = false;
		foreach (string wCar in cars.Keys)
        {
            if (wCar == carName)
            {
                carExists = true;
                unlockStatus = cars[wCar].unlocked;
            }
        }
		if (!carExists) { MyDebug.Log("CAR MISSING FROM DICTIONARY: " + carName); }
		return unlockStatus;
	}

	/// <summary>
	/// Adds distance to the car currently selected. If the name lookup fails, nothing changes.
	/// </summary>
	public void UpdateMileage(int m)
	{
		if (cars != null && cars.ContainsKey(getCurrentCarName() ))
		{
			cars[getCurrentCarName()].AccumulateMileageBy(m);
		}
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// Pauses the game whenever the app loses focus, if a GameManager exists.
		if (GameManager.Instance != null && ! hasFocus)
		{
			GameManager.Instance.Pause(true);
		}
	}
	#endregion

	#region Save & Load

	/// <summary>
	/// Writes the same SaveData twice: to PlayerPrefs under "MySaves" and as a binary file in
	/// persistentDataPath. Either copy can then restore the other.
	/// </summary>
	public void Save()
	{
		BinaryFormatter 		bf 	= new BinaryFormatter();
		FileStream				file = File.Create(Application.persistentDataPath + "/carInfo.dat");
		SaveData saveData	= new SaveData();
		saveData.cars		= cars;
		saveData.index		= currentVehicleIndex;
		PlayerPrefsSerializer.Save("MySaves", saveData);
		bf.Serialize(file, saveData);
		file.Close();
	}

	public void LoadFromPrefs()
	{
		// A string of length 1 or less counts as no save.
		if (PlayerPrefs.HasKey("MySaves") && PlayerPrefs.GetString("MySaves").Length > 1)
		{
			SaveData saveData	= new SaveData();
			saveData			= PlayerPrefsSerializer.Load<SaveData>("MySaves");
			BinaryFormatter 	bf	= new BinaryFormatter();
			// The PlayerPrefs copy is written back to the file first, so the next Load can read
			// the file again.
			FileStream			file = File.Create(Application.persistentDataPath + "/carInfo.dat");
			bf.Serialize(file, saveData);
			file.Close();
			cars			= saveData.cars;
			// The selection is reset to the first car instead of taken from the PlayerPrefs copy.
			currentVehicleIndex	= 0; //For the first time playing, let's start with the basic car.
			UpdateCarDataDictionary();

		}
	}

	public void Load()
	{
		if (File.Exists(Application.persistentDataPath + "/carInfo.dat"))
		{
			MyDebug.Log("Previously saved file found.");
			BinaryFormatter bf	= new BinaryFormatter();
			FileStream		file = File.Open(Application.persistentDataPath + "/carInfo.dat", FileMode.Open);
			SaveData saveData	= null;
			// A file that can't be deserialized gives null, which sends loading to the PlayerPrefs
			// copy. Only SerializationException is caught here.
			try { saveData = bf.Deserialize(file) as SaveData; }
			catch (SerializationException) { }
			file.Close();

			if (saveData == null) { LoadFromPrefs(); }
			else
			{
				cars			= saveData.cars;
				currentVehicleIndex	= saveData.index;
			}
			// Covers the case where neither copy gave a dictionary, such as no usable PlayerPrefs
			// entry. A fresh set is then built and saved.
			if (cars == null) { CreateCarDataDictionary(); Save(); }
		}
		else
		{
			// With no file, the PlayerPrefs copy isn't consulted.
			MyDebug.Log("No save file found, creating new.");
			CreateCarDataDictionary();
			Save();
		}
	}

	public void Delete()
	{
		if (File.Exists(Application.persistentDataPath + "/carInfo.dat"))
		{
			File.Delete(Application.persistentDataPath + "/carInfo.dat");
			// The dictionary is cleared only when a file existed. It is rebuilt either way below,
			// but not saved.
			cars = null;
		}

		CreateCarDataDictionary();
	}
	#endregion

	#region Purchasing Logic
	/// <summary>
	/// Unlocks the five cars in the first paid pack and saves. The purchased flag lives only in
	/// this instance and is not part of SaveData.
	/// </summary>
	public void RestoreCarPackOne()
	{

		Unlock("TAXI");
        Unlock("POLICE");
        Unlock("AMBULANCE");
        Unlock("FIRE TRUCK");
        Unlock("BULLDOZER");
		// Removes this PlayerPrefs key once the pack cars are unlocked.
		if (PlayerPrefs.HasKey("UnlockedSomething"))
		{
			PlayerPrefs.DeleteKey("UnlockedSomething");
		}

        carPackOnePurchased = true;
        Save();

	}

	/// <summary>
	/// Does the same for the second pack's five cars, then saves once after all of them are
	/// unlocked.
	/// </summary>
	public void RestoreCarPackTwo()
	{
		Unlock("FEST VAN");
        Unlock("SAFARI");
        Unlock("SNOWCAT");
        Unlock("FROG");
        Unlock("CLASSIC");
		if (PlayerPrefs.HasKey("UnlockedSomething"))
		{
			PlayerPrefs.DeleteKey("UnlockedSomething");
		}

		carPackTwoPurchased = true;
		Save();

	}

	public bool isCarPackOnePurchased()
	{
		return carPackOnePurchased;
	}

	public bool isCarPackTwoPurchased()
	{
		return carPackTwoPurchased;	
	}

	#endregion



}
