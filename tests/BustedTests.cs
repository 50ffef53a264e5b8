using UnityEngine;
using Xunit;

public class BustedTests : CopTest
{
    // a cop ahead drives at the player: the game is over at once, the BUSTED screen after the delay
    static string Caught()
    {
        Clear();
        Cop(P.position + P.forward * 25);
        // This runs at most 40 × 5 = 200 frames and stops as soon as the player's car is put away.
        for (int i = 0; i < 40 && P.gameObject.activeSelf; i++) Run("frames 5");
        Assert.False(P.gameObject.activeSelf);
        Assert.True(GM.isGameOver());
        // The BUSTED screen is not up yet one frame after the game ends, and Submit does not skip
        // to it.
        Assert.DoesNotContain("BUSTED", Run("frames 1 Submit"));
        return Run("frames 60");
    }

    [Fact]
    public void ACopCatchingThePlayerBustsWritesRecordsAndCarStatsAndARestartGoesOn()
    {
        // These records are low enough for this run to beat them.
        PlayerPrefs.SetFloat("BestTime", 5f);
        PlayerPrefs.SetFloat("BestDist", 50f);
        Boot(true);
        // G puts the player on the layer 17 cheat. 1230 frames at 60 per second is 20.5 s, past
        // MUSCLE's 20-second unlock. J clears the cops, and the second G turns the cheat off so a
        // cop can catch the player.
        Run("frames 1 G", "frames 1230", "frames 1 J", "frames 1 G");
        string s = Caught();
        float t = GM.getTimeScore();
        Assert.Contains("BustedTitle: BUSTED", s);
        Assert.Contains("BustedTime: " + GM.FormattedTime(t) + " | NEW RECORD", s);
        Assert.Matches(@"BustedDist: DIST \d+\.?\d* \| CARS [1-9]\d* \| BEST COMBO \dX", s);
        Assert.Equal(t, PlayerPrefs.GetFloat("BestTime"));
        Assert.True(PlayerPrefs.GetFloat("BestDist") > 400);
        Assert.True(PlayerPrefs.GetInt("BestCrashCount") > 0);
        CarData og = GeneralManager.Instance.cars["OG"];
        Assert.Equal(1, og.games);
        Assert.Equal(t, og.timeRecord);
        Assert.True(GeneralManager.Instance.isUnlocked("MUSCLE"));

        // the restart opens the car menu on the car just unlocked; BackToTitle goes to the title
        s = Run("frames 1 Submit", "frames 1");
        Assert.Contains("CarsTitle", s);
        Assert.Contains("car=MUSCLE", s);
        // Browsing back to OG shows its stats. A blank spec line appears as " |  | ".
        Assert.Contains("CarSpecs: OG |  | GAMES PLAYED: 1 | TIME RECORD: " + MyUtils.floatToTimecodeString(t), Run("click GameManager.BrowseCars -1"));
        Run("click GameManager.BrowseCars 1");
        s = Run("click GameManager.CarSelectionDone", "click GameManager.BackToTitle", "frames 1");
        Assert.Contains("Text Title: PAKO FOREVER", s);
        Assert.False(GM.isGameStarted());

        // The reload reads back only what the bust saved.
        Engine.Reset();
        Engine.LoadScene("splash");
        Engine.Frame();
        Assert.Equal(1, GeneralManager.Instance.cars["OG"].games);
        Assert.Equal(0, GeneralManager.Instance.cars["MUSCLE"].games); // quitting to the title is no game
        Assert.True(GeneralManager.Instance.isUnlocked("MUSCLE"));
    }

    // records are left when not beaten; a car swap ends nothing; after a first boot from the title, a tap restarts straight into a game
    [Fact]
    public void RecordsStayWhenNotBeatenACarSwapEndsNothingAndATapRestarts()
    {
        // These records are too high for this run to beat, so none of them may change.
        PlayerPrefs.SetFloat("BestTime", 999f);
        PlayerPrefs.SetFloat("BestDist", 9999f);
        PlayerPrefs.SetInt("BestCrashCount", 999);
        Boot();
        // Y swaps the car to MUSCLE during the game. The game goes on and the bust counts for
        // MUSCLE.
        Run("click GameManager.CarSelectionDone", "frames 60", "frames 1 Y");
        Assert.Equal("MUSCLE", GeneralManager.Instance.getCurrentCarName());
        Assert.True(P.gameObject.activeSelf);
        Assert.False(GM.isGameOver());
        string s = Caught();
        Assert.Contains("BUSTED", s);
        Assert.DoesNotContain("NEW RECORD", s);
        Assert.Equal(999f, PlayerPrefs.GetFloat("BestTime"));
        Assert.Equal(9999f, PlayerPrefs.GetFloat("BestDist"));
        Assert.Equal(999, PlayerPrefs.GetInt("BestCrashCount"));
        Assert.Equal(1, GeneralManager.Instance.cars["MUSCLE"].games);

        // A touch on the left half restarts straight into a game, with the crash count back at 0.
        s = Run("touch 1 100", "frames 2");
        Assert.True(GM.isGameStarted() && !GM.isGameOver());
        Assert.DoesNotContain("BUSTED", s);
        Assert.DoesNotContain("Title: PAKO FOREVER", s);
        Assert.Contains("CARS 0", s);
    }
}
