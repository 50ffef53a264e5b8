/*
 * Runs one round of a chase driving game and the menus around it. Awake keeps a single persistent
 * instance, spawns the selected player car and a first enemy, and reads PlayerPrefs flags to
 * choose between the main menu, the car menu, the reward menu or starting play at once. GameStart
 * resets per-round state, builds the power-up list and item pool, and sets gameStarted; from then
 * on Update drives the HUD, item timers, bullet time, time milestones and combo expiry. Other
 * scripts call back in for crashes, pickups, special locations and unlocks. GameOver saves records
 * and passes results to GeneralManager, and RestartPhase then waits for input to reload the scene.
 * Menus, pause and bullet time all write Time.timeScale directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;


public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake. Any later instance destroys itself, so other scripts
    /// reach the live manager through this field.
    /// </summary>
    public static GameManager Instance = null;

    /// <summary>
    /// When set, Update stops re-running ScreenOrientation each frame, the guide panel stays hidden
    /// on the main menu, and SpecialNameTimer does nothing. Developer() runs every frame whatever
    /// this flag holds.
    /// </summary>
    public bool devMode;

    /// <summary>
    /// Only decides whether Awake spawns the first enemy. useItems gates CreatePool, GetPooledItem
    /// and SpawnItem.
    /// </summary>
    public bool useEnemies = true;
    public bool useItems = true;
    /// <summary>
    /// Scene loaded from Awake when GeneralManager.Instance is not there yet. Everything after that
    /// check depends on GeneralManager.
    /// </summary>
    public string splashscreen = "splash";

    public GameObject spawners;
    /// <summary>
    /// Guards CreateItems, so the shuffled power-up list is built once per manager instance. A
    /// scene reload makes a new instance and a new shuffle.
    /// </summary>
    private bool itemsCreated;

    /// <summary>
    /// Together with gameOver this gates Update. While neither is set, which is the menu phase
    /// before GameStart, Update returns once menu input is handled.
    /// </summary>
    private bool gameStarted;
    private bool gameOver;

    public Transform respawn;
    public GameObject[] playerCars;
    public GameObject[] enemyCars;
    /// <summary>
    /// Filled through AddEnemy and RemoveEnemy without duplicates. KillEnemies, FreezeEnemies,
    /// ShrinkEnemies and UpdateEnemyTarget act on a copy of it.
    /// </summary>
    public List<GameObject> activeEnemies = new List<GameObject>();
    public Transform player;
    private Rigidbody playerRb;
    /// <summary>
    /// Cached from the current player car. CreatePlayer, HotSwapPlayer and GameStart refresh it
    /// whenever the car object changes.
    /// </summary>
    private MyCollision playerCol;

    public GameObject mainMenu;
    public GameObject gameMenu;
    public GameObject pauseMenu;
    public GameObject optionsMenu;
    public GameObject guideMenu;
    public GameObject rewardMenu;
    public GameObject carsMenu;

    public GameObject carsSmoke;
    public GameObject carsCamera;

    public Transform skidSmokePrefab;

    public Transform itemBar;
    /// <summary>
    /// Cached in GameStart. RestartPhase, SpendItem and ItemWearOffSilent use it, so they expect
    /// GameStart to have run first.
    /// </summary>
    private UnityEngine.UI.Image itemBarRenderer;

    public Image itemPickedIcon;
    public Text itemPickedName;

    public Image bg;
    public Text topLeft;
    public Text topCenter;
    public Text rank;

    public Text bustedTitle;
    public Text bustedTime;
    public Text bustedDist;
    public Text itemNameTitle;
    public Text specialNameTitle;
    public Text timeStepTitle;

    public Text itemGuide;
    public Text chosenItemNameText;

    public Text comboText;
    public RectTransform comboTransform;

    /// <summary>
    /// Crash count that CallSwat must exceed. ScheduleNextSwat sets it to the current carCrashes
    /// plus swatWave. Example: at 14 crashes it becomes 24, and CallSwat returns true from the 25th
    /// crash.
    /// </summary>
    private int nextSwatWhenCarsCrashed = 10;
    private int swatWave = 10;
    private int carCrashes;
    /// <summary>
    /// Round time in seconds, copied from Time.timeSinceLevelLoad only while the round is running.
    /// It freezes at game over and is the value saved as BestTime.
    /// </summary>
    private float myTime;

    public GameObject item;
    public GameObject pickup;
    public GameObject debris;

    public GameObject itemWearOff;
    public GameObject godmodeParticle, airstrikeParticle;
    public GameObject oil;
    public DroneCtrl drone;

    public GameObject wreckingBall;
    public GameObject beachBall;
    GameObject bBall;

    public Follower cameraRig;
    public Camera mainCam;

    public SleekUserSettings cameraPostProcess;

    public Shake cameraShake;

    /// <summary>
    /// Time.time after which Update starts calling RestartPhase. GameOver sets it one second ahead,
    /// so a touch made just as the player is caught does not restart at once.
    /// </summary>
    private float gameOverDone;
    private int itemsPickedThisRound;
    private bool firstBootDone;

    public Purchaser myPurchase;
    public GameObject pauseButton;
    private bool newRecord;
    private bool awakeDone;
    /// <summary>
    /// Set by SpecialEncounter and cleared by GameStart. It is passed to GeneralManager at game
    /// over as this round's special-location result.
    /// </summary>
    private bool specialEncounterFound;
    private List<string> specialsFound = new List<string>();
    private int icicleSurvived;
    /// <summary>
    /// True only while HotSwapPlayer replaces the car. isInProgress exposes it.
    /// </summary>
    private bool inProgress;

    public Material naMat;
    public Material godMat;

    /// <summary>
    /// Straight-line distance on the ground plane (x and z) from the start point. playerTopDist
    /// only ever grows and is rounded to two decimals.
    /// </summary>
    private float playerDist;
    private float playerTopDist;

    /// <summary>
    /// Item state: itemPicked means a power-up is held but unused. itemActive means a timed
    /// power-up is running, and durationLeft counts down from durationMax.
    /// </summary>
    private bool itemActive;
    private bool itemPicked;
    private float durationMax;
    private float durationLeft;

    private bool bulletTime;
    /// <summary>
    /// Measured in scaled Time.time, like comboTime, which marks when the current combo chain
    /// expires.
    /// </summary>
    private float bulletTimeEnd;
    private float comboTime;

    public void Awake()
    {
        // GeneralManager must exist first, because later steps read car indices and unlock state
        // from it. Without it the splash scene loads and setup stops.
        if (GeneralManager.Instance == null) { MySceneLoader.LoadLevel(splashscreen); return; }

        // ylläpidetään vain yhtä kopiota
        if (Instance == null) { Instance = this; }
        else if (Instance != this)
        {
            // The duplicate returns before any setup, so the first manager keeps its spawned car,
            // its menus and its round state.
            MyDebug.Log("<color=#ff8800>Removing extra GM</color>");
            Destroy(gameObject);
            return;
        }
        // The manager survives scene loads. Restart and ChangeScene therefore destroy it
        // explicitly after starting the new load.
        DontDestroyOnLoad(this.gameObject);

        // Start from a known state with every panel hidden, so that the branch below opens just
        // one menu.
        ClosePanels();
        // Called before awakeDone is set, so ScreenOrientation snaps the camera size straight to
        // its target instead of damping toward it.
        ScreenOrientation();

        GeneralManager.Instance.CheckCurrentCarUnlockStatus();

        int carIndex = GeneralManager.Instance.getCurrentCarIndex();
        // An out-of-range index, such as -1 or playerCars.Length, falls back to the first car
        // rather than throwing.
        if (carIndex < 0 || carIndex >= playerCars.Length) { carIndex = 0; } // res. zero jos indexi liian korkea/alhaalla
        CreatePlayer(playerCars[carIndex]);
        CarManager.Instance.Preset(carIndex);

        // Reads enemyCars[0], so the array needs at least one entry whenever useEnemies is on.
        if (useEnemies) { CreateFirstEnemy(enemyCars[0]); }



        // The key holds a car name. The car is selected and swapped in at the player's current
        // position, replacing the car just created, and the key is deleted so the car menu opens
        // only on this load.
        if (PlayerPrefs.HasKey("UnlockedSomething"))
        { // just unlocked a new car? Open the car menu
            MainMenu(true);
            GeneralManager.Instance.selectCar(PlayerPrefs.GetString("UnlockedSomething"));
            HotSwapToSelected();
            CarsMenu(true);
            if (SoundManager.Instance != null) { SoundManager.Instance.StopMusic(); SoundManager.Instance.PlayMenuMusic(); }
            PlayerPrefs.DeleteKey("UnlockedSomething");
        }
        else
        {
            // GameStart writes 1 to this key, and BackToTitle and ChangeScene delete it. Loads
            // after those two actions therefore show the main menu, while ordinary restarts go
            // straight into play.
            if (!PlayerPrefs.HasKey("FirstBootDone") || PlayerPrefs.GetInt("FirstBootDone") < 1) // first boot not done? Show the main menu
            {
                if (SoundManager.Instance != null) { SoundManager.Instance.StopMusic(); SoundManager.Instance.PlayMenuMusic(); }
                if (PlayerPrefs.HasKey("UnlockedSomething")) { PlayerPrefs.DeleteKey("UnlockedSomething"); }
                MainMenu(true);
            }
            else // player has used the game before? open the reward menu or start the game
            {
                // OpenRewardPanel sets this key before a reload. It is consumed here, and the
                // reward menu opens with time stopped instead of starting the round.
                if (PlayerPrefs.HasKey("UseReward"))
                {
                    PlayerPrefs.DeleteKey("UseReward");
                    RewardMenu(true);
                }
                else { 
                    if (PlayerPrefs.HasKey("UnlockedSomething")) { PlayerPrefs.DeleteKey("UnlockedSomething"); }
                    // The path taken by normal restarts after game over: play begins in the same
                    // frame as Awake.
                    GameStart();
                }
            }
        }

        awakeDone = true; // keep camera from zooming too fast when the game object is spawned

        // The ground position is kept in a Vector2 whose y holds world z, matching how TrackPlayer
        // measures distance.
        playerStartPos.x = respawn.position.x;
        playerStartPos.y = respawn.position.z;

        // The highest quality index, used for VideoFX on. For example, three defined levels give
        // 2.
        maxQuality = QualitySettings.names.Length - 1;
        currentQuality = QualitySettings.GetQualityLevel();


        // Dynamic fx quality
        if (PlayerPrefsX.GetBool("VideoFX") == true)
        {
            // VideoFX on selects the highest quality level, off selects level 0. The second
            // argument also applies the level's costly changes immediately.
            QualitySettings.SetQualityLevel(maxQuality, true);
        }
        else
        {
            QualitySettings.SetQualityLevel(0, true);
        }

        // paalla mirrors the VideoFX setting and switches the post-process component on the main
        // camera to match.
        paalla = PlayerPrefsX.GetBool("VideoFX");
        mainCam.gameObject.GetComponent<SleekRender.SleekRenderPostProcess>().enabled = paalla;

    }

    /// <summary>
    /// Used only from Awake. Spawns the car at the respawn point, caches its collision and
    /// rigidbody components, and makes the drone follow it.
    /// </summary>
    void CreatePlayer(GameObject playerTemp)
    {
        GameObject playerInit = (GameObject)Instantiate(playerTemp, respawn.position, respawn.rotation);
        player = playerInit.transform;
        playerCol = playerInit.GetComponent<MyCollision>();
        playerRb = playerInit.GetComponent<Rigidbody>();

        drone.SetMaster(player);
    }

    public bool isInProgress() { return inProgress; }

    /// <summary>
    /// Replaces the player car with another prefab at a given pose and carries over its velocity.
    /// Enemies and the camera are retargeted, so chases continue without a respawn.
    /// </summary>
    void HotSwapPlayer(GameObject playerTemp, Vector3 pos, Quaternion rot)
    {
        inProgress = true;
        // Read before Destroy, because the old rigidbody is gone after this frame.
        Vector3 tempVel = player.gameObject.GetComponent<Rigidbody>().velocity;
        // Called on the old car while it is still alive, before it is queued for destruction.
        player.gameObject.GetComponent<PlayerDeath>().DisableMe();

        Destroy(player.gameObject);

        GameObject playerInit = (GameObject)Instantiate(playerTemp, pos, rot);

        // A locked car can still be previewed, but every renderer gets naMat so the preview looks
        // unavailable.
        if (!GeneralManager.Instance.isCurrentUnlocked()) {

            Renderer[] chillin = playerInit.transform.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < chillin.Length; i++) {
                chillin[i].material = naMat;
            }
        }

        player = playerInit.transform;
        playerCol = playerInit.GetComponent<MyCollision>();
        playerRb = playerInit.GetComponent<Rigidbody>();
        // Must follow the player assignment, because enemies receive the new transform.
        UpdateEnemyTarget(player);
        playerInit.GetComponent<Rigidbody>().velocity = tempVel;
        cameraRig.SetTarget(player);
        inProgress = false;
    }

    void CreateFirstEnemy(GameObject enemyTemp)
    {
        // The offset is subtracted in world space and does not turn with the respawn rotation: x
        // 3.5086, y 0.2 and z 16.3 below the respawn coordinates.
        Vector3 spawnEnemyPos = respawn.position - new Vector3(3.5086f, 0.2f, 16.3f);
        GameObject enemyInit = (GameObject)Instantiate(enemyTemp, spawnEnemyPos, respawn.rotation);
        enemyInit.name = "FirstEnemy";
    }

    public void ClosePanels()
    {
        // Order matters here. MainMenu(false) turns the options and car panels on and sets
        // timeScale to 1, and the lines below turn those panels off again. The result is the game
        // HUD and guide showing, with every menu closed.
        HideItemInfo();
        MainMenu(false);
        pauseMenu.SetActive(false);
        optionsMenu.SetActive(false);
        carsMenu.SetActive(false);
        carsCamera.SetActive(false);
        rewardMenu.SetActive(false);
        paused = false;
        options = false;
        carsPanel = false;
    }

    /// <summary>
    /// Only sets the flag. The reward menu appears when Awake next runs after a scene reload.
    /// </summary>
    public void OpenRewardPanel() { MyDebug.Log("OpenRewardPanel"); PlayerPrefs.SetInt("UseReward", 1); }

    void TrackPlayer()
    {

        // Only x and z are used, so jumps and drops do not add distance.
        playerCurPos.x = player.transform.position.x;
        playerCurPos.y = player.transform.position.z;

        playerDist = Vector2.Distance(playerStartPos, playerCurPos);
        // Rounded to hundredths before storing. Example: a distance of 123.456 is stored as
        // 123.46. It is compared unrounded, so the record only rises on real progress.
        if (playerDist > playerTopDist) { playerTopDist = Mathf.Round(playerDist * 100f) / 100f; }
    }


    public void SpecialEncounter(string spessuID)
    {
        MyDebug.Log("Player found: " + spessuID);
        // Each location ID is stored once per round, and playerHasVisited reads this list for the
        // unlock checks in GhostBirth and UfoCrash.
        if (!specialsFound.Contains(spessuID)) { specialsFound.Add(spessuID); }
        specialEncounterFound = true;

        ReportAchievement("YOUR_ACHIEVEMENT_ID");
        string eName = "SpecialLocation";
        // The time sent is whole seconds since the level loaded. Example: 47.8 is sent as 47.
        Dictionary<string, object> eParameter = new Dictionary<string, object>
            {
                { "Location", spessuID },
                { "Time", Mathf.Floor(Time.timeSinceLevelLoad) },
                { "Car", GeneralManager.Instance.getCurrentCarName() }
            };
        Analytics.CustomEvent(eName, eParameter);
    }

    public bool playerHasVisited(string spessuID) { return specialsFound.Contains(spessuID); }

    public void GameStart()
    {
        // Cleared so that Start does not reopen the car panel on the next load.
        PlayerPrefs.SetInt("CarsMenu", 0); // reset choice

        if (PoolManager.Instance != null) { PoolManager.Instance.Reset(); }
        if (SoundManager.Instance != null)
        {
            // Resets the sound pitch that bullet time and items lower, so a new round starts at
            // normal pitch.
            SoundManager.Instance.PitchAll(1f); //Fix stuck sfx
        }

        // A fresh spawner object is created at the origin on each call.
        Instantiate(spawners, Vector3.zero, Quaternion.identity);

        icicleSurvived = 0;
        // Per-round counters for the icicle, ghost and UFO unlocks and the special-location flag
        // start again here. The milestone notifiers are not cleared here.
        specialsFound = new List<string>();
        currentActiveItem = -1;
        crashedUfos = 0;
        releasedGhosts = 0;

        pakocalypseMode = false;
        specialEncounterFound = false;

        GeneralManager.Instance.CheckCurrentCarUnlockStatus();
        // Re-applies the settings for the selected car in case the selection changed since Awake.
        CarManager.Instance.Preset(GeneralManager.Instance.getCurrentCarIndex());
        itemsPickedThisRound = 0;

        // The start point is re-read so that distance counts from the respawn point for this
        // round.
        playerStartPos.x = respawn.position.x;
        playerStartPos.y = respawn.position.z;

        cameraRig.SetTarget(player);
        cameraRig.ReleaseMovement();

        // reset drone
        drone.SetMaster(player);
        // The drone is reset and attached to the current car, so any drone from the menu phase is
        // cleared.
        drone.Reset();

        if (PlayerPrefs.HasKey("UseReward"))
        {
            PlayerPrefs.DeleteKey("UseReward");
        }

        // The item pool is rebuilt every round. CreateItems only does work on its first call.
        CreatePool();
        CreateItems();
        newRecord = false;
        topLeft.color = Color.white;
        previousRecord = PlayerPrefs.GetFloat("BestTime");
        previousDistRecord = PlayerPrefs.GetFloat("BestDist");
        previousCrashRecord = PlayerPrefs.GetInt("BestCrashCount");

        // With no saved record, or one under 10 s, the yellow "beating the record" time colour
        // stays off until 10 s have passed.
        if (previousRecord < 10f) { previousRecord = 10f; }

        // ClosePanels also sets Time.timeScale to 1 through MainMenu(false), so this is where the
        // clock starts running.
        ClosePanels();

        if (SoundManager.Instance != null) { SoundManager.Instance.PlayMusic(); }

        //cache 

        playerCol = player.gameObject.GetComponent<MyCollision>();
        playerRb = player.gameObject.GetComponent<Rigidbody>();
        // Cached here, and needed by RestartPhase, SpendItem and ItemWearOffSilent later.
        itemBarRenderer = itemBar.gameObject.GetComponent<UnityEngine.UI.Image>();
        itemBarRenderer.enabled = false;

        // itemPicked is already true when the round was started through StartWithItem, so the item
        // name and guide show from the start.
        if (itemPicked) { ShowItemInfo(); }

        // The ball is created inactive and parked 888 units below the ground until DropBeachBall
        // moves it.
        bBall = (GameObject)Instantiate(beachBall);
        bBall.SetActive(false);
        bBall.transform.position = -Vector3.up * 888f;
        // Integer Range excludes its upper bound, so the drop happens 30 to 89 seconds in. Invoke
        // counts scaled time, so bullet time and pause delay it.
        int dropBallTime = UnityEngine.Random.Range(30, 90);
        Invoke("DropBeachBall", dropBallTime);

        // Marks the first boot as done, so later reloads skip the main menu.
        firstBootDone = true; PlayerPrefs.SetInt("FirstBootDone", 1);
        // Set last, because Update skips most work until this is true.
        gameStarted = true;
         
    }

    void DropBeachBall()
    {
        // No drop after game over, or if the ball object no longer exists.
        if (gameOver || !gameStarted || !bBall) { return; }
        // The ball appears 20 units ahead of the car and 30 units above it, with a random spin,
        // and falls under physics.
        bBall.transform.position = player.position + (player.forward * 20f) + (Vector3.up * 30f);
        bBall.transform.rotation = UnityEngine.Random.rotation;
        bBall.SetActive(true);
    }

    void CreateItems()
    {
        // make sure that this method runs only once
        if (itemsCreated) { return; }
        itemsCreated = true;

        // Creating the list of possible power-ups
        itemList = new List<BonusItem>();
        // Each BonusItem keeps its own index, and ItemSettings dispatches on that index, so the
        // shuffle below changes only the order of items, not their effects. A duration of 0 makes
        // the item instant with no timer.
        itemList.Add(new BonusItem(0, "giant", 4.65f)); // 4.65 seconds (godmode)
        itemList.Add(new BonusItem(1, "airstrike", 0f)); // nuke
        itemList.Add(new BonusItem(2, "freeze!", 0f)); //ice beam
        itemList.Add(new BonusItem(3, "drone", 0f));
        itemList.Add(new BonusItem(4, "shrink 'em!", 0f));
        itemList.Add(new BonusItem(5, "wrecking ball", 0f));
        itemList.Add(new BonusItem(6, "bomb", 0f));
        itemList.Add(new BonusItem(7, "oil", 0f));
        // Stored pre-scaled: 4 × 0.3 = 1.2 scaled seconds, the same length as BulletTime(4f)
        // computes, so the item bar empties when the slow motion ends.
        itemList.Add(new BonusItem(8, "slowmo", 4f * bulletTimeScale));
        itemList.Add(new BonusItem(9, "laser", 4f));
        itemList.Add(new BonusItem(10, "amok", 3f));

        // Randomize order 
        for (int t = 0; t < itemList.Count; t++)
        {
            // Fisher–Yates shuffle. Position t swaps with a random position from t to the end; the
            // upper bound is excluded, so t may swap with itself, and every order is equally
            // likely.
            BonusItem tmp = itemList[t];
            int r = UnityEngine.Random.Range(t, itemList.Count);
            itemList[t] = itemList[r];
            itemList[r] = tmp;
        }

        // Shows the item at currentItem, which is 0 on a fresh instance. That is the first item of
        // the shuffled list.
        chosenItemNameText.text = itemList[currentItem].nickname;
    }

    public bool isMainMenuPhase() { return mainMenuPhase; }

    void CarsMenu(bool status)
    {
        // Only works while the main menu phase is active. In play, toggling the car panel does
        // nothing.
        if (!mainMenuPhase) { return; }

        mainMenu.SetActive(!status);

        // Opening the car panel closes options, so the two panels are never open together.
        if (status == true) // if carsmenu will be toggled on
        {
            optionsMenu.SetActive(false);
            options = false;
        }

        carsMenu.SetActive(status);
        carsCamera.SetActive(status);
        // The car preview camera and smoke follow the panel, so the selected car is shown only
        // while choosing.
        carsSmoke.SetActive(status);
        carsPanel = status;
    }

    void OptionsMenu(bool status)
    {
        // The options panel replaces the main menu while open.
        if (!mainMenuPhase) { return; }

        mainMenu.SetActive(!status);
        optionsMenu.SetActive(status);
        options = status;
    }

    void RewardMenu(bool status)
    {
        // Time stops while the reward menu is open and the game HUD is hidden.
        Time.timeScale = (status) ? 0 : 1;
        gameMenu.SetActive(!status);
        rewardMenu.SetActive(status);
    }

    void MainMenu(bool status)
    {
        // mainMenuPhase follows the menu state. ScreenOrientation, CarsMenu, OptionsMenu, Pause
        // and the Submit shortcut all read it.
        Time.timeScale = (status) ? 0 : 1;
        mainMenuPhase = status;
        mainMenu.SetActive(status);
        optionsMenu.SetActive(!status);
        carsMenu.SetActive(!status);
        carsCamera.SetActive(!status);
        guideMenu.SetActive(!status);

        // In devMode the guide panel stays hidden even when the main menu closes.
        if (devMode) { guideMenu.SetActive(false); }
        gameMenu.SetActive(!status);
    }

    void PauseMenu(bool status)
    {

        // Pausing stops the clock. UpdateBulletTime skips its work while paused, so it does not
        // overwrite this value.
        Time.timeScale = (status) ? 0 : 1;
        gameMenu.SetActive(!status);
        guideMenu.SetActive(false);
        paused = status;
        pauseMenu.SetActive(status);
    }

    private int maxQuality = 2;
    private int currentQuality = 1;
    /// <summary>
    /// Mirrors the VideoFX setting and decides whether the camera's post-processing component is
    /// on.
    /// </summary>
    private bool paalla = true;


    private List<BonusItem> itemList = new List<BonusItem>();
    private Vector2 playerStartPos = new Vector2(0f, 0f);
    private Vector2 playerCurPos = new Vector2(0f, 0f);
    private string formattedTime = string.Empty;
    /// <summary>
    /// Seconds between colour changes of the flickering HUD titles.
    /// </summary>
    private float flickerRate = 0.065f;
    private Color fadeColor = Color.clear;
    private Color[] flickerColors = { Color.cyan, Color.magenta, Color.yellow };
    private string timeColor = "<color=#FFFFFFFF>";
    private string distColor = "<color=#FFFFFFFF>";
    private string crashColor = "<color=#FFFFFFFF>";
    public float smoothTime = 0.3f;
    /// <summary>
    /// Defaults only. ScreenOrientation replaces them from GeneralManager when it exists.
    /// </summary>
    private float wantedOrtho = 22f;
    private float wantedFov = 23.625f;
    private float defaultDuration = 3f;

    //BulletTime
    private float bulletTimeScale = 0.3f;
    /// <summary>
    /// Physics step at normal speed. During bullet time it is multiplied by the time scale, 0.3, so
    /// physics stays smooth at the slower speed.
    /// </summary>
    private float origFixedDeltaTime = 0.02f;
    private float currentTimeScale = 1.0f;
    private float regularTimeScale = 1.0f;
    /// <summary>
    /// -1 means no item. ItemSettings sets it and ItemWearOffSilent resets it.
    /// </summary>
    private int currentActiveItem = -1;

    /// <summary>
    /// ~0 sets every bit, so by default explosions query all layers.
    /// </summary>
    public LayerMask weakExplosionMask = ~0;
    public LayerMask strongExplosionMask = ~0;
    /// <summary>
    /// With one pooled item, at most one pickup is in the world at a time; SpawnItem does nothing
    /// while it is active.
    /// </summary>
    private int pooledAmount = 1;
    /// <summary>
    /// Seconds allowed between two nearby crashes for the chain to continue.
    /// </summary>
    private float comboTimeWindow = .9f;
    /// <summary>
    /// Compared with a squared distance in CarCrash, so a crash must be within 8 units of the
    /// previous one to extend a combo.
    /// </summary>
    private float comboSpace = 64f; // 8x8 square
    /// <summary>
    /// Zero means no previous crash. A real crash at the exact world origin would also read as
    /// none.
    /// </summary>
    private Vector2 previousDeathPos2D = Vector2.zero;
    private int comboCount = 1;
    private int highestCombo = 1;
    /// <summary>
    /// One flag for each 30-second milestone from 30 to 180 s. Once set, a flag keeps its milestone
    /// from firing again for the life of this manager.
    /// </summary>
    private bool[] notifiers = new bool[6];

    void Start()
    {
        // Reset Screen Filter

        if (cameraPostProcess != null)
        {
            // The vignette only shows while a timed item is active, so it starts off.
            cameraPostProcess.SetVignette(false);
        }

        // In-game UI reset
        bg.enabled = false;
        // The game-over texts stay hidden until RestartPhase turns them on.
        bustedTitle.gameObject.SetActive(false);
        bustedTime.gameObject.SetActive(false);
        bustedDist.gameObject.SetActive(false);
        rank.gameObject.SetActive(false);

        myTime = 0f;
        carCrashes = 0;
        // With carCrashes at 0, the first SWAT threshold becomes 10.
        ScheduleNextSwat();
        gameOver = false;

        topLeft.enabled = true;


        // When signed in, the last fetched leaderboard rank is appended to the record line.
        if (GPManager.Instance != null && GPManager.Instance.IsUserAuthenticated())
        {
            topCenter.text = "RECORD\n" + FormattedTime(PlayerPrefs.GetFloat("BestTime")) + " (" + PlayerPrefs.GetString("pakoforever_best_time_rank") + ")";
        }
        else
        {
            topCenter.text = "RECORD\n" + FormattedTime(PlayerPrefs.GetFloat("BestTime"));
        }


        adType = PlayerPrefs.GetInt("adType");
        // Alternates between loads: a stored value above 0 becomes 0, and anything else becomes 1.
        // Example: 1, 0, 1, 0 over four loads.
        if (adType > 0) { adType = 0; } else if (adType <= 0) { adType = 1; }
        PlayerPrefs.SetInt("adType", adType);

        if (MainosManager.Instance != null) { MainosManager.Instance.RequestInterstitial(); }

        pauseButton.SetActive(true);

        // ChangeScene stores 1 here when it leaves from the car panel, so the panel opens again
        // after the new scene loads.
        if (PlayerPrefs.GetInt("CarsMenu") > 0) { CarPanelToggle(); } // debug menu select

    }


    private bool mainMenuPhase;
    private bool levelSelectPhase;
    private bool paused;
    private bool options;
    private bool carsPanel;
    private float previousRecord;
    private float previousDistRecord;
    private int previousCrashRecord;
    private bool submitPressed;
    /// <summary>
    /// Flipped by ToggleHUD. It hides the game HUD and combo text but keeps the round running.
    /// </summary>
    private bool hudDisabled;
    private int adType;

    void Update()
    {
        // Runs before the game-state checks, so font sizes follow orientation in menus too.
        UITweaks();

        // Fullscreen Orientation
        if (!devMode) { ScreenOrientation(); }

        // DevMode
        Developer();

        // Menu controls
        if (mainMenuPhase && !submitPressed && Input.GetButtonDown("Submit"))
        {
            // The flag is set and cleared within the same frame around the toggle. On the main
            // menu, Submit opens the car panel.
            submitPressed = true;
            if (mainMenu.activeSelf) { CarPanelToggle(); }
            submitPressed = false;
        }

        // Skip updates while pooling or before the game has started
        if (busy || (!gameStarted && !gameOver)) { return; }

        // Item hp bar
        if (durationLeft > 0f)
        {
            // SpendItem counts the timer down. Once durationLeft reaches 0, ItemWearOff runs on
            // the next frame; it returns at once unless a timed item is active.
            SpendItem();
        }
        else
        {
            ItemWearOff();
        }
        // Cleared every frame after KillEnemies sets it. enemiesBeingRemoved therefore stays true
        // only until the next Update passes this point.
        removeEnemies = false;
        // Pause
        if (Input.GetButtonDown("Cancel")) { PauseToggle(); }

        // BulletTime
        UpdateBulletTime();

        // Play-time tracking runs only before game over. After it, time and distance freeze at
        // their final values.
        if (!gameOver)
        {
            ManualTrackChange();
            TrackPlayer();
            // timeSinceLevelLoad is scaled time, so seconds spent in menus at timeScale 0 are not
            // counted, and bullet time slows the clock.
            myTime = Time.timeSinceLevelLoad;
            formattedTime = FormattedTime(myTime);
            ComboTimer();
            SubGoals();
        }
        else
        { // game over
            // After the one-second delay, RestartPhase runs every frame to build the busted screen
            // and listen for input.
            if (Time.time > gameOverDone) { RestartPhase(); }
            // Shows the rank string: "..." while DelayFetchRank waits, then whatever value is
            // stored under that key later.
            rank.text = PlayerPrefs.GetString("pakoforever_best_time_rank");
        }

        // The text uses rich-text colour tags. The colour strings are chosen below and take effect
        // on the next frame.
        topLeft.text = timeColor + formattedTime + "</color>\n" + distColor + "DIST " + playerTopDist + "</color>\n" + crashColor + "CARS " + carCrashes + "</color>";
        if (itemPicked) { topLeft.text += "\n<color=#FFEE00FF>*POWER-UP AVAILABLE*</color>"; }

        if (enemyIsClose && !gameOver)
        {
            // The time turns red while a pursuer is close, and the record colours are left
            // untouched during that time.
            timeColor = "<color=#FF0000FF>"; // time gets Red when someone is chasing the player
        }
        else
        {
            // Yellow marks a stat that is beating its previous record, read at GameStart. Example:
            // previousRecord 10 means the time turns yellow after 10 s.
            if (myTime > previousRecord) { timeColor = "<color=#FFEE00FF>"; } else { timeColor = "<color=#FFFFFFFF>"; }
            if (playerTopDist > previousDistRecord) { distColor = "<color=#FFEE00FF>"; } else { distColor = "<color=#FFFFFFFF>"; }
            if (carCrashes > previousCrashRecord) { crashColor = "<color=#FFEE00FF>"; } else { crashColor = "<color=#FFFFFFFF>"; }
        }

        if (gameOver || !gameStarted)
        {
            // Outside active play every temporary title is blanked every frame.
            itemNameTitle.text = string.Empty;
            specialNameTitle.text = string.Empty;
            comboText.text = string.Empty;
            timeStepTitle.text = string.Empty;
        }
        else
        {
            // Each title clears once its hide time has passed. Until then it cycles colours
            // through flickerColor.
            if (Time.time > itemNameHideAt) { itemNameTitle.text = string.Empty; }
            if (Time.time > specialNameHideAt)
            {
                specialNameTitle.text = string.Empty;
            }
            else
            {
                specialNameTitle.color = flickerColor();
            }
            if (Time.time > comboTextHideAt) { comboText.text = string.Empty; } else { comboText.color = flickerColor(); }
            if (Time.time > timeStepHideAt) { timeStepTitle.text = string.Empty; } else { timeStepTitle.color = flickerColor(); }
        }
}


    void UITweaks()
    {
        // Portrait screens get 16-point HUD text and landscape screens 28, set every frame so a
        // rotation applies at once.
        if (GeneralManager.Instance != null) {
            if (GeneralManager.Instance.isPortrait())
            {
                topLeft.fontSize = 16;
                bustedDist.fontSize = 16;
                topCenter.fontSize = 16;
                comboText.fontSize = 16;
            }
            else
            {
                topLeft.fontSize = 28;
                bustedDist.fontSize = 28;
                topCenter.fontSize = 28;
                comboText.fontSize = 28;
            }
        
        }
    }

    public void ToggleHUD()
    {
        // Only works once a round has started. It flips the HUD off and on.
        if (gameStarted)
        {
            hudDisabled = !hudDisabled;
            gameMenu.SetActive(!hudDisabled);
            comboText.gameObject.SetActive(!hudDisabled);
        }
    }

    private float nextFlicker = 0f;
    private int currCol = 0;

    Color flickerColor()
    {
        // The timer is shared, so up to three titles calling this in the same frame get the same
        // colour. The colour cycles cyan, magenta, yellow every 0.065 s.
        if (Time.time > nextFlicker)
        {

            fadeColor = flickerColors[currCol];
            currCol++;
            if (currCol >= flickerColors.Length) { currCol = 0; }
            // reset timer
            nextFlicker = Time.time + flickerRate;
        }
        return fadeColor;
    }

    private bool enemyIsClose;

    /// <summary>
    /// Called by other scripts. It decides whether the HUD time shows red.
    /// </summary>
    public void EnemyClose(bool isClose) { enemyIsClose = isClose; }

    public void ManualTrackChange()
    {
        // Starting a fourth simultaneous touch (touch index 3) skips to the next music track.
        if (Input.touchCount > 3)
        {
            if (Input.GetTouch(3).phase == TouchPhase.Began && SoundManager.Instance != null) { SoundManager.Instance.NextTrack(); }
        }
    }

    /// <summary>
    /// SmoothDamp keeps its running velocities here between frames. Each camera property needs its
    /// own.
    /// </summary>
    private float yVelocity;
    private float fovVelocity;

    void RestartPhase()
    {

        // Any touch or the Submit button restarts. This is checked every frame once the one-second
        // game-over delay has passed.
        if (Input.touchCount > 0 || Input.GetButtonDown("Submit")) { Restart(); }

        // Rebuilds the record line, now including the best time just saved by GameOver.
        if (GPManager.Instance != null && GPManager.Instance.IsUserAuthenticated())
        {
            topCenter.text = "RECORD\n" + FormattedTime(PlayerPrefs.GetFloat("BestTime")) + " (" + PlayerPrefs.GetString("pakoforever_best_time_rank") + ")";
        }
        else
        {
            topCenter.text = "RECORD\n" + FormattedTime(PlayerPrefs.GetFloat("BestTime"));
        }

        HideItemInfo();
        itemBarRenderer.enabled = false;
        topLeft.enabled = false;
        bg.enabled = true;
        // Cleared before the title is set, matching how the other title timers update their text.
        bustedTitle.text = string.Empty;
        bustedTitle.gameObject.SetActive(true);
        bustedTitle.text = "BUSTED";
        bustedTime.gameObject.SetActive(true);
        bustedDist.gameObject.SetActive(true);
    }

    public void SetLevelSelectPhase(bool status)
    {
        // Read by ScreenOrientation to zoom the camera out 1.5× during the main menu.
        levelSelectPhase = status;
        Debug.Log("levelSelectPhase: " + levelSelectPhase);
    }

    void Developer()
    {
        // Keyboard shortcuts run every frame in every build: bullet time, next car, godmode layer
        // toggle, clear enemies, back to title, and direct item effects.
        if (Input.GetKeyDown(KeyCode.B)) { BulletTime(4f); }
        if (Input.GetKeyDown(KeyCode.Y)) { BrowseCars(1); }
        if (Input.GetKeyDown(KeyCode.G))
        {
            // Toggles the player between layer 9 and layer 17. Layer 9 is the car's normal layer
            // here, and the explosion code also reacts to layer 9.
            if (player.gameObject.layer == 9)
            {
                MyDebug.Log("PLAYER GODMODE CHEAT ACTIVATED");
                player.gameObject.layer = 17;
            }
            else
            {
                MyDebug.Log("Player de-activated godmode cheat.");
                player.gameObject.layer = 9;
            }
        }
        if (Input.GetKeyDown(KeyCode.J)) { KillEnemies(); }
        if (Input.GetKeyDown(KeyCode.Q)) { BackToTitle(); }

        //ITEMS
        if (Input.GetKeyDown(KeyCode.U)) { Godmode(true); }
        if (Input.GetKeyDown(KeyCode.H)) { CreateWreckingBall(); }
        if (Input.GetKeyDown(KeyCode.O)) { StartCoroutine(Oil(6)); }
        if (Input.GetKeyDown(KeyCode.N)) { StrongBomb(player.position); }

        // Keeps enemyTopSpeed within 11 to 20 each frame.
        enemyTopSpeed = Mathf.Clamp(enemyTopSpeed, 11f, 20f);
    }

    void ScreenOrientation()
    {
        // Orientation
        if (GeneralManager.Instance != null) { wantedOrtho = GeneralManager.Instance.currentOrtho(); wantedFov = GeneralManager.Instance.currentPerspective(); }

        if (mainMenuPhase)
        {
            if (levelSelectPhase)
            {
                smoothTime = 0.3f;
                wantedOrtho *= 1.5f;
                wantedFov *= 1.5f;
            }
            else
            {
                smoothTime = 0.3f;
                wantedOrtho *= 0.55f;
                wantedFov *= 0.55f;

            }
        }
        else
        {
            if (bulletTime)
            {
                smoothTime = 0.3f;
                wantedOrtho *= 1.25f;
                wantedFov *= 1.25f;
            }
            else
            {
                smoothTime = 0.3f;
            }
        }

        // Only the orthographic size decides whether to damp. The field of view follows the same
        // branch.
        float diff = wantedOrtho - mainCam.orthographicSize;

        // Damping happens only in play while time runs, the gap exceeds 0.2, no restart is pending
        // and Awake has finished. Every other case snaps both values and clears the restart flag
        // in GeneralManager.
        if (!mainMenuPhase && Time.timeScale != 0f)
        {
            if (diff > 0.2f || diff < -0.2f)
            {
                if (!GeneralManager.Instance.RestartInProgress() && awakeDone)
                {
                    mainCam.orthographicSize = Mathf.SmoothDamp(mainCam.orthographicSize, wantedOrtho, ref yVelocity, smoothTime);
                    mainCam.fieldOfView = Mathf.SmoothDamp(mainCam.fieldOfView, wantedFov, ref fovVelocity, smoothTime);
                }
                else
                {
                    mainCam.orthographicSize = wantedOrtho;
                    mainCam.fieldOfView = wantedFov;
                    GeneralManager.Instance.DoRestart(false);
                }
            }
            else
            {
                mainCam.orthographicSize = wantedOrtho;
                mainCam.fieldOfView = wantedFov;
                GeneralManager.Instance.DoRestart(false);
            }
        }
        else
        {
            mainCam.orthographicSize = wantedOrtho;
            mainCam.fieldOfView = wantedFov;
            GeneralManager.Instance.DoRestart(false);
        }
    }

    public bool isGameOver() { return gameOver; }

    public void GameOver()
    {
        // Runs once per round. Later calls return at once, so records are saved a single time.
        if (gameOver) { return; }
        gameOver = true;
        gameOverDone = Time.time + 1f;

        // The time has to be strictly greater than the stored best; a tie is not a record.
        newRecord = myTime > PlayerPrefs.GetFloat("BestTime");
        if (newRecord) { PlayerPrefs.SetFloat("BestTime", myTime); }
        // Distance, crash count and item count records are each updated on their own, whether or
        // not the time beat its record.
        if (playerTopDist > PlayerPrefs.GetFloat("BestDist")) { PlayerPrefs.SetFloat("BestDist", playerTopDist); }
        if (carCrashes > PlayerPrefs.GetInt("BestCrashCount")) { PlayerPrefs.SetInt("BestCrashCount", carCrashes); }
        if (itemsPickedThisRound > PlayerPrefs.GetInt("BestItemCount")) { PlayerPrefs.SetInt("BestItemCount", itemsPickedThisRound); }

        bustedTime.text = FormattedTime(myTime) + (newRecord ? "\nNEW RECORD" : string.Empty);
        bustedDist.text = "DIST " + playerTopDist + "\nCARS " + carCrashes + "\nBEST COMBO " + highestCombo + "X";

        // GeneralManager receives this round's results, first for per-car statistics and then for
        // unlock checks, and saves after both.
        GeneralManager.Instance.UpdateCarSpecs(myTime, carCrashes, playerTopDist, itemsPickedThisRound, specialEncounterFound);
        GeneralManager.Instance.UnlockQuery(myTime, carCrashes, playerTopDist, itemsPickedThisRound, specialEncounterFound);
        GeneralManager.Instance.Save();

        // ReportScore only writes a log line. The leaderboard rank is requested separately below.
        ReportScore("YOUR_LEADERBOARD_ID");
        StartCoroutine(DelayFetchRank());
    }

    /* rank fetching */
    private IEnumerator DelayFetchRank()
    {
        // Stores "..." first so the busted screen shows a placeholder. It waits 1.2 scaled seconds
        // and then asks for the rank; Update shows the stored value in the rank text.
        string board = "YOUR_LEADERBOARD_ID";
        string rankCode = "pakoforever_best_time_rank";
        PlayerPrefs.SetString(rankCode, "...");

        yield return new WaitForSeconds(1.2f);

        if (GPManager.Instance != null)
        {
            GPManager.Instance.LoadRank(board);
        }
    }

    public void BrowseCars(int suunta)
    {
        // Moves the selection in GeneralManager, then swaps the shown car at once so the menu
        // previews it.
        GeneralManager.Instance.browseCars(suunta);
        SoundManager.Instance.MenuClick();
        HotSwapToSelected();
    }

    private void HotSwapToSelected()
    {
        // Same fallback to index 0 as in Awake, for indices outside playerCars.
        int carIndex = GeneralManager.Instance.getCurrentCarIndex();
        if (carIndex < 0 || carIndex >= playerCars.Length) { carIndex = 0; } // res. zero jos indexi liian korkea/alhaalla

        HotSwapPlayer(playerCars[carIndex], player.position, player.rotation);
        CarManager.Instance.Preset(carIndex);
    }

    /// <summary>
    /// Fraction of the item time left, 0 when either value is not positive. Example: 1.2 left of
    /// 4.65 gives about 0.258.
    /// </summary>
    private float getDurationPercent() { return (durationLeft > 0f && durationMax > 0f) ? durationLeft / durationMax : 0f; }

    private int currentItem;

    public void BrowseItems(int suunta)
    {
        // A step of 0 counts as +1, so the call always moves.
        if (suunta == 0) { suunta = 1; }
        if (itemList.Count <= 0) { CreateItems(); }
        currentItem = currentItem + suunta;
        // Wraps at both ends. Example: with 11 items, 10 + 1 gives 0 and 0 − 1 gives 10.
        if (currentItem < 0) { currentItem = itemList.Count - 1; } else if (currentItem >= itemList.Count) { currentItem = 0; }
        chosenItemNameText.text = itemList[currentItem].nickname;
    }

    public void StartWithItem()
    {
        // During the first three item uses, counted by ItemActivated, the guide explaining how to
        // use the item is shown.
        if (PlayerPrefs.GetInt("TutorialCount") < 3) { itemGuide.gameObject.SetActive(true); }
        itemPicked = true;
        GameStart();
    }

    public void ItemPicked(Vector3 pos)
    {
        // No new pickup can spawn for 5 s after one is taken.
        nextItemPossibleAt = Time.time + 5f;

        // For the first three uses the guide appears and time slows, giving the player a moment to
        // read it.
        if (PlayerPrefs.GetInt("TutorialCount") < 3 && !isGameOver()) { itemGuide.gameObject.SetActive(true); BulletTime(3f); }
        itemNameTitle.text = string.Empty;
        itemPicked = true;
        // Each pickup moves to the next entry of the shuffled list and wraps at the end.
        // Successive pickups therefore go through all 11 items in the same order.
        currentItem++;
        if (currentItem >= itemList.Count) { currentItem = 0; }
        itemPickedName.text = itemList[currentItem].nickname;
        Instantiate(pickup, pos, Quaternion.identity);
        NameTimer(itemList[currentItem].nickname, 2f);
        itemsPickedThisRound++;
    }

    public int getPlayerHp() { return playerCol.getHealth(); }

    public void MedkitPicked(Vector3 pos)
    {
        Instantiate(pickup, pos, Quaternion.identity);
        NameTimer("HP +1", 2f);
        // Adds one hit point, shows the healing effect, and increments a persistent medkit counter
        // kept in PlayerPrefs.
        playerCol.GainHealth(1);
        Instantiate(godmodeParticle, player.transform.position, Quaternion.identity);
        int hp = PlayerPrefs.GetInt("MedkitsFound");
        hp++;
        PlayerPrefs.SetInt("MedkitsFound", hp);
    }

    public void TimeStepTimer(string teksti, float kesto)
    {
        timeStepTitle.text = string.Empty;
        timeStepTitle.text = teksti;
        // Each of these timers stores Time.time plus the duration, and Update blanks the text once
        // that moment passes.
        timeStepHideAt = Time.time + kesto;
    }

    public void NameTimer(string teksti, float kesto)
    {
        itemNameTitle.text = string.Empty;
        itemNameTitle.text = teksti;
        itemNameHideAt = Time.time + kesto;
    }

    public void SpecialNameTimer(string teksti, float kesto)
    {
        // In devMode the special-location notice and its sound are skipped.
        if (devMode) { return; }
        SoundManager.Instance.SpecialNearby();
        specialNameTitle.text = string.Empty;
        specialNameTitle.text = teksti;
        specialNameHideAt = Time.time + kesto;
    }

    public void ItemActivated()
    {
        // Restores normal speed right away, for example after the tutorial slowdown. While bullet
        // time is still active, UpdateBulletTime sets the slow scale again next frame.
        Time.timeScale = 1;

        // Prevent spending all your power-ups on spawn
        nextItemPossibleAt = Time.time + 5f;

        // Tutorial counter. Only the first 3 items will point out how to use it
        int _tutorialCount = PlayerPrefs.GetInt("TutorialCount");
        // Incremented on every press, even when no item is held, so the tutorial guide stops after
        // three presses.
        _tutorialCount++;
        PlayerPrefs.SetInt("TutorialCount", _tutorialCount);

        // Read before the check below. The item at currentItem is the one last picked up.
        float itemDuration = itemList[currentItem].duration;

        if (!itemPicked || gameOver)
        {
            // A press with no item held, or after game over, only honks.
            SoundManager.Instance.Honk();
            return;
        } // No item in possession

        itemPicked = false;
        HideItemInfo();

        // Ends any running timed item without its wear-off effect before the new one starts, so
        // two timed items never overlap.
        if (itemActive) { ItemWearOffSilent(); } // Trigger remove method

        // Effects
        cameraShake.ShakeMe(0.8f, 0.5f);


        // Only items with a duration start the timer, the item bar and the vignette. Instant items
        // take effect once in ItemSettings.
        if (itemDuration > 0f)
        {
            durationMax = itemDuration;
            durationLeft = durationMax;
            itemActive = true;
            if (cameraPostProcess != null) { cameraPostProcess.SetVignette(true); }
        }

        SoundManager.Instance.AnnounceItemName(itemList[currentItem].index);
        ItemSettings(itemList[currentItem].index);

        // Analytics
        string eName = "ItemActivated";
        Dictionary<string, object> eParameter = new Dictionary<string, object>
            {
                { "Item", itemList[currentItem].nickname },
                { "Car", GeneralManager.Instance.getCurrentCarName() }
            };
        Analytics.CustomEvent(eName, eParameter);
    }

    void ItemSettings(int index)
    {
        // Recorded for every item, but isItemActive also needs itemActive, so instant items never
        // report as active.
        currentActiveItem = index;

        // Index values match the list built in CreateItems, and every index from 0 to 10 is
        // handled.
        if (index == 0) { Godmode(true); }
        if (index == 1) { KillEnemies(); }
        if (index == 2) { FreezeEnemies(); }
        if (index == 3) { CallDrone(); }
        if (index == 4) { ShrinkEnemies(); }
        if (index == 5) { CreateWreckingBall(); }
        if (index == 6) { StrongBomb(player.position); }
        if (index == 7) { StartCoroutine(Oil(6)); }
        if (index == 8) { BulletTime(4f); }
        if (index == 9) { Laser(); }
        if (index == 10) { Amok(); }
    }

    void UpdateBulletTime()
    {
        // Skipped while paused, so the pause menu's timeScale of 0 is not overwritten.
        if (!paused)
        {

            if (bulletTime)
            {
                currentTimeScale = bulletTimeScale;
                // Time.timeScale is read before it is set below, so the slower physics step
                // follows one frame later: 0.02 on the first slow frame, then 0.3 × 0.02 = 0.006.
                Time.fixedDeltaTime = Time.timeScale * origFixedDeltaTime;

                // bulletTimeEnd is in scaled time. When it passes, speed and sound pitch return to
                // normal.
                if (Time.time > bulletTimeEnd)
                {
                    bulletTime = false;
                    if (SoundManager.Instance != null) { SoundManager.Instance.PitchAll(1f); }
                }
            }
            else
            {
                currentTimeScale = regularTimeScale;
                Time.fixedDeltaTime = origFixedDeltaTime;
            }
            Time.timeScale = currentTimeScale;
        }
    }

    public void BulletTime(float duration)
    {
        // Scaled because Time.time itself runs at 0.3 speed. Example: 4 becomes 1.2 scaled
        // seconds, which is about 4 real seconds.
        duration *= bulletTimeScale;
        bulletTimeEnd = Time.time + duration;
        bulletTime = true;

        if (SoundManager.Instance != null) { SoundManager.Instance.PitchAll(0.8f); }
    }

    void Godmode(bool status)
    {
        // The explosion effect plays on every call, including Godmode(false) when any timed item
        // wears off.
        PoolManager.Instance.GetGhostExplosion(playerPos());
        playerCol.SetGod(status);
    }

    public void HideItemInfo()
    {
        itemGuide.gameObject.SetActive(false);
        // Clears the held-item name and guide. The held flag itself is left as it is.
        itemPickedName.text = string.Empty;
    }

    public void ShowItemInfo()
    {
        itemGuide.gameObject.SetActive(true);
        itemPickedName.text = itemList[currentItem].nickname;
    }

    private bool pakocalypseMode;

    public void PerformPakocalypse(int duration)
    {
        setPakocalypse(true);

        // Invoke counts scaled seconds, so bullet time and pause stretch the event.
        Invoke("EndPakocalypse", duration);
    }

    void EndPakocalypse()
    {
        setPakocalypse(false);
        // The van unlocks only if the player is still driving when the event ends.
        if (!gameOver)
        {
            GeneralManager.Instance.Unlock("HEAVY VAN");
            NameTimer("HEAVY VAN UNLOCKED", 1.4f);
        }
    }

    public void setPakocalypse(bool status) { pakocalypseMode = status; }
    public bool isPakocalypse() { return pakocalypseMode; }

    private bool amok;

    public bool isAmok() { return amok; }

    public bool isItemPicked() { return itemPicked; }

    public bool isItemActive(int itemIndex) { return itemIndex == currentActiveItem && itemActive; }

    /// <summary>
    /// Always switches godmode and amok off and resets pitch and vignette, whichever item was
    /// running. It does nothing when no timed item is active.
    /// </summary>
    void ItemWearOffSilent()
    {
        if (!itemActive) { return; }

        currentActiveItem = -1;
        itemActive = false;
        durationMax = 0f;
        durationLeft = 0f;
        itemBarRenderer.enabled = false;

        Godmode(false);
        amok = false;
        if (SoundManager.Instance != null) { SoundManager.Instance.PitchAll(1f); }

        if (cameraPostProcess != null) { cameraPostProcess.SetVignette(false); }
    }

    void ItemWearOff()
    {
        if (!itemActive) { return; }

        ItemWearOffSilent();

        // Same reset as the silent version, plus a wear-off effect at the car.
        Instantiate(itemWearOff, player.position, Quaternion.identity);
    }

    void SpendItem()
    {
        // Uses scaled deltaTime, so bullet time makes a running item last longer in real time.
        durationLeft -= Time.deltaTime;

        Vector3 ds = Vector3.one;
        // Only the x scale changes, so the bar shrinks from 1 to 0 as the remaining fraction
        // falls.
        ds.x = getDurationPercent();
        itemBar.localScale = ds;

        itemBarRenderer.enabled = (getDurationPercent() > 0f) ? true : false;
    }

    public void Flash(Vector3 pos)
    {
        // The pool can return null when it has no free object, and then no flash is shown.
        // BigFlash behaves the same way with its own pool.
        GameObject poppa = PoolManager.Instance.GetPooledFlashExplosion();
        if (poppa != null)
        {
            poppa.transform.position = pos;
            poppa.transform.rotation = Quaternion.identity;
            poppa.SetActive(true);
        }
    }

    public void BigFlash(Vector3 pos)
    {
        GameObject poppa = PoolManager.Instance.GetPooledLargeFlashExplosion();
        if (poppa != null)
        {
            poppa.transform.position = pos;
            poppa.transform.rotation = Quaternion.identity;
            poppa.SetActive(true);
        }
    }

    IEnumerator Oil(int count)
    {
        // Drops a slick at road level under the car every 0.46 scaled seconds. With a count of 6
        // the last one falls about 2.3 s after the first.
        for (int i = 0; i < count; i++)
        {
            Vector3 playerPosZeroY = player.position;
            playerPosZeroY.y = 0; // get the asphalt level
            if (oil) { Instantiate(oil, playerPosZeroY, Quaternion.identity); }
            yield return new WaitForSeconds(0.46f);
        }

    }

    void Amok()
    {
        Instantiate(PoolManager.Instance.godmodeParticle, player.transform.position, Quaternion.identity);
        // Amok is switched on in the car's collision component and flagged here. ItemWearOffSilent
        // clears only the flag.
        playerCol.SetAmok(true);
        GameObject poppa = (GameObject)Instantiate(PoolManager.Instance.amok);
        if (poppa != null)
        {
            poppa.transform.position = player.position;
            poppa.transform.rotation = Quaternion.identity;
            poppa.SetActive(true);
        }
        amok = true;
    }

    void Laser()
    {
        // Spawns a new copy of the laser prefab from PoolManager at the car, instead of taking one
        // from a pool.
        GameObject poppa = (GameObject)Instantiate(PoolManager.Instance.laser);
        if (poppa != null)
        {
            poppa.transform.position = player.position;
            poppa.transform.rotation = Quaternion.identity;
            poppa.SetActive(true);
        }
    }

    public void Explode(int size, Vector3 pos)
    {
        // A size below 1 uses the medium explosion and anything else the large one. Both bomb
        // methods pass 1.
        if (size < 1)
        {
            GameObject poppa = PoolManager.Instance.GetPooledMediumExplosion();
            if (poppa != null)
            {
                poppa.transform.position = pos;
                poppa.transform.rotation = Quaternion.identity;
                poppa.SetActive(true);
            }
        }
        else
        {
            GameObject poppa = PoolManager.Instance.GetPooledLargeExplosion();
            if (poppa != null)
            {
                poppa.transform.position = pos;
                poppa.transform.rotation = Quaternion.identity;
                poppa.SetActive(true);
            }
        }

        // Distant explosion sound
        Vector3 dir = playerPos() - pos;
        // Squared distance, so 900 means within 30 units. Only then do the sound and, for large
        // blasts, the camera shake play.
        float dist = dir.sqrMagnitude;
        if (dist < 900f)
        {
            SoundManager.Instance.sfxExplosion();
            if (size > 0) { cameraShake.ShakeMe(.8f, .5f); }
        }
    }

    public void IgniteFire(Vector3 pos, float duration)
    {
        // Takes a pooled fire object and shows it at the given position.
        GameObject poppa = PoolManager.Instance.GetPooledFire();
        poppa.transform.position = pos;
        poppa.SetActive(true);
    }

    public void WeakBomb(Vector3 pos)
    {
        // Smaller reach than StrongBomb (radius 20 against 24) and its own layer mask. Both use a
        // power of 25.
        Explode(1, pos);
        KillSurroundings(pos, 20f, "Enemy", weakExplosionMask);
        ExplosionForce(pos, 20f, 25f, weakExplosionMask);
    }

    public void StrongBomb(Vector3 pos)
    {
        Explode(1, pos);
        KillSurroundings(pos, 24f, "Enemy", strongExplosionMask);
        ExplosionForce(pos, 24f, 25f, strongExplosionMask);
    }

    public void ExplosionForce(Vector3 explosionPos, float radius, float power, LayerMask killMask)
    {

        // Only colliders on layers in the mask are affected, and only those with a non-kinematic
        // rigidbody are pushed.
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius, killMask);

        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            if (rb != null && !rb.isKinematic)
            {
                // The blast centre is 1 unit below the position and the upward modifier is 3, so
                // cars are lifted as well as pushed away.
                rb.AddExplosionForce(power, explosionPos - Vector3.up, radius, 3f, ForceMode.Impulse);
            }
        }
    }

    public void KillSurroundings(Vector3 pos, float radius, string tagi, LayerMask killMask)
    {
        // Searched from 1 unit below the position. Layers 9 and 10 get KillByExplosion when they
        // have MyCollision, and layer 12 objects are told they were hit.
        Collider[] colliders = Physics.OverlapSphere(pos - Vector3.up, radius, killMask);

        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].gameObject.layer == 9 || colliders[i].gameObject.layer == 10)
            {
                MyCollision ghost = colliders[i].gameObject.GetComponent<MyCollision>();
                if (ghost != null) { ghost.KillByExplosion(); }
            }
            else if (colliders[i].gameObject.layer == 12)
            {
                colliders[i].gameObject.GetComponent<RemoveAnim>().GotHit();

            }
        }
    }

    void CreatePool()
    {
        if (!useItems) { return; }

        // busy makes Update skip its frame work while set, but it is set and cleared within this
        // one synchronous call.
        busy = true;
        pooledItems = new List<GameObject>();

        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = (GameObject)Instantiate(item);
            obj.SetActive(false);
            pooledItems.Add(obj);
        }
        busy = false;
    }

    public GameObject GetPooledItem()
    {
        if (!useItems) { return null; }
        // Returns the first inactive pooled item, or null when every item is out.
        for (int i = 0; i < pooledItems.Count; i++)
        {
            if (!pooledItems[i].gameObject.activeInHierarchy)
            {
                return pooledItems[i];
            }
        }
        return null;
    }

    public void SpawnItem(Vector3 pos)
    {
        // Blocked during the 5-second cooldown that pickups and item use both set.
        if (Time.time < nextItemPossibleAt || !useItems) { return; }

        Vector3 dir = playerPos() - pos;
        float dist = dir.sqrMagnitude;
        // Squared distance: no item spawns within 8 units of the car.
        if (dist < 64f) { return; }

        // Placed at road level, whatever height was passed in.
        pos.y = 0;
        GameObject thisItem = GetPooledItem();
        if (thisItem != null)
        {
            thisItem.transform.position = pos;
            thisItem.SetActive(true);
            nextItemPossibleAt = Time.time + 5f;
        }
    }

    private bool busy;
    private float nextItemPossibleAt;
    private List<GameObject> pooledItems;

    public void IcicleSurvived()
    {
        if (!gameOver)
        {
            icicleSurvived++;
            // Fires only on exactly the tenth survived icicle in a round, so the unlock message
            // shows once.
            if (icicleSurvived == 10)
            {
                GeneralManager.Instance.Unlock("SNOWCAT");
                NameTimer("SNOWCAT UNLOCKED", 1.4f);
            }
        }
    }

    public void SnowmanHit()
    {
        if (!gameOver)
        {
            // A persistent total across rounds, kept only before game over.
            int k = PlayerPrefs.GetInt("SnowmanCount");
            k++;
            PlayerPrefs.SetInt("SnowmanCount", k);
        }
    }

    public void CarCrash()
    {
        // Counts crashes for the HUD, records and SWAT timing. The overload taking a position
        // handles combos.
        if (!gameOver) { carCrashes++; }
    }

    void SubGoals()
    {
        // Checked from the highest milestone down with else-if, so at most one milestone fires per
        // frame. Each one sets off a strong bomb at the car and shows its banner.
        if (myTime >= 180f && !notifiers[5])
        {
            notifiers[5] = true;
            StrongBomb(player.position);
            TimeStepTimer("180 SEC!", 1.4f);
        }
        else if (myTime >= 150f && !notifiers[4])
        {
            notifiers[4] = true;
            StrongBomb(player.position);
            TimeStepTimer("150 SEC!", 1.4f);
        }
        else if (myTime >= 120f && !notifiers[3])
        {
            notifiers[3] = true;
            StrongBomb(player.position);
            TimeStepTimer("120 SEC!", 1.4f);
        }
        else if (myTime >= 90f && !notifiers[2])
        {
            notifiers[2] = true;
            StrongBomb(player.position);
            TimeStepTimer("90 SEC!", 1.4f);
        }
        else if (myTime >= 60f && !notifiers[1])
        {
            notifiers[1] = true;
            StrongBomb(player.position);
            TimeStepTimer("60 SEC!", 1.4f);
        }
        else if (myTime >= 30f && !notifiers[0])
        {
            notifiers[0] = true;
            StrongBomb(player.position);
            TimeStepTimer("30 SEC!", 1.4f);
        }
    }

    void ComboTimer()
    {
        // Once the combo window passes, the chain resets, so the next crash starts a new one.
        if (Time.time > comboTime)
        {
            comboCount = 1;
            previousDeathPos2D = Vector2.zero;
        }
    }

    public void CarCrash(Vector3 deathPos)
    {
        // Squared distance above 300, about 17.3 units, ignores the crash for combos.
        if ((deathPos - playerPos()).sqrMagnitude > 300f) { return; } // No combo if someone crashes far away

        Vector2 deathPos2D = new Vector2(deathPos.x, deathPos.z);

        // Combo
        if (!gameOver && Time.time < comboTime && carCrashes > 1)
        {
            Vector2 distance = deathPos2D - previousDeathPos2D;
            float deathDist = distance.sqrMagnitude;
            if (deathDist < comboSpace && previousDeathPos2D != Vector2.zero)
            {
                comboCount++;
                if (comboCount > 2)
                {
                    BigFlash(deathPos);
                    // Converts the crash position to screen space so the combo text appears over
                    // it.
                    Vector3 comboPosition = mainCam.WorldToScreenPoint(deathPos);
                    comboTransform.position = comboPosition;
                    ComboTextTimer(comboCount + "X COMBO!", .79f);
                    if (comboCount > highestCombo) { highestCombo = comboCount; }
                }
            }
        }
        // Every crash within range updates the reference point and extends the window, even when
        // it did not add to the chain.
        previousDeathPos2D = deathPos2D;
        comboTime = Time.time + comboTimeWindow;
    }

    private float comboTextHideAt;
    private float itemNameHideAt;
    private float specialNameHideAt;
    private float timeStepHideAt;

    void ComboTextTimer(string teksti, float kesto)
    {
        comboText.text = teksti;
        comboTextHideAt = Time.time + kesto;
    }

    public void BackToTitle()
    {
        // Deleting this key makes the reload open the main menu instead of starting a round.
        if (PlayerPrefs.HasKey("FirstBootDone")) { PlayerPrefs.DeleteKey("FirstBootDone"); }

        if (SoundManager.Instance != null) { SoundManager.Instance.ChangeTrack(); SoundManager.Instance.MenuClick(); }

        // Saves to the cloud when more than one car is unlocked and the count is not below the
        // last saved count.
        if (GeneralManager.Instance != null && GPManager.Instance != null && (GeneralManager.Instance.unlockedCount() > 1 && GeneralManager.Instance.unlockedCount() >= PlayerPrefs.GetInt("LastSavedUnlockCount")))
        {
            GPManager.Instance.SaveToCloud();
        }

        Restart();
    }

    public void CarSelectionDone()
    {
        // Locked cars honk and tell GeneralManager, and the round does not start.
        if (!GeneralManager.Instance.isCurrentUnlocked()) {

            if (SoundManager.Instance != null) { SoundManager.Instance.Honk(); }

            GeneralManager.Instance.ClickLocked();
            return;
        }

        if (SoundManager.Instance != null) { SoundManager.Instance.MenuClick(); }
        HotSwapToSelected();
        GameStart();
    }

    public void ChangeScene(string toScene)
    {
        if (PlayerPrefs.HasKey("FirstBootDone")) { PlayerPrefs.DeleteKey("FirstBootDone"); }

        if (SoundManager.Instance != null) { SoundManager.Instance.ChangeTrack(); SoundManager.Instance.MenuClick(); }
        if (MainosManager.Instance != null) { MainosManager.Instance.DestroyBanner(); }
        GeneralManager.Instance.CheckCurrentCarUnlockStatus();
        // Remembers whether the car panel was open, so Start can reopen it in the new scene.
        if (carsPanel) { PlayerPrefs.SetInt("CarsMenu", 1); } else { PlayerPrefs.SetInt("CarsMenu", 0); }

        MySceneLoader.LoadLevel(toScene);
        // Destroyed because DontDestroyOnLoad would otherwise carry this manager into the new
        // scene.
        Destroy(gameObject);
    }

    public void Restart()
    {
        if (MainosManager.Instance != null)
        {
            MainosManager.Instance.DestroyBanner();
            // The banner is always removed, and an interstitial shows only when MainosKatko
            // returns true.
            if (MainosManager.Instance.MainosKatko()) { MainosManager.Instance.ShowInterstitial(); }
        }

        GeneralManager.Instance.CheckCurrentCarUnlockStatus();
        // The restart flag makes the camera snap to its size instead of damping; ScreenOrientation
        // clears the flag afterwards.
        GeneralManager.Instance.DoRestart(true);
        MySceneLoader.Reload();
        Destroy(gameObject);
    }

    private float enemyTopSpeed = 16f;
    private float enemyInitSpeed = 11.31f;

    public void setEnemyInitSpeed(float initialSpeed) { enemyInitSpeed = initialSpeed; }
    public float getEnemyInitSpeed() { return enemyInitSpeed; }
    public float getEnemyTopSpeed() { return enemyTopSpeed; }
    /// <summary>
    /// Returns the origin when no player exists, so distance checks do not throw.
    /// </summary>
    public Vector3 playerPos() { return (player != null) ? player.position : Vector3.zero; }
    public bool isFirstBootDone() { return firstBootDone; }

    public string FormattedTime(float justfloat)
    {
        // Works in whole hundredths of a second. Example: 75.456 becomes 7546, then minutes 1,
        // seconds 15 and hundredths "46", giving "01:15.46".
        int noDec = (int)Mathf.Round(justfloat * 100);
        String s = noDec.ToString("F0");
        // Pads to at least two digits, so the last two are always the hundredths. Example: 0.05
        // becomes "05".
        if (s.Length <= 1) { s = "0" + s; }
        String s2 = s.Substring(0, s.Length - 2);
        // For values under one second s2 is empty, parsing fails and noDec becomes 0, so 0.05
        // gives "00:00.05".
        if (int.TryParse(s2, out noDec)) { noDec = int.Parse(s2); }
        int minutes = (int)Mathf.Floor(noDec / 60);
        noDec %= 60;
        s2 = String.Empty + noDec;
        if (noDec < 10) { s2 = "0" + noDec; }
        String s_minutes = String.Empty + minutes; if (minutes < 10) { s_minutes = "0" + minutes; }
        String s3 = s.Substring(s.Length - 2);
        return s_minutes + ":" + s2 + "." + s3;
    }

    /* Options Toggle */
    public void OptionsToggle()
    {
        // nappi soi aina
        SoundManager.Instance.MenuClick();
        // Opens or closes options, and only while the main menu phase is active.
        OptionsMenu(!options);
    }

    /* Toggle Car Panel */
    public void CarPanelToggle()
    {
        // nappi soi aina
        SoundManager.Instance.MenuClick();
        // Only acts during the main menu phase, because CarsMenu returns otherwise.
        CarsMenu(!carsPanel);
    }

    public void SignIn()
    {
        if (GPManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
            GPManager.Instance.SignIn();
        }
    }

    public void SignOut()
    {
        if (GPManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
            GPManager.Instance.SignOut();
        }
    }

    public void ShowLeaderboards()
    {
        if (GPManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
            GPManager.Instance.ShowScores("YOUR_LEADERBOARD_ID");
        }
    }

    private void ReportScore(string leaderboardName)
    {
        // Only writes a log line.
        MyDebug.Log("ReportScore to " + leaderboardName);
    }

    public void ReportAchievement(string nimi)
    {
        MyDebug.Log("ReportAchievement " + nimi);
        // Reports the achievement as fully complete (100).
        if (GPManager.Instance != null) { GPManager.Instance.ReportAchievementProgress(nimi, 100f); }
    }

    public void Pause(bool status)
    {
        // Sets an explicit state instead of flipping it, and ignores calls in menus, before play
        // starts, or when already in that state.
        if (mainMenuPhase || !gameStarted) { return; }
        if (paused == status) { return; }
        PauseMenu(status);
        if (SoundManager.Instance != null)
        {
            if (status)
            {
                SoundManager.Instance.PauseAudio();
            }
            else
            {
                SoundManager.Instance.UnPauseAudio();
            }
        }
    }

    /* Toggle Pause */
    public void PauseToggle()
    {
        // Flips pause, including after game over, and matches the audio pause to the new state.
        if (mainMenuPhase) { return; }
        PauseMenu(!paused);

        if (SoundManager.Instance != null)
        {
            if (paused)
            {
                SoundManager.Instance.PauseAudio();
            }
            else
            {
                SoundManager.Instance.UnPauseAudio();
            }
            SoundManager.Instance.MenuClick();
        }
    }

    public void RateApp()
    {
        string eUrl = string.Empty;
        eUrl = "market://details?id=com.galdetec.pakoforever";
        // Opens the app's store page through OpenURL, which also plays the menu click.
        OpenURL(eUrl);
    }

    public void OpenURL(string destination)
    {
        SoundManager.Instance.MenuClick();
        Application.OpenURL(destination);
    }

    /* Volume Sliders */
    public void SFXVol()
    {
        if (SoundManager.Instance != null)
        {
            // Both volume sliders pass 1.
            SoundManager.Instance.SFXVolume(1);
        }
    }
    public void MusicVol()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MusicVolume(1);
        }
    }

    public bool isGameStarted() { return gameStarted; }
    public bool isPaused() { return paused; }
    public void ScheduleNextSwat() { nextSwatWhenCarsCrashed = carCrashes + swatWave; }
    /// <summary>
    /// Strictly greater: with a threshold of 10, the eleventh crash is the first to call the SWAT.
    /// </summary>
    public bool CallSwat() { return carCrashes > nextSwatWhenCarsCrashed; }
    public Material getGodMat() { return godMat; }
    public Transform getPlayerTransform() { return player; }
    /// <summary>
    /// Reads the cached rigidbody, so it follows the car that was last spawned or swapped in.
    /// </summary>
    public Vector3 getPlayerVelocity() { return playerRb.velocity; }

    public void AddEnemy(GameObject copGO)
    {
        if (!activeEnemies.Contains(copGO)) { activeEnemies.Add(copGO); }
    }

    public void RemoveEnemy(GameObject copGO)
    {
        if (activeEnemies.Contains(copGO)) { activeEnemies.Remove(copGO); }
    }

    private bool removeEnemies;

    public void KillEnemies()
    {
        // Works on a copy so that any enemy list change during the loop does not break the
        // enumeration.
        List<GameObject> pino = new List<GameObject>(activeEnemies);

        foreach (GameObject copGO in pino)
        {
            copGO.GetComponent<MyCollision>().ClearKill();
        }
        pino = null;
        // Raised until the next Update clears it. Other scripts read it through
        // enemiesBeingRemoved.
        removeEnemies = true;
    }

    public bool enemiesBeingRemoved() { return removeEnemies; }

    public void CallDrone()
    {
        // Resets the drone and places it 10 units up and 13 units along world x from the car, then
        // makes it follow the car.
        drone.Reset();
        drone.transform.position = player.position + (Vector3.up * 10f) + (Vector3.right * 13f);
        drone.gameObject.SetActive(true);
        drone.SetMaster(player);
    }

    void CreateWreckingBall()
    {
        // drop a wrecking ball from the sky
        Instantiate(wreckingBall, player.position - (player.forward * 10f), Quaternion.identity);
    }

    public void FreezeEnemies()
    {
        List<GameObject> pino = new List<GameObject>(activeEnemies);

        foreach (GameObject copGO in pino)
        {
            // Uses a copy of the list, as KillEnemies does.
            copGO.GetComponent<MyCollision>().FreezeKill();
        }
        pino = null;
    }

    public void ShrinkEnemies()
    {
        List<GameObject> pino = new List<GameObject>(activeEnemies);

        foreach (GameObject copGO in pino)
        {
            copGO.GetComponent<MyCollision>().ShrinkMe();
        }
        pino = null;
    }

    public void UpdateEnemyTarget(Transform nextTarget)
    {
        List<GameObject> pino = new List<GameObject>(activeEnemies);

        foreach (GameObject copGO in pino)
        {
            // Only enemies with a CopAI component get the new target.
            if (copGO.GetComponent<CopAI>() != null) { copGO.GetComponent<CopAI>().UpdateTarget(nextTarget); }
        }
        pino = null;
    }

    public float getTimeScore() { return myTime; }

    public Texture2D[] maalit; // images for paint decals
    // get a random paint decal
    public Texture2D getRandomPaint()
    {
        // Picks one decal uniformly, so maalit needs at least one entry.
        var i = UnityEngine.Random.Range(0, maalit.Length);
        return maalit[i];

    }

    #region "swat mutex"

    /// <summary>
    /// Targets currently claimed by an attacker. AttackEnemy claims a target, ReleaseEnemy frees
    /// it, and isEnemyUnderAttack lets a caller check before claiming. Adding a target twice has no
    /// effect.
    /// </summary>
    private List<Transform> enemiesUnderAttack = new List<Transform>();

    public void AttackEnemy(Transform trgt)
    {
        if (!enemiesUnderAttack.Contains(trgt))
        {
            enemiesUnderAttack.Add(trgt);
        }
    }

    public void ReleaseEnemy(Transform trgt)
    {
        if (enemiesUnderAttack.Contains(trgt))
        {
            enemiesUnderAttack.Remove(trgt);
        }
    }

    public bool isEnemyUnderAttack(Transform trgt) { return enemiesUnderAttack.Contains(trgt); }

    private int crashedUfos;
    private int releasedGhosts;

    public void GhostBirth()
    {
        releasedGhosts++;
        MyDebug.Log("ghosts released: " + releasedGhosts);
        // From the sixth ghost onward in a round that visited the cemetery, every further ghost
        // repeats the unlock call and the message.
        if (playerHasVisited("CEMETERY") && releasedGhosts >= 6)
        {
            GeneralManager.Instance.Unlock("RV");
            NameTimer("RV UNLOCKED", 1.4f);
        }
    }

    public void UfoCrash()
    {
        crashedUfos++;
        MyDebug.Log("ufos destroyed: " + crashedUfos);
        // Needs the UFO zone visit and two UFOs destroyed in the round. The isUnlocked check keeps
        // the unlock from repeating.
        if (!GeneralManager.Instance.isUnlocked("SUV") && playerHasVisited("UFO ZONE") && crashedUfos >= 2)
        {
            GeneralManager.Instance.Unlock("SUV");
            NameTimer("SUV UNLOCKED", 1.4f);
        }
    }


    #endregion

    #region "maalit" // video fx

    public void SetEffects()
    {
        SoundManager.Instance.MenuClick();
        // Flips the stored setting, then applies it: quality level 1 when on, 0 when off, and the
        // post-process component to match.
        bool postProcessing = !PlayerPrefsX.GetBool("VideoFX");
        PlayerPrefsX.SetBool("VideoFX", postProcessing);
        paalla = postProcessing;

        int pqual = 0;
        if (paalla) { pqual = 1; }

        QualitySettings.SetQualityLevel(pqual, true);

        currentQuality = QualitySettings.GetQualityLevel();
        mainCam.gameObject.GetComponent<SleekRender.SleekRenderPostProcess>().enabled = paalla;
    }
    #endregion
    public void showUI() {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
        }
        if (GPManager.Instance != null)
        {
            GPManager.Instance.showUI();
        }
    }

    public void ResetAllPrefs()
    {
        // Clears every PlayerPrefs key, then asks GeneralManager to delete its own saved data.
        PlayerPrefs.DeleteAll();
        GeneralManager.Instance.Delete();
    }

    public void SaveToCloud()
    {
        // nappi soi aina
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
        }

        if (GPManager.Instance != null)
        {
            GPManager.Instance.SaveToCloud();
        }
    }

    public void LoadFromCloud()
    {
        // nappi soi aina
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
        }

        if (GPManager.Instance != null)
        {
            GPManager.Instance.LoadFromCloud();
        }
    }

    public string getIAPPrice(string iapID)
    {
        // The price string comes from the purchase component for the given product ID.
        return myPurchase.getPriceString(iapID);
    }
    public void ShowRewardAd()
    {
        // Calls a static Java method by name through Unity's Android bridge. This only works in an
        // Android build.
        AndroidJavaClass _cls = new AndroidJavaClass("com.ls.rewardad.utils.RewardManager");
        _cls.CallStatic("sa9");
    }



}
