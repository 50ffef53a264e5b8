using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test is a fresh start of the game: its own data folder, a clean engine, a fixed seed, a store with no approvals or receipts.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test, so no test reads the saves or prefs another one wrote.
    /// </summary>
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "pako-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.persistentDataPath = Data;
        Scenes.Register();
        Engine.Reset();
        // A fixed seed makes spawns and random picks repeat from run to run, so the frame counts
        // in the tests hold.
        UnityEngine.Random.InitState(1234);
        UnityEngine.Purchasing.TestStore.Clear();
        // Unity reloads script statics at each start; Purchaser keeps its store in two of them.
        foreach (string f in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(Purchaser).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        Engine.Reset();
        // A folder that can't be deleted is left in the temp directory rather than failing the
        // test.
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }

    // Each line as the start's console runs it; the last one's output.
    protected static string Run(params string[] commands)
    {
        string r = null;
        // Every command runs, but only the last one's output is kept; with no commands the result
        // is null.
        foreach (string c in commands) r = Commands.Execute(c);
        return r;
    }

    // The player's way in: resolution, splash after 0.3 s, accept the agreement, a few frames of the game scene.
    protected static string Boot(bool firstBootDone = false)
    {
        if (firstBootDone) PlayerPrefs.SetInt("FirstBootDone", 1);
        Engine.LoadScene("resolution");
        return Run("frames 25", "click RatePanels.AcceptAgreement", "frames 2");
    }

    /// <summary>
    /// The first T in scene-object order, or null when no object has one.
    /// </summary>
    protected static T Find<T>() where T : Component =>
        Engine.SceneObjects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
}
