/*
 * Checks GeneralManager's car data: the cars it creates and reloads from carInfo.dat, their
 * restore from the MySaves pref, unlock thresholds, per-car records, spec texts and the ghost
 * recorder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarDataTests : GameTest
{
    /// <summary>
    /// This is read on each use, so after Engine.Reset and a new splash it names the new manager.
    /// </summary>
    static GeneralManager GM => GeneralManager.Instance;
    string Dat => Path.Combine(Data, "carInfo.dat");

    // The splash scene makes the GeneralManager; its first frame loads or creates the car data.
    static void Splash() { Engine.LoadScene("splash"); Engine.Frame(); }

    [Fact]
    public void NewManagerCreatesTheCarsAndANewStartLoadsThemFromCarInfoDat()
    {
        Splash();
        // A fresh start makes 29 cars with only OG unlocked, and writes the file at once.
        Assert.Equal(29, GM.cars.Count);
        Assert.Equal(new[] { "OG" }, GM.cars.Values.Where(c => c.unlocked).Select(c => c.myName));
        Assert.True(File.Exists(Dat));

        GM.Unlock("MUSCLE");
        GM.selectCar("MUSCLE");
        GM.UpdateMileage(850);
        GM.Save();
        Engine.Reset();
        // Deleting MySaves leaves the file as the only source the second splash can load from.
        PlayerPrefs.DeleteKey("MySaves");
        Splash();
        Assert.Equal(29, GM.cars.Count);
        Assert.True(GM.isUnlocked("MUSCLE"));
        Assert.Equal("MUSCLE", GM.getCurrentCarName());
        Assert.Equal(850, GM.cars["MUSCLE"].odometer);
        GM.UnlockEverything();
        Assert.Equal(29, GM.unlockedCount());
    }

    [Fact]
    public void LoadFromPrefsRestoresTheCarsFromMySavesAndRewritesTheFile()
    {
        Splash();
        GM.Unlock("RALLY");
        GM.selectCar("RALLY");
        GM.Save();
        // Delete removes the file and resets the unlocks.
        GM.Delete();
        Assert.False(File.Exists(Dat));
        Assert.False(GM.isUnlocked("RALLY"));

        // The unlocks come back from MySaves but the selection does not (the current car is OG
        // again), and the file is written anew.
        GM.LoadFromPrefs();
        Assert.True(GM.isUnlocked("RALLY"));
        Assert.Equal("OG", GM.getCurrentCarName());
        Assert.True(File.Exists(Dat));
    }

    [Fact]
    public void UnlockQueryUnlocksAtTheThresholdsNotBelow()
    {
        Boot();
        // Values one step under each threshold (19 s, 149, 850, 9, no special) leave only OG
        // unlocked.
        GM.UpdateCarSpecs(19, 149, 850, 9, false);
        GM.UnlockQuery(19, 149, 850, 9, false);
        Assert.Equal(1, GM.unlockedCount());

        GM.UpdateCarSpecs(20, 150, 1250, 10, true);
        // At exactly 20, 150, 1250, 10 with the flag set, four cars unlock, for five in all.
        GM.UnlockQuery(20, 150, 1250, 10, true);
        foreach (string car in new[] { "MUSCLE", "RALLY", "PICKUP", "GROOVEBUS" }) Assert.True(GM.isUnlocked(car), car);
        Assert.Equal(5, GM.unlockedCount());
    }

    [Fact]
    public void CarCountRulesCountEachCarsOwnRecords()
    {
        Boot();
        GM.UpdateCarSpecs(30, 0, 0, 0, false);
        GM.UnlockQuery(30, 0, 0, 0, false);
        Assert.True(GM.isUnlocked("MUSCLE"));
        Assert.False(GM.isUnlocked("HEARSE"));

        GM.selectCar("MUSCLE");
        GM.UpdateCarSpecs(44, 0, 0, 0, false);
        GM.UnlockQuery(44, 0, 0, 0, false);
        Assert.True(GM.isUnlocked("HEARSE"));
        // Records are kept per car: MUSCLE's 44 s run leaves OG's time record at 30.
        Assert.Equal(30f, GM.cars["OG"].timeRecord);

        GM.selectCar("HEARSE");
        GM.UpdateCarSpecs(45, 0, 0, 0, false);
        GM.UnlockQuery(45, 0, 0, 0, false);
        // SEDAN needs HEARSE's own 45 s; COUPE stays locked.
        Assert.True(GM.isUnlocked("SEDAN"));
        Assert.False(GM.isUnlocked("COUPE"));
    }

    [Fact]
    public void SpecsShowTheUnlockTextOrTheStatsAndTheCurrentStatus()
    {
        Splash();
        Assert.Equal("LOCKED\n\nPICK 10 POWERUPS\nIN ONE GAME", GM.cars["PICKUP"].Specs());
        GM.UpdateCarSpecs(19, 100, 850, 1, false);
        GM.UpdateCarSpecs(12.25f, 40, 1250, 2, true);
        // Two games add up: the time total is 19 + 12.25 = 31.25, crashes 100 + 40 = 140, the
        // distance record is 1250 m = 1.25 KM, and mileage 2100 shows as 2.10 KM.
        GM.UpdateMileage(2100);
        CarData og = GM.cars["OG"];
        Assert.Equal("GAMES PLAYED: 2\nTIME RECORD: 00:19.00\nTOTAL TIME: 00:31.25\nCRASH RECORD: 100\nTOTAL CRASHES CAUSED: 140"
            + "\nDISTANCE RECORD: 1.25 KM\nTOTAL DISTANCE DRIVEN: 2.10 KM", og.Specs());
        Assert.Equal((3, 1), (og.itemsPicked, og.specialsFound));
        Assert.Equal(og.Specs(), GM.getCurrentCarSpecs());

        GM.selectCar("MUSCLE");
        // A locked car's text adds the current status in grey colour tags; OG's 19 s counts toward
        // MUSCLE.
        Assert.Equal("LOCKED\n\nSURVIVE 20 SECONDS\n\n<color=#BBBBBB>CURRENT STATUS\nBEST TIME: 19 SECONDS</color>", GM.getCurrentCarSpecs());
    }

    [Fact]
    public void GhostRecorderKeepsASavedCopyAndHoldsItsLastFrame()
    {
        Splash();
        // Before anything is recorded, the saved record's first frame sits at y=-999.
        Assert.Equal(Vector3.up * -999, GM.getSavedRecord(0).pos);
        GM.ResetRecorder();
        GM.Recorder(new Vector3(1, 0, 2), Quaternion.identity);
        GM.Recorder(new Vector3(3, 0, 4), Quaternion.Euler(0, 90, 0));
        GM.SaveRecord();
        // This frame comes after SaveRecord, so the saved copy keeps two frames.
        GM.Recorder(new Vector3(5, 0, 6), Quaternion.identity);
        Assert.Equal(2, GM.getSavedRecordFrameCount());
        Assert.Equal(new Vector3(1, 0, 2), GM.getSavedRecord(0).pos);
        // Index 7 is past the two saved frames and still gives the last one.
        Assert.Equal(new Vector3(3, 0, 4), GM.getSavedRecord(7).pos);
        Assert.Equal(7, GM.frameindex);
    }
}
