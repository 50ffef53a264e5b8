/*
 * Maps scene names to builder methods and makes every scene's objects, components and prefabs in
 * code, with blank materials and textures named after the art they stand for. Register must run
 * before a scene is loaded by name. LayerMatrix sets the physics rules that the layer constants
 * below serve. Builders compose the small helpers at the end: Obj and Prefab make objects, Mesh
 * and Box give art and colliders, Particles, Effect, Pooled and Removed make particle effects with
 * different stop behaviour, and Ui, Txt and Img make the menu widgets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The scenes as Unity's scene files would hold them: builders registered by name, with helpers to keep them short. Art is blank: names only.
public static partial class Scenes
{
    // layers (Unity's project settings): 9 player, 10 cops, 11 pickups, 12 props, 13 effects, 14 oil, 16 hit zone (laser, wrecking ball), 17 player godmode cheat
    public const int Player = 9, Cop = 10, Pickup = 11, Prop = 12, Fx = 13, Oil = 14, HitZone = 16, God = 17;

    /// <summary>
    /// Each entry pairs a scene name with its builder; "resolution" is an inline builder that makes
    /// just one object.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("resolution", () => Obj("ResolutionPreset").AddComponent<ResolutionPreset>());
        Engine.RegisterScene("splash", Splash);
        Engine.RegisterScene("game", Game);
        Engine.RegisterScene("selaamo", Selaamo);
    }

    // Layer collision matrix: only the player picks up items; effects touch nothing; oil only trips cops; the hit zone spares the player.
    static void LayerMatrix()
    {
        // Goes over all 32 layers (0 to 31); IgnoreLayerCollision works on layer pairs in both
        // directions, so one call covers both sides.
        for (int l = 0; l < 32; l++)
        {
            // The third argument is true for every layer except 9 and 17, so pickups ignore all
            // but the player and godmode cars.
            Physics.IgnoreLayerCollision(Pickup, l, l != Player && l != God);
            // The two-argument form always ignores, which also covers Fx against itself when l is
            // 13.
            Physics.IgnoreLayerCollision(Fx, l);
            // Oil ignores every layer except Cop (10), including itself.
            Physics.IgnoreLayerCollision(Oil, l, l != Cop);
        }
        // These come after the loop and touch only HitZone pairs, so none of the loop's settings
        // are undone.
        Physics.IgnoreLayerCollision(HitZone, Player);
        Physics.IgnoreLayerCollision(HitZone, God);
        Physics.IgnoreLayerCollision(HitZone, HitZone);
    }

    /// <summary>
    /// Builder for "splash": it makes the managers, fills the PoolManager with its effect prefabs,
    /// sets up the SoundManager clips and adds the rate panels.
    /// </summary>
    static void Splash()
    {
        Obj("GeneralManager").AddComponent<GeneralManager>();
        Obj("CarManager").AddComponent<CarManager>();
        PoolManager pm = Obj("PoolManager").AddComponent<PoolManager>();
        pm.explosion = Pooled("Explosion", 1.5f);
        pm.explosionLarge = Pooled("ExplosionLarge", 2f);
        pm.flash = Pooled("Flash", 0.5f);
        pm.bigFlash = Pooled("BigFlash", 0.8f);
        pm.ghostExplosion = Pooled("GhostExplosion", 1f);
        pm.burningFire = Pooled("BurningFire", 2f);
        pm.carDebris = CarDebris();
        // The laser is the one effect made on the HitZone layer instead of Fx, so it can hit cops
        // but not the player.
        GameObject laser = Effect("Laser", 4f, ParticleSystemStopAction.Destroy, HitZone);
        SetVelocity sv = laser.AddComponent<SetVelocity>();
        // No gravity for the laser's body; SetVelocity is given a force of 30 with limitVelo on.
        sv.rb = Body(laser, false);
        sv.force = 30;
        sv.limitVelo = true;
        Box(laser, new Vector3(1, 1, 3));
        pm.laser = laser;
        pm.amok = Effect("Amok", 3f, ParticleSystemStopAction.Destroy);
        pm.airstrike = Effect("Airstrike", 2f, ParticleSystemStopAction.Destroy);
        pm.godmodeParticle = Removed("GodmodeParticle");

        SoundManager sm = Obj("SoundManager").AddComponent<SoundManager>();
        sm.music = Obj("Music", sm.gameObject).AddComponent<AudioSource>();
        sm.sfx = Obj("Sfx", sm.gameObject).AddComponent<AudioSource>();
        // Both sources are kept from starting on their own, so the SoundManager decides what
        // plays.
        sm.music.playOnAwake = sm.sfx.playOnAwake = false;
        sm.click = new AudioClip("click");
        sm.honk = new AudioClip("honk");
        sm.explosion = new AudioClip("explosion");
        sm.special = new AudioClip("special");
        sm.menuMusic = new AudioClip("menu music");
        sm.tracks = new[] { new AudioClip("track 1"), new AudioClip("track 2"), new AudioClip("track 3") };
        // Eleven voice clips, each named "voice " followed by the item name, in the order listed.
        sm.itemNames = new[] { "giant", "airstrike", "freeze", "drone", "shrink", "wrecking ball", "bomb", "oil", "slowmo", "laser", "amok" }.Select(n => new AudioClip("voice " + n)).ToArray();
        Obj("MainosManager").AddComponent<MainosManager>();
        Obj("GPManager").AddComponent<GPManager>();

        GameObject canvas = Obj("Canvas");
        RatePanels rp = Obj("RatePanels", canvas).AddComponent<RatePanels>();
        // "game" is the name Register gives the Game builder.
        rp.whereTo = "game";
        // The landscape panel uses size 40 and the portrait panel 22; RatePanel halves that for
        // the agreement line.
        rp.landscape = RatePanel("Landscape", rp.gameObject, 40);
        rp.portrait = RatePanel("Portrait", rp.gameObject, 22);
    }

    // the car wreck: a pooled effect whose bits fly off (PushAndTurn)
    static GameObject CarDebris()
    {
        // Pooled, so the wreck disables itself when its 2 s run ends.
        GameObject debris = Pooled("CarDebris", 2f);
        for (int i = 0; i < 4; i++)
        {
            // Each bit starts 1 m above the wreck's origin on the Fx layer.
            GameObject bit = Obj("Debris" + i, debris, Vector3.up, Fx);
            Mesh(bit, "debris");
            PushAndTurn pt = bit.AddComponent<PushAndTurn>();
            pt.rb = Body(bit);
            pt.randomize = true;
            pt.forceMode = ForceMode.VelocityChange;
            // i picks the signs: i = 0 gives (1, 2, 1), 1 gives (-1, 2, 1), 2 gives (1, 2, -1), 3
            // gives (-1, 2, -1), so the four bits go up toward four different diagonals.
            pt.pushDir = new Vector3(i % 2 == 0 ? 1 : -1, 2, i < 2 ? 1 : -1);
            pt.pushPower = 4f;
            pt.turnPower = 6f;
        }
        return debris;
    }

    // The piece browser. The pieces' StagePopulate (which Selaamo destroys) reports to StagePooler.current when disabled: an idle one.
    static void Selaamo()
    {
        // The GameObject is deactivated before the StagePooler is added to it.
        GameObject pooler = Obj("StagePooler");
        pooler.SetActive(false);
        StagePooler.current = pooler.AddComponent<StagePooler>();
        // Given an empty list, as Spawners does, rather than left null.
        StagePooler.current.takenGridPoints = new List<Vector2>();
        // The browser gets the same four basic pieces the game uses.
        Obj("Selaamo").AddComponent<Selaamo>().variousPieces = BasicPieces();
    }

    static GameObject RatePanel(string name, GameObject parent, int size)
    {
        GameObject panel = Obj(name + "Panel", parent);
        // Integer division: size 40 gives 20 and 22 gives 11.
        Txt(name + "Agreement", panel, "BY PLAYING YOU ACCEPT THE TERMS OF USE AND THE PRIVACY POLICY", size / 2);
        Txt(name + "Accept", panel, "ACCEPT", size);
        Txt(name + "Rate", panel, "ENJOYING PAKO FOREVER? RATE IT!", size);
        Txt(name + "NotNow", panel, "NOT NOW", size);
        return panel;
    }

    // The basic town pieces: a crossroads with a building in each corner, parked cars and trees (altObjects), a statue that shows after 45 s
    // (specialObjects), a crate that gives an item, cones (RemoveAnim props), an explosive barrel and a growing puddle.
    static GameObject[] BasicPieces()
    {
        // Builds four pieces; i shifts the parked car, tree, crate and cones so that no two pieces
        // are laid out alike.
        var pieces = new List<GameObject>();
        string[] names = { "Block", "Plaza", "Market", "Park" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject p = Piece(names[i]);
            // Parked car z = 6 + 3i (6, 9, 12, 15) and tree z = -6 - 3i (-6 to -15), on opposite
            // sides of the crossroads.
            GameObject[] alt = { Solid("ParkedCar", p, new Vector3(-8, 0, 6 + i * 3), new Vector3(2, 1.5f, 4)), Solid("Tree", p, new Vector3(8, 0, -6 - i * 3), new Vector3(1, 4, 1)) };
            // On the Pickup layer so only the player layers trigger it; z = -14 + 4i gives -14,
            // -10, -6 and -2.
            GameObject crate = Obj("Crate", p, new Vector3(-5, 0, -14 + i * 4), Pickup);
            Box(crate, new Vector3(0.6f, 1, 0.6f)).isTrigger = true; // small: the item comes 0.45 s later, 8 m away from a car at full speed
            ReplaceWithItem rwi = crate.AddComponent<ReplaceWithItem>();
            rwi.replaceable = Obj("CrateMesh", crate);
            Mesh(rwi.replaceable, "crate");
            rwi.mySFX = crate.AddComponent<AudioSource>();
            rwi.mySFX.playOnAwake = false;
            // The crate counts among the props, so it goes into allChildren with the cones and the
            // barrel.
            var props = new List<GameObject> { crate, RemovableProp("Cone", p, new Vector3(4, 0, 14 - i * 2), false), RemovableProp("Cone", p, new Vector3(5, 0, 16 - i * 2), false), RemovableProp("Barrel", p, new Vector3(-4, 0, 10), true) };
            GameObject puddle = Obj("Puddle", p, new Vector3(0, 0, -20));
            Mesh(puddle, "puddle");
            Grower g = puddle.AddComponent<Grower>();
            g.startscale = new Vector3(0.2f, 1, 0.2f);
            g.randomize = true;
            // The statue is kept only in specialObjects; it is not added to allChildren.
            GameObject statue = Solid("Statue", p, new Vector3(-18, 0, -6), new Vector3(2, 5, 2));
            StagePopulate sp = p.GetComponent<StagePopulate>();
            sp.altObjects = alt;
            sp.specialObjects = new[] { statue };
            // allChildren is the props followed by the two alt objects; the puddle and the statue
            // are left out.
            sp.allChildren = props.Concat(alt).ToArray();
            pieces.Add(p);
        }
        return pieces.ToArray();
    }

    // A town piece prefab: StagePopulate, the ground and four buildings.
    static GameObject Piece(string name)
    {
        // Engine.Prefab is called directly here, so the root stays on layer 0.
        GameObject p = Engine.Prefab(name);
        p.SetActive(false); // saved inactive: StagePooler and Selaamo activate the copies they place
        StagePopulate sp = p.AddComponent<StagePopulate>();
        // The default id is the uppercase name, e.g. "Block" gives "BLOCK"; Unique replaces it.
        sp.specialID = name.ToUpperInvariant();
        // All three fields start as the same zero-length array; callers replace them with new
        // arrays rather than writing into them.
        sp.allChildren = sp.altObjects = sp.specialObjects = new GameObject[0];
        Mesh(Obj("Ground", p), "asphalt");
        for (int i = 0; i < 4; i++)
            Solid("Building" + i, p, new Vector3(i % 2 == 0 ? 22 : -22, 0, i < 2 ? 22 : -22), new Vector3(20, 12, 20));
        return p;
    }

    static GameObject RemovableProp(string name, GameObject parent, Vector3 pos, bool bomb)
    {
        // On the Prop layer (12); the lowercase name is also the art key.
        GameObject prop = Obj(name, parent, pos, Prop);
        Mesh(prop, name.ToLowerInvariant());
        // A bomb (the barrel) gets the bigger 1.2 by 1.6 by 1.2 box; cones get 0.6 by 1 by 0.6.
        Box(prop, bomb ? new Vector3(1.2f, 1.6f, 1.2f) : new Vector3(0.6f, 1, 0.6f));
        Body(prop);
        prop.AddComponent<RemoveAnim>().delayedExplosion = bomb;
        return prop;
    }

    // ---- helpers ----

    static GameObject Obj(string name, GameObject parent = null, Vector3 pos = default, int layer = 0)
    {
        // Set the layer on this object only; children made later get the layer passed for them.
        var go = new GameObject(name);
        go.layer = layer;
        // worldPositionStays is false, so pos below is taken in the parent's local space.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = pos;
        return go;
    }

    static GameObject Prefab(string name, int layer = 0)
    {
        GameObject go = Engine.Prefab(name);
        go.layer = layer;
        return go;
    }

    static Renderer Mesh(GameObject go, string material)
    {
        // Each call makes a new Material named after the art key and returns it as a plain
        // Renderer.
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(material);
        return r;
    }

    static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = size;
        // The center is raised by half the height so the box rests on the origin: size y 4 puts
        // the center at 2.
        b.center = Vector3.up * (size.y / 2);
        return b;
    }

    static Rigidbody Body(GameObject go, bool gravity = true)
    {
        Rigidbody rb = go.AddComponent<Rigidbody>();
        // Gravity defaults to on; the laser and oil pass false.
        rb.useGravity = gravity;
        return rb;
    }

    // a static obstacle (cops crash into it)
    static GameObject Solid(string name, GameObject parent, Vector3 pos, Vector3 size)
    {
        GameObject go = Obj(name, parent, pos);
        Mesh(go, name.ToLowerInvariant());
        Box(go, size);
        return go;
    }

    static ParticleSystem Particles(GameObject go, float duration, ParticleSystemStopAction stop)
    {
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps.main;
        // The system does not loop, so it stops after duration and then applies the given stop
        // action.
        main.loop = false;
        main.duration = duration;
        main.stopAction = stop;
        return ps;
    }

    static GameObject Effect(string name, float duration, ParticleSystemStopAction stop, int layer = Fx)
    {
        // Effects default to the Fx layer, which collides with nothing.
        GameObject go = Prefab(name, layer);
        Particles(go, duration, stop);
        return go;
    }

    // a pooled effect: plays when activated, stops to Disable (back to the pool)
    static GameObject Pooled(string name, float duration)
    {
        GameObject go = Effect(name, duration, ParticleSystemStopAction.Disable);
        // PooledParticleHelper is pointed at the ParticleSystem that Effect just added.
        go.AddComponent<PooledParticleHelper>().myParticles = go.GetComponent<ParticleSystem>();
        return go;
    }

    // a one-shot effect that is destroyed when it stops (Disable, then RemoveOnDisable)
    static GameObject Removed(string name, float duration = 1f)
    {
        GameObject go = Effect(name, duration, ParticleSystemStopAction.Disable);
        go.AddComponent<RemoveOnDisable>();
        return go;
    }

    static GameObject Ui(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        // Every widget gets a 128 by 48 rectangle.
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(128, 48);
        return go;
    }

    static Text Txt(string name, GameObject parent, string text, int size = 28)
    {
        // Font size defaults to 28 unless a size is given.
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        t.fontSize = size;
        return t;
    }

    static Image Img(string name, GameObject parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }
}
