/*
 * Exercises power-up items: crates that turn into items, the spawn rules and blinking of items
 * left alone, UseItem's honk and double tap, the reward menu's item browser, and what each item
 * does to cops, the player, the camera and time. Game() sets TutorialCount to 5 before booting;
 * StartWith goes in through the reward menu by setting UseReward and clicking BrowseItems until
 * the chosen name matches, and Fire adds one UseItem frame after that. Tests that check several
 * items call Engine.Reset between sections, so each item starts from a fresh scene within one
 * test. Crashes reads the cop count back from the HUD text.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerUpTests : GameTest
{
    static GameManager GM => GameManager.Instance;
    static Transform P => GM.getPlayerTransform();
    /// <summary>
    /// Takes the first object with a BonusArtefact, active or not, so the tests can see it switched
    /// off.
    /// </summary>
    static GameObject Item => Engine.SceneObjects.First(g => g.GetComponent<BonusArtefact>() != null);
    /// <summary>
    /// Takes the last active match in scene order.
    /// </summary>
    static GameObject Named(string n) => Engine.SceneObjects.LastOrDefault(g => g.name.StartsWith(n) && g.activeInHierarchy);

    // A game on its way, the player's car out of the cops' reach (the G key) unless a test needs them.
    static void Game(bool god = true)
    {
        PlayerPrefs.SetInt("TutorialCount", 5);
        Boot(true);
        if (god) Run("frames 1 G");
    }

    // The reward menu's way in: browse to the item, start a game holding it.
    static string StartWith(string item)
    {
        PlayerPrefs.SetInt("UseReward", 1);
        Game(false);
        // At most 12 clicks; if the name is not reached by then, the assertion below fails.
        for (int i = 0; i < 12 && GM.chosenItemNameText.text != item; i++) Run("click GameManager.BrowseItems 1");
        Assert.Equal(item, GM.chosenItemNameText.text);
        // Returns the output two frames after the game starts holding the item.
        return Run("click GameManager.StartWithItem", "frames 2");
    }

    // a cop put on the player's car: they touch in the next frame
    static GameObject Ram(GameObject cop)
    {
        cop.transform.position = P.position;
        return cop;
    }

    [Fact]
    public void DrivingIntoACrateGivesAnItemThatIsPickedUpAndFired()
    {
        Game(false);
        // 90 frames into the game, a crate is moved 4 units ahead of the player.
        Run("frames 90");
        GameObject crate = Engine.SceneObjects.First(g => g.activeInHierarchy && g.GetComponent<ReplaceWithItem>() != null);
        crate.transform.position = P.position + P.forward * 4;
        Run("frames 8");
        // Within 8 frames the crate's replaceable part is hidden; 28 frames later the crate is
        // gone and an item is active.
        Assert.False(crate.GetComponent<ReplaceWithItem>().replaceable.activeSelf);
        Run("frames 28");
        Assert.False(crate.activeSelf);
        Assert.True(Item.activeSelf, "an item 0.45 s after the crate");
        string s = Run("frames 45");
        // 45 frames later the item has been driven over: its name is shown along with the POWER-UP
        // notice.
        Assert.Contains("ItemNameTitle: " + GM.itemPickedName.text, s);
        Assert.Contains("*POWER-UP AVAILABLE*", s);
        s = Run("frames 1 UseItem", "frames 1");
        // UseItem plus one frame spends the item and clears the notice.
        Assert.False(GM.isItemPicked());
        Assert.DoesNotContain("POWER-UP", s);
    }

    [Fact]
    public void ItemsSpawnAwayFromThePlayerAtMostOnceIn5SecondsAndBlinkOutWhenLeftAlone()
    {
        Game();
        GM.SpawnItem(P.position + Vector3.right * 7.9f);
        // A spawn 7.9 units from the player is refused, while one 150 units behind is accepted.
        Assert.False(Item.activeSelf);
        GM.SpawnItem(P.position - P.forward * 150);
        Assert.True(Item.activeSelf);
        Blinky blinky = Item.GetComponent<Blinky>();
        Renderer r = Item.GetComponent<Renderer>();
        // For 234 frames the item shows steadily with Blinky off; within the next 12 frames Blinky
        // turns on and hides the renderer at least once.
        Run("frames 234");
        Assert.False(blinky.enabled);
        Assert.True(r.enabled);
        bool seenOff = false;
        for (int i = 0; i < 12; i++) { Run("frames 1"); seenOff |= !r.enabled; }
        Assert.True(blinky.enabled && seenOff);
        Run("frames 108");
        Assert.True(Item.activeSelf);
        Run("frames 8");
        // It is still active at frame 354 and gone by frame 362, with its renderer left enabled
        // and nothing picked up.
        Assert.False(Item.activeSelf);
        Assert.True(r.enabled);
        Assert.False(GM.isItemPicked());

        GM.SpawnItem(P.position - P.forward * 150);
        // The item is switched off at once, so the wait below counts from this spawn and not from
        // when the item vanished: 290 frames later a spawn is still refused, and 302 frames later
        // one is accepted.
        Item.SetActive(false);
        Run("frames 290");
        GM.SpawnItem(P.position - P.forward * 150);
        Assert.False(Item.activeSelf);
        Run("frames 12");
        GM.SpawnItem(P.position - P.forward * 150);
        Assert.True(Item.activeSelf);
    }

    [Fact]
    public void UseItemWithNothingPickedHonksAndADoubleTapFiresTheItem()
    {
        Game();
        // UseItem with nothing held plays the honk clip.
        Run("frames 1 UseItem");
        Assert.Equal("honk", SoundManager.Instance.sfx.clip.name);
        Assert.True(SoundManager.Instance.sfx.isPlaying);

        Engine.Reset();
        StartWith("slowmo");
        // Two touches 4 frames apart count as a double tap and fire the held slowmo.
        Run("touch 1 100", "frames 3", "touch 1 100", "frames 1");
        Assert.False(GM.isItemPicked());
        Assert.Equal("voice slowmo", SoundManager.Instance.sfx.clip.name);
    }

    [Fact]
    public void BrowseItemsWrapsAndStartWithItemStartsAGameHoldingTheChosenOne()
    {
        PlayerPrefs.SetInt("UseReward", 1);
        string s = Boot(true);
        Assert.Contains("RewardTitle", s);
        Assert.Equal(0f, Time.timeScale);
        // Browsing back from the first item reaches a different one, and browsing forward again
        // changes the name, so the list wraps; a second step back returns to that same item.
        Run("click GameManager.BrowseItems -1");
        string last = GM.chosenItemNameText.text;
        Run("click GameManager.BrowseItems 1");
        Assert.NotEqual(last, GM.chosenItemNameText.text);
        s = Run("click GameManager.BrowseItems -1", "click GameManager.StartWithItem", "frames 1");
        Assert.Equal(last, GM.chosenItemNameText.text);
        Assert.Contains("ItemPickedName: " + last, s);
        Assert.Contains("*POWER-UP AVAILABLE*", s);
        Assert.True(GM.isGameStarted() && GM.isItemPicked());
        // StartWithItem starts the game holding the chosen item and sets the clock running again.
        Assert.Equal(1f, Time.timeScale);
    }

    static string Fire(string item) { StartWith(item); return Run("frames 1 UseItem", "frames 1"); }
    /// <summary>
    /// Takes the text between "CARS " and the next '&lt;' in the HUD; for "CARS 3&lt;..." it
    /// returns 3.
    /// </summary>
    static int Crashes => int.Parse(GM.topLeft.text.Split("CARS ")[1].Split('<')[0]);

    [Fact]
    public void GiantAndAmokSpareTheCarKillCopsOnContactAndWearOffWithTheDurationBar()
    {
        Fire("giant");
        // Giant doubles the player's scale to 2.6; a rammed cop dies and the player's car
        // survives.
        Assert.Equal(Vector3.one * 2.6f, P.localScale);
        GameObject cop = Ram(GM.activeEnemies[0]);
        Run("frames 60");
        Assert.False(cop.activeSelf);
        Assert.True(P.gameObject.activeSelf);
        float bar = GM.itemBar.localScale.x;
        // After 60 frames the duration bar is between 0.7 and 0.85 of its width, and it shrinks
        // further over the next 200 frames.
        Assert.True(bar > 0.7f && bar < 0.85f && GM.itemBar.GetComponent<UnityEngine.UI.Image>().enabled, "bar " + bar);
        Run("frames 200");
        Assert.True(GM.itemBar.localScale.x < bar);
        Assert.Null(Named("ItemWearOff"));
        Run("frames 20");
        Assert.Equal(Vector3.one, P.localScale);
        Assert.False(GM.itemBar.GetComponent<UnityEngine.UI.Image>().enabled);
        // By 280 frames the scale is back to one, the bar is hidden and ItemWearOff has appeared,
        // which it had not done at 260.
        Assert.NotNull(Named("ItemWearOff"));

        Engine.Reset();
        Fire("amok");
        Assert.True(GM.isAmok());
        cop = Ram(GM.activeEnemies[0]);
        Run("frames 30");
        Assert.False(cop.activeSelf);
        // During amok the car moves at three times CarManager's speed, to one decimal place, and
        // amok has ended by 190 frames.
        Assert.Equal(3 * CarManager.Instance.speed, P.GetComponent<Rigidbody>().velocity.magnitude, 1);
        Run("frames 160");
        Assert.False(GM.isAmok());
        Assert.NotNull(Named("ItemWearOff"));
    }

    [Fact]
    public void AirstrikeFreezeBombAndDroneKillTheCopsAndCountThem()
    {
        StartWith("airstrike");
        GameObject gas = Engine.SceneObjects.First(g => g.name.StartsWith("GasStation"));
        // A gas station placed on the player makes a Roadblock appear for the airstrike to remove.
        gas.transform.position = P.position;
        gas.SetActive(true);
        GameObject block = Named("Roadblock");
        Assert.NotNull(block);
        int n = GM.activeEnemies.Count;
        Run("frames 1 UseItem", "frames 1");
        Assert.Empty(GM.activeEnemies);
        Assert.Equal(n, Crashes);
        // Every active cop is removed and counted in the HUD; the roadblock is destroyed, which
        // Unity's == null reports.
        Assert.True(block == null);

        Engine.Reset();
        Fire("freeze!");
        GameObject[] cops = GM.activeEnemies.ToArray();
        // Freeze stops every cop; they stay alive for 50 frames and are all gone by 65.
        Assert.All(cops, c => Assert.Equal(Vector3.zero, c.GetComponent<Rigidbody>().velocity));
        Run("frames 50");
        Assert.All(cops, c => Assert.True(c.activeSelf));
        Run("frames 15");
        Assert.All(cops, c => Assert.False(c.activeSelf));

        Engine.Reset();
        StartWith("bomb");
        GameObject near = GM.activeEnemies[0];
        // The bomb kills a cop 15 units away.
        near.transform.position = P.position + Vector3.right * 15;
        Run("frames 1 UseItem", "frames 1");
        Assert.False(near.activeSelf);

        Engine.Reset();
        Fire("drone");
        Assert.True(GM.drone.gameObject.activeSelf);
        for (int i = 0; i < 2; i++)
        {
            Run("frames 50");
            Vector3 d = GM.drone.transform.position;
            // Cops are ordered by distance from the drone at frame 50 of each cycle; by frame 60
            // only the nearest is gone, and this happens twice.
            GameObject[] byDist = GM.activeEnemies.OrderBy(c => (c.transform.position - d).sqrMagnitude).ToArray();
            Assert.All(byDist, c => Assert.True(c.activeSelf));
            Run("frames 10");
            Assert.False(byDist[0].activeSelf);
            Assert.All(byDist.Skip(1), c => Assert.True(c.activeSelf));
        }
        Run("frames 360");
        // The drone is off by 480 frames after firing.
        Assert.False(GM.drone.gameObject.activeSelf);
    }

    [Fact]
    public void ShrinkWreckingBallOilSlowmoAndLaser()
    {
        Fire("shrink 'em!");
        GameObject cop = GM.activeEnemies[0];
        // Shrink scales every cop to 0.3, and ramming one now kills the cop and spares the player.
        Assert.Equal(Vector3.one * 0.3f, cop.transform.localScale);
        Ram(cop);
        Run("frames 2");
        Assert.False(cop.activeSelf);
        Assert.True(P.gameObject.activeSelf);

        Engine.Reset();
        Fire("wrecking ball");
        Run("frames 30");
        Transform ball = Named("WreckingBall").transform;
        // After 30 frames the wrecking ball trails the player by 4 to 16 units along its forward
        // axis, and a cop placed on it dies within 2 frames.
        Assert.InRange(Vector3.Dot(ball.position - P.position, P.forward), -16f, -4f);
        cop = GM.activeEnemies[0];
        cop.transform.position = ball.position;
        Run("frames 2");
        Assert.False(cop.activeSelf);

        Engine.Reset();
        Fire("oil");
        Run("frames 170");
        // Counts Oil objects whether active or not: six after 170 frames.
        Assert.Equal(6, Engine.SceneObjects.Count(g => g.name.StartsWith("Oil")));

        Engine.Reset();
        Fire("slowmo");
        float size = GM.mainCam.orthographicSize;
        // Slowmo sets the time scale to 0.3 and zooms the camera out by more than 10 percent
        // within 60 frames; time is normal again by 250 and the size by 310.
        Assert.Equal(0.3f, Time.timeScale);
        Run("frames 60");
        Assert.True(GM.mainCam.orthographicSize > size * 1.1f);
        Run("frames 190");
        Assert.Equal(1f, Time.timeScale);
        Run("frames 60");
        Assert.Equal(size, GM.mainCam.orthographicSize, 1);

        Engine.Reset();
        Fire("laser");
        Rigidbody laser = Named("Laser").GetComponent<Rigidbody>();
        Run("frames 10");
        // The laser travels at 30 units per second.
        Assert.Equal(30f, laser.velocity.magnitude, 1);
    }
}
