/*
 * Checks menu and option flows driven by console commands: pausing by Cancel, PauseToggle and loss
 * of focus; which panels open on the title and which in a game; the video-effects and volume
 * settings; the restart that leads to the reward menu; and ResetAllPrefs. Run's returned text is
 * searched for panel labels such as "PausedTitle", "Text Title" and "TopLeft" to tell which UI is
 * showing. The persistence tests call Engine.Reset and Boot again inside one test, which keeps the
 * test's data folder, and they assert that the settings survive.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    static GameManager GM => GameManager.Instance;
    /// <summary>
    /// The music source, which must stop while the game is paused and play again on resume.
    /// </summary>
    static AudioSource Music => SoundManager.Instance.music;

    [Fact]
    public void CancelPauseToggleAndFocusLossPauseTheGameAndResumeIt()
    {
        Boot(true);
        Run("frames 30");
        // Cancel for one frame opens the pause menu and hides the HUD ("TopLeft").
        string s = Run("frames 1 Cancel");
        Vector3 pos = GM.playerPos();
        Assert.Contains("PausedTitle: PAUSED", s);
        Assert.DoesNotContain("TopLeft", s);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Music.isPlaying);
        Run("frames 30");
        // 30 frames at time scale 0 leave the player where it was.
        Assert.Equal(pos, GM.playerPos());

        s = Run("click GameManager.PauseToggle", "frames 10");
        Assert.DoesNotContain("PAUSED", s);
        Assert.True(Time.timeScale == 1f && Music.isPlaying);
        // After PauseToggle the player moves again, which proves the clock is running.
        Assert.NotEqual(pos, GM.playerPos());

        // Focus off is sent twice and the game must still be paused, so a repeated loss of focus
        // does not toggle the pause back off.
        s = Run("focus off", "focus off");
        Assert.Contains("PAUSED", s);
        Assert.True(GM.isPaused() && Time.timeScale == 0f && !Music.isPlaying);
        // Cancel then closes the pause menu and restores time scale 1.
        s = Run("focus on", "frames 1 Cancel");
        Assert.DoesNotContain("PAUSED", s);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TitleOpensOptionsAndCarsButNotInAGameAndToggleHudOnlyInAGame()
    {
        // Without firstBootDone, Boot lands on the title ("Text Title").
        Boot();
        string s = Run("click GameManager.OptionsToggle");
        Assert.Contains("OptionsTitle", s);
        Assert.DoesNotContain("Text Title", s);
        s = Run("click GameManager.OptionsToggle");
        Assert.Contains("Text Title", s);
        Assert.DoesNotContain("OptionsTitle", s);
        // On the title, ToggleHUD followed by Submit ends with the car panel showing.
        s = Run("click GameManager.ToggleHUD", "frames 1 Submit");
        Assert.Contains("CarsTitle", s);
        s = Run("click GameManager.CarPanelToggle");
        Assert.Contains("Text Title", s);
        Assert.DoesNotContain("CarsTitle", s);

        // CarSelectionDone starts a game; in the game OptionsToggle opens nothing and the HUD
        // stays, and only there does ToggleHUD hide and show it.
        s = Run("click GameManager.CarPanelToggle", "click GameManager.CarSelectionDone", "click GameManager.OptionsToggle");
        Assert.DoesNotContain("OptionsTitle", s);
        Assert.Contains("TopLeft", s);
        s = Run("click GameManager.ToggleHUD");
        Assert.DoesNotContain("TopLeft", s);
        s = Run("click GameManager.ToggleHUD");
        Assert.Contains("TopLeft", s);
    }

    [Fact]
    public void SetEffectsFlipsVideoFxAndIsKeptForTheNextStart()
    {
        Boot();
        var post = GM.mainCam.GetComponent<SleekRender.SleekRenderPostProcess>();
        // On a fresh data folder the post-processing is off.
        Assert.False(post.enabled);
        Run("click GameManager.OptionsToggle", "click GameManager.SetEffects");
        Assert.True(post.enabled);
        Assert.True(QualitySettings.GetQualityLevel() > 0);

        Engine.Reset();
        // After the reset the effects are still on, so SetEffects stores its choice; a second
        // click turns them off and sets the quality level back to 0.
        Boot();
        post = GM.mainCam.GetComponent<SleekRender.SleekRenderPostProcess>();
        Assert.True(post.enabled);
        Assert.True(QualitySettings.GetQualityLevel() > 0);
        Run("click GameManager.SetEffects");
        Assert.False(post.enabled);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void VolumeButtonsStepDownFourLevelsWrapAndAreKept()
    {
        Boot();
        AudioSource sfx = SoundManager.Instance.sfx;
        // Each click lowers the volume by a third and wraps from 0 back to 1, so there are four
        // levels: 1, 2/3, 1/3, 0, then 1 and 2/3 again.
        foreach (float v in new[] { 2 / 3f, 1 / 3f, 0f, 1f, 2 / 3f })
        {
            Run("click GameManager.SFXVol");
            Assert.Equal(v, sfx.volume, 3);
        }
        Assert.Equal(1f, Music.volume);
        // Two clicks take music from 1 to 2/3 and then to 1/3.
        Run("click GameManager.MusicVol", "click GameManager.MusicVol");
        Assert.Equal(1 / 3f, Music.volume, 3);

        Engine.Reset();
        Boot();
        // The values read after the restart are the last ones set: 2/3 for sfx and 1/3 for music.
        Assert.Equal(2 / 3f, SoundManager.Instance.sfx.volume, 3);
        Assert.Equal(1 / 3f, Music.volume, 3);
    }

    [Fact]
    public void OpenRewardPanelThenARestartOpensTheRewardMenu()
    {
        Boot(true);
        Run("click GameManager.OpenRewardPanel");
        GM.activeEnemies[0].transform.position = GM.playerPos();
        // A cop placed on the player ends the game within 70 frames.
        Run("frames 70");
        Assert.True(GM.isGameOver());
        string s = Run("frames 1 Submit", "frames 2");
        Assert.Contains("RewardTitle", s);
        Assert.Equal(0f, Time.timeScale);
        // After the restart the reward menu shows with time stopped and no UseReward key is left
        // in PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("UseReward"));

        // losing focus there opens no pause menu, whose CONTINUE would start the clock before the game
        s = Run("focus off", "focus on");
        // Even after focus off and on, the reward menu is still showing and no pause menu has
        // opened.
        Assert.DoesNotContain("PAUSED", s);
        Assert.Contains("RewardTitle", s);
    }

    [Fact]
    public void ResetAllPrefsClearsThePrefsAndTheCarData()
    {
        Boot(true);
        GeneralManager.Instance.Unlock("MUSCLE");
        GeneralManager.Instance.Save();
        // The SFXVol click writes an SFXVolume key, so the reset that follows is seen to clear a
        // key that was really there.
        Run("click GameManager.SFXVol", "click GameManager.ResetAllPrefs");
        Assert.False(PlayerPrefs.HasKey("SFXVolume") || PlayerPrefs.HasKey("FirstBootDone"));
        Assert.False(GeneralManager.Instance.isUnlocked("MUSCLE"));

        Engine.Reset();
        string s = Boot();
        // MUSCLE stays locked after a full restart, so the reset cleared the saved car data and
        // not only the copy in memory; the boot also falls back to the first-start path and lands
        // on the title.
        Assert.False(GeneralManager.Instance.isUnlocked("MUSCLE"));
        Assert.Contains("Text Title", s);
    }
}
