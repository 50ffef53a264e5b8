/*
 * Sends Console output to a StringWriter and counts phrases the game writes instead of showing
 * ads, calling Play Games or sending analytics. The constructor redirects output before any test
 * code runs, and Dispose puts the previous writer back before the base cleanup. Because the class
 * lists IDisposable itself, the interface's Dispose maps to this new method. BustAndRestart plays
 * one game over and restart, and it first closes the car menu that an unlock leaves open.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest, IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    static GameManager GM => GameManager.Instance;

    public ServiceTests() { Console.SetOut(log); }
    public new void Dispose() { Console.SetOut(console); base.Dispose(); }

    /// <summary>
    /// Escapes the phrase so characters such as '{' and '.' match literally, and counts over
    /// everything logged so far in the test.
    /// </summary>
    int Count(string what) => Regex.Matches(log.ToString(), Regex.Escape(what)).Count;

    // (after an unlock the car menu first, then) busted by a cop, then a tap on the BUSTED screen: a restart
    static void BustAndRestart()
    {
        if (!GM.isGameStarted()) Run("click GameManager.CarSelectionDone");
        GM.activeEnemies[0].transform.position = GM.playerPos();
        // 62 frames after a cop is put on the player the game must be over.
        Run("frames 62");
        Assert.True(GM.isGameOver());
        Run("frames 1 Submit", "frames 1");
    }

    [Fact]
    public void InterstitialEveryThirdRestartAnUnlockRewindsTheCountAndNoAdsStopsThem()
    {
        const string ad = "would show the interstitial";
        Boot(true);
        int[] seen = new int[3];
        for (int i = 0; i < 3; i++) { BustAndRestart(); seen[i] = Count(ad); }
        // The interstitial comes only on the third restart.
        Assert.Equal(new[] { 0, 0, 1 }, seen);

        BustAndRestart();
        BustAndRestart();
        // Restarts four and five show nothing. The unlock then starts the count again, so the next
        // ad comes on the third restart after it, which makes the total 2 only after the eighth
        // restart.
        GeneralManager.Instance.Unlock("MUSCLE");
        BustAndRestart();
        Assert.Equal(1, Count(ad));
        BustAndRestart();
        BustAndRestart();
        Assert.Equal(2, Count(ad));

        UnityEngine.Purchasing.TestStore.Approve(Purchaser.kProductIDNonConsumable);
        Run("click Purchaser.BuyNonConsumable");
        // After the no-ads purchase, three more restarts show no ad.
        for (int i = 0; i < 3; i++) BustAndRestart();
        Assert.Equal(2, Count(ad));
    }

    [Fact]
    public void PlayGamesCallsRewardAdAndAnalyticsReachTheirServices()
    {
        Boot();
        foreach (string m in new[] { "SignIn", "ShowLeaderboards", "SaveToCloud", "LoadFromCloud", "ShowRewardAd" })
            Run("click GameManager." + m);
        // Each call logs its phrase exactly once; "RewardManager.sa9" is counted as it stands.
        foreach (string s in new[] { "would sign in", "would show leaderboard", "would save the game to the cloud",
            "would load the game from the cloud", "RewardManager.sa9" })
            Assert.Equal(1, Count(s));

        Run("click GameManager.CarSelectionDone");
        GameObject cemetery = Engine.SceneObjects.First(g => g.name.StartsWith("Cemetery"));
        cemetery.transform.position = GM.playerPos();
        // The cemetery is moved onto the player and switched on; 20 frames later one location
        // event and one achievement report have been logged.
        cemetery.SetActive(true);
        Run("frames 20");
        Assert.Equal(1, Count("Analytics: SpecialLocation {Location=CEMETERY"));
        Assert.Equal(1, Count("would report achievement"));
        Assert.Equal(0, Count("Analytics: ItemActivated"));

        GM.ItemPicked(GM.playerPos());
        string item = GM.itemPickedName.text;
        Run("frames 1 UseItem");
        // Analytics gets the item's name and the car "OG" exactly once.
        Assert.Equal(1, Count("Analytics: ItemActivated {Item=" + item + ", Car=OG}"));

        // game over reports the score and asks for the rank, once
        GM.player.gameObject.SetActive(false);
        Run("frames 240"); // the item tutorial's slow motion
        // Switching off the player's car ends the game; the score report and the rank request are
        // each logged once.
        Assert.Equal(1, Count("ReportScore to YOUR_LEADERBOARD_ID"));
        Assert.Equal(1, Count("would load the player's rank on YOUR_LEADERBOARD_ID"));
    }
}
