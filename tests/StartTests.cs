/*
 * Drives the game's start through a scripted engine: it loads scenes, advances frames and clicks
 * components by name with Run, then checks the status text, PlayerPrefs, Time.timeScale and the
 * managers' state. Tests that loop call Engine.Reset, and most also clear PlayerPrefs, so each
 * pass starts from nothing. The Console helper captures standard output, so the OpenURL lines
 * written by the rate panels can be checked.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Start, rate/agreement panels and orientation.
public class StartTests : GameTest
{
    [Fact]
    public void StartGoesThroughSplashAndAgreementToTheTitleOrStraightIntoAGame()
    {
        // Seventeen frames keep the resolution scene on screen, and two more reach the splash,
        // where the agreement button is offered.
        Engine.LoadScene("resolution");
        Assert.StartsWith("[resolution]", Run("frames 17"));
        string s = Run("frames 2");
        Assert.StartsWith("[splash]", s);
        Assert.Contains("ACCEPT", s);
        s = Run("click RatePanels.AcceptAgreement", "frames 2");
        Assert.StartsWith("[game]", s);
        Assert.Contains("Text PlayButton: PLAY", s);
        // Accepting leads to the title with the clock stopped and no game started, and the answer
        // is kept in AgreementDone.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(GameManager.Instance.isGameStarted());
        Assert.Equal(1, PlayerPrefs.GetInt("AgreementDone"));

        // The second half starts from a fresh engine, and Boot with firstBootDone expects the game
        // running at once, with no PLAY text and a clock at 1.
        Engine.Reset();
        s = Boot(firstBootDone: true);
        Assert.True(GameManager.Instance.isGameStarted());
        Assert.DoesNotContain("PLAY", s);
        Assert.Contains("DIST 0", s);
        Assert.Equal(1f, Time.timeScale);

        // the game scene once more while the manager is kept: the second manager removes itself and makes no car
        GameManager gm = GameManager.Instance;
        Engine.LoadScene("game");
        Assert.Same(gm, GameManager.Instance);
        // Both checks are needed: the first proves the kept manager is still the instance, and the
        // second proves the extra load built no car.
        Assert.DoesNotContain(Engine.SceneObjects, g => g.GetComponent<CarCtrl>() != null);
    }

    [Fact]
    public void RatePanelButtonsKeepTheirAnswersAndGoOnToTheGame()
    {
        foreach (string b in new[] { "NotNow", "RateApp", "Onwards", "AcceptAgreement" })
        {
            // Clearing PlayerPrefs on each pass lets the -1 defaults below show which keys a
            // button writes.
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            Engine.LoadScene("splash");
            string log = Console(() => Run("frames 1", "click RatePanels." + b));
            Assert.StartsWith("[game]", Commands.Status());
            // A result of -1 means the key was never written: NotNow writes 0 to both keys,
            // RateApp writes 999 and 1, and Onwards and AcceptAgreement write neither.
            Assert.Equal(b == "NotNow" ? 0 : b == "RateApp" ? 999 : -1, PlayerPrefs.GetInt("BootCount", -1));
            Assert.Equal(b == "NotNow" ? 0 : b == "RateApp" ? 1 : -1, PlayerPrefs.GetInt("RatingDone", -1));
            Assert.Equal(b == "AcceptAgreement" ? 1 : 0, PlayerPrefs.GetInt("AgreementDone"));
            // Only RateApp is expected to log an OpenURL line.
            Assert.Equal(b == "RateApp", log.Contains("OpenURL: market://details?id=com.galdetec.pakoforever"));
        }

        // Goto opens its link and stays; a second answer after the first is ignored
        Engine.Reset();
        Engine.LoadScene("splash");
        Assert.Contains("OpenURL: https://example.com/terms", Console(() => Run("frames 1", "click RatePanels.Goto https://example.com/terms")));
        Assert.StartsWith("[splash]", Commands.Status());
        RatePanels rp = Find<RatePanels>();
        rp.NotNow();
        rp.RateApp();
        // PlayerPrefs is not cleared here, so the 0 is GetInt's default. It only proves that
        // RateApp, which wrote 1 in the loop, wrote nothing after the earlier answer.
        Assert.Equal(0, PlayerPrefs.GetInt("RatingDone"));
    }

    [Fact]
    public void OrientationSizesTheHudAndCamera()
    {
        Boot(firstBootDone: true);
        GameManager gm = GameManager.Instance;
        Text pause = gm.pauseButton.GetComponent<Text>();
        Vector2 size = pause.GetComponent<RectTransform>().sizeDelta;
        Assert.True(size.x > 0, "PortraitScale's UI has a size to scale");

        // 120 frames give the layout time to follow the new screen. In portrait the camera grows
        // with the height ratio, 22 × 1280 / 720 ≈ 39.1, and the pause button's size is divided by
        // 1.778 and truncated, so a width of 200 becomes 112.
        Run("screen 720 1280", "frames 120");
        Assert.Equal(16, gm.topLeft.fontSize);
        Assert.Equal(16, gm.comboText.fontSize);
        Assert.Equal(22f * 1280 / 720, gm.mainCam.orthographicSize, 1);
        Assert.Equal(22, pause.fontSize);
        Assert.Equal(new Vector2((int)(size.x / 1.778f), (int)(size.y / 1.778f)), pause.GetComponent<RectTransform>().sizeDelta);

        Run("screen 1280 720", "frames 120");
        Assert.Equal(28, gm.topLeft.fontSize);
        Assert.Equal(22f, gm.mainCam.orthographicSize, 1);
        Assert.Equal(40, pause.fontSize);
        // Turning back to landscape must give the exact first size, which proves the portrait
        // scaling is not applied on top of itself.
        Assert.Equal(size, pause.GetComponent<RectTransform>().sizeDelta);
    }

    [Fact]
    public void ResolutionPresetCapsTheLongSideAndRatePanelsFollowTheScreen()
    {
        // Each tuple is a requested size and the expected size. A long side over 1280 is brought
        // down to 1280 with the aspect kept, so 2560x1440 becomes 1280x720, while 1000x800 is left
        // alone.
        foreach (var (w, h, ew, eh) in new[] { (2560, 1440, 1280, 720), (1440, 2560, 720, 1280), (1000, 800, 1000, 800) })
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            Screen.SetResolution(w, h, true);
            Engine.LoadScene("resolution");
            Run("frames 1");
            Assert.Equal((ew, eh), (Screen.width, Screen.height));
            Assert.Equal(w > 1280 || h > 1280 ? ew + "x" + eh : "", PlayerPrefs.GetString("CurrentResolution"));
        }

        // The last pass left a 1000x800 screen, which is landscape. Twenty more frames reach the
        // splash's panels, and one frame after the switch to portrait the panels have swapped.
        Run("frames 20");
        RatePanels rp = Find<RatePanels>();
        Assert.True(rp.landscape.activeSelf && !rp.portrait.activeSelf);
        Run("screen 720 1280", "frames 1");
        Assert.True(rp.portrait.activeSelf && !rp.landscape.activeSelf);
    }

    // click reaches only what the game's buttons are on, so no start passes a purchase check; a Vector3 is written x,y,z.
    [Fact]
    public void ClickReachesOnlyTheButtonsComponentsAndTakesAPosition()
    {
        Boot(firstBootDone: true);
        int unlocked = GeneralManager.Instance.unlockedCount();
        foreach (string c in new[] { "GeneralManager.UnlockEverything", "GeneralManager.RestoreCarPackOne", "MainosManager.MakePurchase" })
            Assert.StartsWith("error: no button reaches", Run("click " + c));
        Assert.Equal(unlocked, GeneralManager.Instance.unlockedCount());
        Assert.False(MainosManager.Instance.isAlreadyPurchased());

        // The position argument needs three comma-separated parts, so two are rejected before the
        // method runs.
        Assert.StartsWith("error: '0,20' is not a Vector3", Run("click GameManager.MedkitPicked 0,20"));
        Assert.Contains("ItemNameTitle: HP +1", Run("click GameManager.MedkitPicked 0,0,20"));
        Assert.Equal(1, PlayerPrefs.GetInt("MedkitsFound"));
        // One medkit counts one find and raises health to 2.
        Assert.Equal(2, GameManager.Instance.getPlayerTransform().GetComponent<MyCollision>().getHealth());
    }

    // what the start's console shows while the commands run
    static string Console(Action a)
    {
        // Output is restored in finally, so a failing command cannot leave later tests writing
        // into the capture.
        TextWriter old = System.Console.Out;
        var w = new StringWriter();
        System.Console.SetOut(w);
        try { a(); } finally { System.Console.SetOut(old); }
        return w.ToString();
    }
}
