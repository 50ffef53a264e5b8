/*
 * Builds the game scene from code: the physics layer rules, the camera rig, the light, an inactive
 * drone, the purchaser, and a canvas of menus and HUD texts, then a GameManager whose public
 * fields are given every object made here. Shared prefabs live in a static Prefabs holder that
 * starts empty and is filled on the first build, so later loads reuse one set until it is gone.
 * The prefab builders (player cars, cop, item, oil, wrecking ball, spawners and pieces) use the
 * helpers in Scenes.cs, which put each object on a physics layer so that LayerMatrix decides what
 * can touch what.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The "game" scene: camera rig, light, drone, menus and HUD, the purchaser, and the prefabs GameManager spawns; GameManager last,
// so that everything it touches in Awake is there.
public static partial class Scenes
{
    // GeneralManager's car list order (CarData index 0..28)
    public static readonly string[] CarNames = { "OG", "MUSCLE", "HEARSE", "SEDAN", "RICKSHAW", "GROOVEBUS", "RALLY", "PICKUP", "COUPE", "HEAVY VAN",
        "MEGA", "RV", "SCRAP", "SUPER", "SUV", "TRUCK", "BEAST", "COOL BUS", "MINIPLANE", "TAXI", "POLICE", "AMBULANCE", "FIRE TRUCK", "BULLDOZER",
        "FEST VAN", "SAFARI", "SNOWCAT", "FROG", "CLASSIC" };

    /// <summary>
    /// Builder registered under the name "game". LayerMatrix runs first so the ignore rules are set
    /// before any collider exists. Locals are kept only when the manager or a component needs them
    /// later; other texts are made and left to the hierarchy.
    /// </summary>
    static void Game()
    {
        LayerMatrix();
        // An empty object: only its transform is used, as gm.respawn below.
        GameObject respawn = Obj("Respawn");

        Follower rig = Obj("CameraRig").AddComponent<Follower>();
        // A child of the rig, 60 up and 30 back in the rig's local space, so it moves with the
        // rig; the same camera object carries the post-process, its settings and the shake given
        // to the manager.
        GameObject camGo = Obj("Main Camera", rig.gameObject, new Vector3(0, 60, -30));
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographicSize = 22f;
        camGo.AddComponent<SleekRender.SleekRenderPostProcess>();
        SleekUserSettings post = camGo.AddComponent<SleekUserSettings>();
        Shake shake = camGo.AddComponent<Shake>();
        // Another empty child of the rig, nearer (10 up, 12 back); only the object itself goes to
        // gm.carsCamera.
        GameObject carsCamera = Obj("CarsCamera", rig.gameObject, new Vector3(0, 10, -12));

        GameObject lightGo = Obj("Directional Light", null, new Vector3(0, 30, 0));
        Light light = lightGo.AddComponent<Light>();
        light.intensity = 2f;
        // PakocalypseLight gets the Light added just above, so that component must exist first.
        lightGo.AddComponent<PakocalypseLight>().myLight = light;

        GameObject droneGo = Obj("Drone", null, new Vector3(0, 10, 0));
        Mesh(droneGo, "drone");
        DroneCtrl drone = droneGo.AddComponent<DroneCtrl>();
        // Made inactive at once, so the drone stays out of play until something enables it.
        droneGo.SetActive(false);

        Purchaser purchaser = Obj("IAP").AddComponent<Purchaser>();

        // menus and HUD
        GameObject canvas = Obj("Canvas");
        GameObject mainMenu = Ui("MainMenu", canvas);
        Txt("Title", mainMenu, "PAKO FOREVER", 60);
        Txt("PlayButton", mainMenu, "PLAY", 40);
        Txt("OptionsButton", mainMenu, "OPTIONS");
        Txt("LeaderboardsButton", mainMenu, "LEADERBOARDS");
        Txt("RewardButton", mainMenu, "FREE POWER-UP");
        // RemoveIfPurchased goes on the button's own object, next to its Text.
        Txt("NoAdsButton", mainMenu, "REMOVE ADS").gameObject.AddComponent<RemoveIfPurchased>();

        GameObject carsMenu = Ui("CarsMenu", canvas);
        Txt("CarsTitle", carsMenu, "SELECT YOUR CAR", 40);
        Txt("PrevCar", carsMenu, "<", 60);
        Txt("NextCar", carsMenu, ">", 60);
        Txt("DriveButton", carsMenu, "DRIVE!", 40);
        // Created with empty text, because CarSpecsText writes the car name and specs itself
        // whenever it is enabled.
        Txt("CarSpecs", carsMenu, "", 22).gameObject.AddComponent<CarSpecsText>();
        // On the Fx layer, which LayerMatrix sets to ignore every layer, so the smoke never
        // collides; StopAction None keeps the object active after a play, and playOnAwake false
        // plus SetActive(false) mean it plays only when told.
        GameObject carsSmoke = Obj("CarsSmoke", carsMenu, Vector3.zero, Fx);
        ClickSmoke cs = carsSmoke.AddComponent<ClickSmoke>();
        cs.smoke = carsSmoke;
        cs.myParticles = Particles(carsSmoke, 1f, ParticleSystemStopAction.None);
        cs.myParticles.playOnAwake = false;
        carsSmoke.SetActive(false);

        GameObject optionsMenu = Ui("OptionsMenu", canvas);
        Txt("OptionsTitle", optionsMenu, "OPTIONS", 40);
        Txt("SfxButton", optionsMenu, "SFX");
        Txt("MusicButton", optionsMenu, "MUSIC");
        Txt("EffectsButton", optionsMenu, "VIDEO FX");
        Txt("SignInButton", optionsMenu, "SIGN IN");
        Txt("ResetButton", optionsMenu, "RESET PROGRESS");

        GameObject pauseMenu = Ui("PauseMenu", canvas);
        Txt("PausedTitle", pauseMenu, "PAUSED", 60);
        Txt("ContinueButton", pauseMenu, "CONTINUE");
        Txt("HudButton", pauseMenu, "HIDE HUD");
        Txt("QuitButton", pauseMenu, "QUIT");

        GameObject guideMenu = Ui("GuideMenu", canvas);
        Txt("GuideLeft", guideMenu, "< TAP LEFT");
        Txt("GuideRight", guideMenu, "TAP RIGHT >");

        GameObject rewardMenu = Ui("RewardMenu", canvas);
        Txt("RewardTitle", rewardMenu, "START WITH A POWER-UP", 40);
        // Kept as a local because it is handed to gm.chosenItemNameText below.
        Text chosenItem = Txt("ChosenItem", rewardMenu, "", 40);
        Txt("PrevItem", rewardMenu, "<", 60);
        Txt("NextItem", rewardMenu, ">", 60);
        Txt("StartButton", rewardMenu, "START");

        GameObject gameMenu = Ui("GameMenu", canvas);
        Text topLeft = Txt("TopLeft", gameMenu, "");
        Text topCenter = Txt("TopCenter", gameMenu, "");
        Text rank = Txt("Rank", gameMenu, "");
        Image itemBar = Img("ItemBar", gameMenu);
        Image itemIcon = Img("ItemPickedIcon", gameMenu);
        // Scaled returns the same Text, so it wraps Txt inline and the result can still be stored.
        Text itemName = Scaled(Txt("ItemPickedName", gameMenu, "", 40));
        Text itemGuide = Txt("ItemGuide", gameMenu, "DOUBLE TAP TO USE THE POWER-UP");
        // The pause button is handed over as a GameObject, so its Text is fetched back to add
        // PortraitScale.
        GameObject pauseButton = Txt("PauseButton", gameMenu, "II", 40).gameObject;
        Scaled(pauseButton.GetComponent<Text>());

        // These busted and title texts are parented to the canvas itself, not to any of the menu
        // objects made above.
        Image bg = Img("BustedBackground", canvas);
        Text bustedTitle = Txt("BustedTitle", canvas, "", 80);
        Text bustedTime = Txt("BustedTime", canvas, "", 40);
        Text bustedDist = Txt("BustedDist", canvas, "");
        Text itemNameTitle = Scaled(Txt("ItemNameTitle", canvas, "", 48));
        Text specialNameTitle = Scaled(Txt("SpecialNameTitle", canvas, "", 48));
        Text timeStepTitle = Scaled(Txt("TimeStepTitle", canvas, "", 48));
        Text comboText = Txt("ComboText", canvas, "");

        // the manager, with every field a scene would set
        GameManager gm = Obj("GameManager").AddComponent<GameManager>();
        // The static holder starts as Prefabs(false) with every field null, so the first build
        // makes the real set here; spawners is the single field tested, so all prefabs are rebuilt
        // together whenever it no longer tests true.
        if (!prefabs.spawners) prefabs = new Prefabs();
        gm.spawners = prefabs.spawners;
        gm.respawn = respawn.transform;
        gm.playerCars = prefabs.cars;
        // A one-element array: the cop prefab is the only enemy car given to the manager.
        gm.enemyCars = new[] { prefabs.cop };
        gm.mainMenu = mainMenu; gm.gameMenu = gameMenu; gm.pauseMenu = pauseMenu; gm.optionsMenu = optionsMenu;
        gm.guideMenu = guideMenu; gm.rewardMenu = rewardMenu; gm.carsMenu = carsMenu;
        gm.carsSmoke = carsSmoke; gm.carsCamera = carsCamera;
        // The manager receives the smoke prefab's transform rather than its GameObject.
        gm.skidSmokePrefab = prefabs.skidSmoke.transform;
        gm.itemBar = itemBar.transform; gm.itemPickedIcon = itemIcon; gm.itemPickedName = itemName;
        gm.bg = bg; gm.topLeft = topLeft; gm.topCenter = topCenter; gm.rank = rank;
        gm.bustedTitle = bustedTitle; gm.bustedTime = bustedTime; gm.bustedDist = bustedDist;
        gm.itemNameTitle = itemNameTitle; gm.specialNameTitle = specialNameTitle; gm.timeStepTitle = timeStepTitle;
        gm.itemGuide = itemGuide; gm.chosenItemNameText = chosenItem;
        gm.comboText = comboText; gm.comboTransform = comboText.GetComponent<RectTransform>();
        gm.item = prefabs.item; gm.pickup = prefabs.pickup; gm.debris = prefabs.debris; gm.itemWearOff = prefabs.itemWearOff;
        gm.godmodeParticle = prefabs.godmode; gm.airstrikeParticle = prefabs.airstrike; gm.oil = prefabs.oil;
        gm.drone = drone;
        gm.wreckingBall = prefabs.wreckingBall; gm.beachBall = prefabs.beachBall;
        gm.cameraRig = rig; gm.mainCam = cam; gm.cameraPostProcess = post; gm.cameraShake = shake;
        gm.myPurchase = purchaser;
        gm.pauseButton = pauseButton;
        // gm.maalit receives the four blank paint textures made in Prefabs.
        gm.naMat = prefabs.naMat; gm.godMat = prefabs.godMat; gm.maalit = prefabs.paints;
    }

    // The game's prefabs and assets: made once (as assets are), again after Engine.Reset destroyed them.
    static Prefabs prefabs = new Prefabs(false);
    /// <summary>
    /// Holds every prefab the game scene hands to GameManager; the parameterless call builds all of
    /// them, while Prefabs(false) only allocates an empty holder.
    /// </summary>
    class Prefabs
    {
        public GameObject spawners, cop, item, pickup, debris, itemWearOff, godmode, airstrike, oil, wreckingBall, beachBall, skidSmoke;
        public GameObject[] cars;
        public Material naMat, godMat;
        public Texture2D[] paints;
        public Prefabs(bool make = true)
        {
            // The early return is what lets the static field be initialised without building any
            // prefab.
            if (!make) return;
            spawners = Spawners();
            // One player car per CarNames entry, in the same order, so cars[i] is the prefab for
            // CarNames[i]; with 29 names that is indices 0 to 28.
            cars = CarNames.Select(PlayerCar).ToArray();
            cop = CopCar(null, Vector3.zero);
            item = Item();
            // Removed effects are one-shot: they disable themselves when stopped and are then
            // destroyed.
            pickup = Removed("Pickup");
            debris = CarDebris();
            itemWearOff = Removed("ItemWearOff");
            godmode = Removed("GodmodeParticle");
            // The airstrike particle runs 2 s; the other Removed effects keep the 1 s default.
            airstrike = Removed("AirstrikeParticle", 2f);
            oil = OilPrefab();
            wreckingBall = WreckingBall();
            // The beach ball stays on layer 0, so none of the layer ignore rules apply to it; it
            // gets a 1.5 radius sphere and a gravity body.
            beachBall = Prefab("BeachBall");
            Mesh(beachBall, "beachball");
            beachBall.AddComponent<SphereCollider>().radius = 1.5f;
            Body(beachBall);
            // Unlike the Removed effects, skid smoke is destroyed directly when its particles
            // stop.
            skidSmoke = Effect("SkidSmoke", 1f, ParticleSystemStopAction.Destroy);
            skidSmoke.AddComponent<SimpleFollower>();
            naMat = new Material("naMat");
            godMat = new Material("godMat");
            // Four 64 by 64 textures named after the paints, in the order blue, white, stripes,
            // rust.
            paints = new[] { "paint_blue", "paint_white", "paint_stripes", "paint_rust" }.Select(n => new Texture2D(64, 64) { name = n }).ToArray();
        }
    }

    // PortraitScale on a HUD text: smaller font (and size) in portrait
    static Text Scaled(Text t)
    {
        // PortraitScale gets both the Text and its RectTransform, so it can change the font and
        // the rectangle.
        PortraitScale ps = t.gameObject.AddComponent<PortraitScale>();
        ps.myText = t;
        ps.me = t.GetComponent<RectTransform>();
        return t;
    }

    static GameObject PlayerCar(string name)
    {
        // The root sits on the Player layer (9) and carries physics, while the mesh lives on a
        // child so CarCtrl can handle the body transform apart from the root; the art key
        // lowercases the name and turns spaces into underscores, so "HEAVY VAN" becomes
        // "heavy_van".
        GameObject car = Prefab(name, Player);
        Body(car);
        // Box lifts its center by half the height, so this 1.2 tall box has its center at 0.6 and
        // its bottom on the car's origin.
        Box(car, new Vector3(1.6f, 1.2f, 3.2f));
        GameObject body = Obj("carBody", car);
        Mesh(body, name.ToLowerInvariant().Replace(' ', '_'));
        car.AddComponent<CarCtrl>().carBody = body.transform;
        car.AddComponent<MyCollision>();
        car.AddComponent<PlayerDeath>();
        car.AddComponent<ScaleMe>();
        return car;
    }

    // the cop car: a prefab (parent null) or a child of a piece or of the spawners
    static GameObject CopCar(GameObject parent, Vector3 pos)
    {
        // With no parent, a prefab on the Cop layer (10); otherwise an ordinary child object
        // placed at pos, also on the Cop layer.
        GameObject cop = parent == null ? Prefab("Cop", Cop) : Obj("Cop", parent, pos, Cop);
        Body(cop);
        Box(cop, new Vector3(1.6f, 1.2f, 3.2f));
        // RandomPaint is given the renderer that Mesh returns, so it works on the police mesh.
        cop.AddComponent<RandomPaint>().rendi = Mesh(cop, "police");
        cop.AddComponent<CopAI>();
        cop.AddComponent<MyCollision>();
        return cop;
    }

    static GameObject Item()
    {
        // On the Pickup layer, which LayerMatrix lets touch only the player layers 9 and 17.
        GameObject item = Prefab("Item", Pickup);
        BonusArtefact ba = item.AddComponent<BonusArtefact>();
        ba.rendi = Mesh(item, "item");
        // The renderer is added before Blinky, which looks it up with GetComponent in its Awake.
        ba.blinker = item.AddComponent<Blinky>();
        SphereCollider sc = item.AddComponent<SphereCollider>();
        sc.radius = 1.5f;
        sc.isTrigger = true;
        return item;
    }

    static GameObject OilPrefab()
    {
        // On the Oil layer, which collides only with cops.
        GameObject oil = Prefab("Oil", Oil);
        Mesh(oil, "oil");
        Box(oil, new Vector3(3, 0.2f, 3));
        // A kinematic body without gravity: the puddle neither falls nor is pushed.
        Body(oil, false).isKinematic = true;
        Grower g = oil.AddComponent<Grower>();
        g.startscale = new Vector3(0.3f, 1, 0.3f);
        g.scaling = 1.5f;
        RemoveAnim ra = oil.AddComponent<RemoveAnim>();
        ra.destroy = true;
        ra.destroyDelay = 10f;
        return oil;
    }

    static GameObject WreckingBall()
    {
        // On the HitZone layer, which ignores the player, the godmode layer and other hit zones;
        // the 3x scale also applies to its child ball.
        GameObject wb = Prefab("WreckingBall", HitZone);
        wb.transform.localScale = Vector3.one * 3f;
        Moukari m = wb.AddComponent<Moukari>();
        m.myCollider = wb.AddComponent<SphereCollider>();
        m.lineRenderer = wb.AddComponent<LineRenderer>();
        // The chain line gets its own new material.
        m.lineRenderer.sharedMaterial = new Material("chain");
        GameObject rolling = Obj("Ball", wb);
        Mesh(rolling, "wreckingball");
        m.child = rolling.transform;
        return wb;
    }

    // spawners: the StagePooler with its pieces, and two more cops
    static GameObject Spawners()
    {
        // The spawners prefab holds the StagePooler and its piece lists, plus a SwatSpawner and
        // two loose cops.
        GameObject sp = Prefab("Spawners");
        StagePooler pooler = sp.AddComponent<StagePooler>();
        sp.AddComponent<SwatSpawner>();
        // The pooler starts with an empty list of taken grid points rather than null.
        pooler.takenGridPoints = new System.Collections.Generic.List<Vector2>();
        pooler.starterPiece = Piece("StarterPiece");
        pooler.starterPiece.GetComponent<StagePopulate>().starterPiece = true;
        pooler.variousPieces = BasicPieces();
        // Only even positions of the four basic pieces, Block (0) and Market (2), get an extra
        // cop.
        foreach (GameObject p in pooler.variousPieces.Where((p, i) => i % 2 == 0))
        {
            StagePopulate pop = p.GetComponent<StagePopulate>();
            // The cop is a child of the piece at (6, 0, -28), so it is part of each copy of that
            // piece.
            GameObject cop = CopCar(p, new Vector3(6, 0, -28));
            // Concat builds new arrays, so the shared empty arrays Piece starts with are never
            // written into.
            pop.altObjects = pop.altObjects.Concat(new[] { cop }).ToArray();
            pop.allChildren = pop.allChildren.Concat(new[] { cop }).ToArray();
        }

        GameObject gas = Piece("GasStation");
        // The runner's body is made kinematic right after creation, so physics does not move it.
        GameObject runner = Obj("Runner", gas, new Vector3(-6, 0, 20));
        Mesh(runner, "runner");
        Box(runner, new Vector3(0.6f, 1.8f, 0.6f));
        Runner r = runner.AddComponent<Runner>();
        r.rb = Body(runner);
        r.rb.isKinematic = true;
        GameObject block = Solid("Roadblock", gas, new Vector3(0, 0, 25), new Vector3(8, 1.2f, 1));
        block.AddComponent<RemoveIfAirstruck>();
        GameObject flame = Obj("GasFlame", gas, new Vector3(-18, 12, 18));
        Mesh(flame, "flame");
        flame.AddComponent<Grower>().randomize = true;
        // The gas station is the only uncommon piece.
        pooler.uncommonPieces = new[] { gas };

        GameObject cemetery = Unique("Cemetery", "CEMETERY");
        GameObject ufo = Unique("UfoZone", "UFO ZONE");
        GameObject checkpoint = Unique("Checkpoint", "CHECKPOINT");
        // The gate is on the Pickup layer and its box is a trigger, so only the player layers set
        // it off.
        GameObject gate = Obj("CheckpointGate", checkpoint, Vector3.zero, Pickup);
        Box(gate, new Vector3(10, 4, 2)).isTrigger = true;
        gate.AddComponent<CheckpointLights>().rendi = Mesh(gate, "checkpoint_lights");
        pooler.uniquePieces = new[] { cemetery, ufo, checkpoint };

        // These two cops are direct children of the spawners, outside every piece's StagePopulate
        // lists.
        CopCar(sp, new Vector3(-28, 0, -2));
        CopCar(sp, new Vector3(28, 0, -6));
        return sp;
    }

    /// <summary>
    /// Turns a plain piece into a special encounter with the given display id.
    /// </summary>
    static GameObject Unique(string name, string id)
    {
        GameObject p = Piece(name);
        StagePopulate sp = p.GetComponent<StagePopulate>();
        sp.specialEncounter = true;
        // Overwrites the uppercase default that Piece sets, so "UfoZone" shows as "UFO ZONE"
        // instead of "UFOZONE".
        sp.specialID = id;
        sp.waitForVisit = true;
        return p;
    }
}
