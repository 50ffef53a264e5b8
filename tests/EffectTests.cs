/*
 * Drives a booted game through the console harness and checks visual effects: a bomb's camera
 * shake and its effect on props, cop paint, wreck debris, one-shot effects that delete themselves,
 * and the Grower, Runner and SimpleFollower behaviours. Each test starts with Game(), which boots
 * past the first start and holds G for one frame. Time then moves only through Run("frames ..."),
 * so each assertion lands at a known frame count after the event that caused it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
    static GameManager GM => GameManager.Instance;
    static Transform P => GM.getPlayerTransform();
    /// <summary>
    /// Returns the first active object whose name starts with n, or null; callers dereference it at
    /// once, so an object with that prefix has to be active at that frame.
    /// </summary>
    static GameObject Live(string n) => Engine.SceneObjects.FirstOrDefault(g => g.name.StartsWith(n) && g.activeInHierarchy);
    /// <summary>
    /// Checks membership in Engine.SceneObjects rather than activeSelf, so it tells destroyed
    /// objects apart from ones that are only switched off.
    /// </summary>
    static bool Gone(GameObject g) => !Engine.SceneObjects.Contains(g);

    static void Game()
    {
        Boot(true);
        Run("frames 1 G");
    }

    [Fact]
    public void ABombNearThePlayerShakesTheCameraAndPropsBlinkAwayOrBurnAndExplode()
    {
        Game();
        GameObject cone = Live("Cone"), barrel = Live("Barrel");
        // Cone at 5 units and barrel at 10 units from the player: the cone later blinks and
        // disappears on its own, while the barrel lasts until a cop comes near it.
        cone.transform.position = P.position + Vector3.right * 5;
        barrel.transform.position = P.position + Vector3.right * 10;
        Transform cam = GM.mainCam.transform;
        Vector3 camAt = cam.localPosition;
        Renderer r = cone.GetComponent<Renderer>();

        // N for one frame, then one more frame, so the large explosion has spawned and started its
        // particles before the checks.
        Run("frames 1 N", "frames 1");
        GameObject boom = Live("ExplosionLarge");
        Assert.NotEqual(camAt, cam.localPosition);
        Assert.True(boom.GetComponent<ParticleSystem>().isPlaying);
        Assert.NotNull(Live("BurningFire"));
        bool off = false;
        // Sampling 20 single frames catches the cone's renderer off at least once during its
        // blink, while both props are still active.
        for (int i = 0; i < 20; i++) { Run("frames 1"); off |= !r.enabled; }
        Assert.True(off && cone.activeSelf && barrel.activeSelf);
        // By 22 frames after N the camera is back at its start position, so the shake is over.
        Assert.Equal(camAt, cam.localPosition);
        Run("frames 50");
        Assert.False(cone.activeSelf);
        GameObject cop = GM.activeEnemies[0];
        // With the cop 8 units from the burning barrel, 25 frames are enough for both to be
        // switched off, and the camera does not shake again.
        cop.transform.position = barrel.transform.position - Vector3.right * 8;
        Run("frames 25");
        Assert.False(barrel.activeSelf);
        Assert.False(cop.activeSelf);
        Assert.Equal(camAt, cam.localPosition);
        Run("frames 30");
        // 127 frames after N the explosion object is inactive; it is still in the scene, so the
        // check uses activeSelf and not Gone.
        Assert.False(boom.activeSelf);
    }

    [Fact]
    public void CopsArePaintedTheirWrecksFlingDebrisAndOneShotEffectsRemoveThemselves()
    {
        Game();
        // Every cop's texture must be one of GM.maalit.
        Assert.All(GM.activeEnemies, c => Assert.Contains(c.GetComponent<Renderer>().material.mainTexture, GM.maalit));
        // J plus one frame spawns CarDebris; each piece must move faster than 1 and none may carry
        // PushAndTurn.
        Run("frames 1 J", "frames 1");
        GameObject debris = Live("CarDebris");
        Assert.All(debris.GetComponentsInChildren<Rigidbody>(), b => Assert.True(b.velocity.magnitude > 1));
        Assert.Empty(debris.GetComponentsInChildren<PushAndTurn>());

        GM.MedkitPicked(P.position);
        GameObject pickup = Live("Pickup"), god = Live("GodmodeParticle");
        Run("frames 50");
        // Pickup and GodmodeParticle are still in the scene 50 frames after the medkit and have
        // been destroyed by frame 65.
        Assert.False(Gone(pickup) || Gone(god));
        Run("frames 15");
        Assert.True(Gone(pickup) && Gone(god));
    }

    [Fact]
    public void GrowerGrowsRunnerRunsAtThePlayerAndSimpleFollowerKeepsToItsTargetForAMoment()
    {
        Game();
        Transform puddle = Live("Puddle").transform;
        float x = puddle.localScale.x;
        GameObject gas = Engine.SceneObjects.First(g => g.name.StartsWith("GasStation"));
        gas.transform.position = P.position + P.forward * 40;
        gas.SetActive(true);
        Transform runner = Live("Runner").transform;
        Vector3 from = runner.position, to = (P.position - from).normalized;
        Run("frames 30");
        // In 30 frames the puddle's x scale must grow by more than 20 percent.
        Assert.True(puddle.localScale.x > x * 1.2f);
        // The runner's progress is measured along its starting direction toward the player, so
        // sideways movement does not count.
        Assert.True(Vector3.Dot(runner.position - from, to) > 2.5f);

        Transform smoke = ((Transform)Object.Instantiate(GM.skidSmokePrefab)).transform;
        smoke.GetComponent<SimpleFollower>().SetTarget(P);
        Run("frames 40");
        // After 40 frames the smoke sits exactly on the player; 30 frames later it is more than 5
        // units off, so it follows only for a limited time.
        Assert.Equal(P.position, smoke.position);
        Run("frames 30");
        Assert.True((P.position - smoke.position).magnitude > 5);

        smoke = ((Transform)Object.Instantiate(GM.skidSmokePrefab)).transform;
        smoke.GetComponent<SimpleFollower>().SetTarget(P);
        Run("frames 1");
        // Here the player jumps 10 units one frame after the second smoke is set to follow it, and
        // 5 frames later the smoke is still more than 9 units away.
        P.position += Vector3.right * 10;
        Run("frames 5");
        Assert.True((P.position - smoke.position).magnitude > 9);
    }
}
