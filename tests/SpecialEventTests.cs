/*
 * Tests event-driven unlocks and set pieces: the Pakocalypse light and its HEAVY VAN unlock, the
 * counters behind the RV, SUV and SNOWCAT unlocks, the PlayerPrefs counts for snowmen and medkits,
 * and checkpoint lights that blink and then destroy a nearby cop. Events are fired either by
 * calling GameManager methods directly or with a click command, and time is moved on with frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialEventTests : CopTest
{
    static bool Unlocked(string car) => GeneralManager.Instance.isUnlocked(car);

    [Fact]
    public void PakocalypseTurnsTheLightAndUnlocksHeavyVanWhenThePlayerLives()
    {
        Boot(true);
        Run("frames 1 G");
        Light light = Find<PakocalypseLight>().myLight;
        Color c = light.color;
        Run("click GameManager.PerformPakocalypse 2");
        // PerformPakocalypse 2 raises the light to intensity 6 in pakocalypseColor.
        Assert.Equal(6f, light.intensity);
        Assert.Equal(Find<PakocalypseLight>().pakocalypseColor, light.color);
        Assert.False(Unlocked("HEAVY VAN"));
        string s = Run("frames 120");
        Assert.Equal(2f, light.intensity);
        Assert.Equal(c, light.color);
        // After 120 frames the light is back to intensity 2 and its first color, and HEAVY VAN is
        // unlocked and announced.
        Assert.True(Unlocked("HEAVY VAN"));
        Assert.Contains("ItemNameTitle: HEAVY VAN UNLOCKED", s);
    }

    // GhostBirth: 6 after CEMETERY; UfoCrash: 2 after UFO ZONE; IcicleSurvived: 10; counts only in a game not over; the same
    // for SnowmanHit's PlayerPrefs count; MedkitPicked's count; a Pakocalypse ending after the player is busted unlocks nothing.
    [Fact]
    public void UnlockCountersNeedTheirCountAndVisit()
    {
        Boot(true);
        Run("frames 1 G");
        for (int i = 0; i < 6; i++) GM.GhostBirth();
        // Six births before the cemetery visit do not unlock RV; one more birth after the visit
        // does.
        Assert.False(Unlocked("RV"));
        GM.SpecialEncounter("CEMETERY");
        GM.GhostBirth();
        Assert.True(Unlocked("RV"));

        GM.SpecialEncounter("UFO ZONE");
        GM.UfoCrash();
        Assert.False(Unlocked("SUV"));
        // After the UFO ZONE visit, the second crash unlocks SUV.
        GM.UfoCrash();
        Assert.True(Unlocked("SUV"));

        for (int i = 0; i < 9; i++) GM.IcicleSurvived();
        // Nine icicles are not enough; the tenth unlocks SNOWCAT.
        Assert.False(Unlocked("SNOWCAT"));
        GM.IcicleSurvived();
        Assert.True(Unlocked("SNOWCAT"));

        GM.SnowmanHit();
        GM.MedkitPicked(P.position);
        Assert.Equal(1, PlayerPrefs.GetInt("SnowmanCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("MedkitsFound"));

        GM.PerformPakocalypse(1);
        Run("frames 1 G");
        P.gameObject.SetActive(false);
        GM.SnowmanHit();
        Run("frames 70");
        Assert.True(GM.isGameOver());
        Assert.False(Unlocked("HEAVY VAN"));
        // With the player's car off and the game over after 70 frames, the Pakocalypse unlocks
        // nothing and the snowman hit is not added to SnowmanCount.
        Assert.Equal(1, PlayerPrefs.GetInt("SnowmanCount"));
    }

    [Fact]
    public void CheckpointLightsBlinkAndSetOffABombWhenThePlayerDrivesThrough()
    {
        Boot(true);
        Run("frames 1 G", "frames 60", "frames 1 G");
        CheckpointLights cl = Engine.SceneObjects.Select(g => g.GetComponent<CheckpointLights>()).First(c => c != null);
        GameObject piece = cl.transform.parent.gameObject;
        // The checkpoint piece is placed 12 units ahead, facing the same way as the player, so the
        // drive takes the player through it.
        piece.transform.position = P.position + P.forward * 12;
        piece.transform.rotation = P.rotation;
        piece.SetActive(true);
        Clear();
        GameObject cop = Cop(cl.transform.position + P.right * 7);
        // The cop's AI is off so it stays 7 units to the side of the lights.
        cop.GetComponent<CopAI>().enabled = false;
        Material orig = cl.rendi.material;
        bool blinked = false;
        // Waits up to 40 frames for the lights to switch to the god material.
        for (int i = 0; i < 40 && !blinked; i++) { Run("frames 1"); blinked = cl.rendi.material == GM.getGodMat(); }
        Assert.True(blinked);
        Assert.True(cop.activeSelf);
        Run("frames 37");
        // The cop survives the blink, is gone within 37 more frames, and by then the material is
        // restored and the player's car is unharmed.
        Assert.False(cop.activeSelf);
        Assert.Equal(orig, cl.rendi.material);
        Assert.True(P.gameObject.activeSelf);
    }
}
