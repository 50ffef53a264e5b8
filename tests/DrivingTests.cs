/*
 * Drives the game through typed commands to check the car menu, steering, handbrake, turbo,
 * odometer and car presets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Car menu, driving and the car presets.
public class DrivingTests : GameTest
{
    static CarManager CM => CarManager.Instance;

    [Fact]
    public void CarMenuSwapsCarsAndStartsOnlyWithAnUnlockedOne()
    {
        Boot();
        GameManager gm = GameManager.Instance;
        // Submit opens the car menu, and the spec text's newlines appear as " | ".
        string s = Run("frames 1 Submit");
        Assert.Contains("SELECT YOUR CAR", s);
        Assert.Contains("Text CarSpecs: OG |  | GAMES PLAYED: 0 | TIME RECORD: 00:00.00", s);
        s = Run("click GameManager.BrowseCars 1");
        Assert.Contains("car=MUSCLE (locked)", s);
        Assert.Contains("Text CarSpecs: MUSCLE |  | LOCKED |  | SURVIVE 20 SECONDS |  | CURRENT STATUS | BEST TIME: 0 SECONDS", s);
        Assert.Equal(12.9f, CM.speed);
        // Every renderer of a locked car uses naMat.
        Assert.All(gm.player.GetComponentsInChildren<Renderer>(), r => Assert.Same(gm.naMat, r.sharedMaterial));

        // Done on a locked car keeps the menu open and only honks and puffs smoke.
        s = Run("click GameManager.CarSelectionDone");
        Assert.Contains("SELECT YOUR CAR", s);
        Assert.False(gm.isGameStarted());
        Assert.Equal("honk", SoundManager.Instance.sfx.clip.name);
        Assert.True(Find<ClickSmoke>().myParticles.isPlaying);

        Assert.Contains("car=OG", Run("click GameManager.BrowseCars -1"));
        s = Run("click GameManager.CarSelectionDone", "frames 30");
        Assert.True(gm.isGameStarted());
        // Thirty frames make the half second on the timer.
        Assert.Contains("Text TopLeft: 00:00.5", s);
        Assert.Contains("| DIST ", s);
        Assert.Contains("| CARS 0", s);
        Assert.DoesNotContain("SELECT YOUR CAR", s);
    }

    [Fact]
    public void SteeringHandbrakeTurboAndOdometer()
    {
        Boot(firstBootDone: true);
        Transform car = GameManager.Instance.player;
        Run("frames 30");
        Assert.Equal(0f, car.position.x, 3);
        Assert.True(car.position.z > 5);

        // D and the right half of the screen turn right, A and the left half left; nothing held keeps the heading
        foreach (var (cmd, dir) in new[] { ("frames 20 D", 1), ("frames 20", 0), ("frames 20 A", -1), ("touch 20 1000", 1), ("touch 20 100", -1) })
        {
            Run("frames 2");
            float before = car.eulerAngles.y;
            Run(cmd);
            // This wraps the yaw change into -180..180: 350° to 10° gives (10-350+540)%360-180 =
            // 20.
            float turned = (car.eulerAngles.y - before + 540f) % 360f - 180f;
            // Driving straight must turn less than 0.01°; the other cases must turn more than 5°
            // the expected way.
            Assert.True(dir == 0 ? Mathf.Abs(turned) < 0.01f : turned * dir > 5, cmd + ": turned " + turned);
        }

        Run("frames 30 Handbrake");
        // Held for 30 frames, the handbrake drops grip below 0.9 and speed below OG's preset of
        // 11.3.
        Assert.True(CM.frictionModifier < 0.9f && CM.speed < 11.2f, "drift: grip " + CM.frictionModifier + " speed " + CM.speed);
        Run("frames 120");
        // After 120 free frames, grip and speed are back.
        Assert.True(CM.frictionModifier > 0.99f && CM.speed > 11.25f, "grip back: " + CM.frictionModifier + " speed " + CM.speed);

        // click reaches CarCtrl because it is in Commands' whitelist.
        Run("click CarCtrl.Boost");
        Assert.True(CM.turbo > 1.2f);
        Run("frames 20");
        Assert.Equal(1f, CM.turbo);

        Vector3 end = car.position;
        // The odometer stays 0 while driving and is written when the car goes inactive.
        Assert.Equal(0, GeneralManager.Instance.cars["OG"].odometer);
        car.gameObject.SetActive(false);
        int odo = GeneralManager.Instance.cars["OG"].odometer;
        // The distance driven is at least the end point's ground-plane distance from the origin,
        // where the car started at x 0.
        Assert.True(odo >= new Vector2(end.x, end.z).magnitude && odo < 200, "odometer " + odo);
    }

    [Fact]
    public void PresetsSetEachCarsSpeedCopSpeedAndSpecialRate()
    {
        Boot(firstBootDone: true);
        GameManager gm = GameManager.Instance;
        // id: speed, cop start speed, special tile rate; 16+ reuse presets, unknown ids fall back to OG
        foreach (var (id, speed, cop, rate) in new[] { (0, 11.3f, 11.31f, 17), (1, 12.9f, 13f, 17), (2, 10f, 9.32f, 12), (11, 10.6f, 10f, 10),
            (17, 10f, -1f, 14), (40, 11.3f, 11.31f, 20) })
        {
            CM.Preset(id);
            Assert.Equal(speed, CM.speed);
            if (cop > 0) Assert.Equal(cop, gm.getEnemyInitSpeed());
            Assert.Equal(rate, CM.specialTileRate);
        }
        Assert.False(CM.isSpecialAvailable());
        // Developer mode makes Preset(0) give a special tile rate of 2.
        CM.EnterDeveloperMode();
        CM.Preset(0);
        Assert.Equal(2, CM.specialTileRate);
    }
}
