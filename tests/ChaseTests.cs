using System.Linq;
using UnityEngine;
using Xunit;

// Set-ups shared by the chase, busted, special event and developer key tests.
public abstract class CopTest : GameTest
{
    protected static GameManager GM => GameManager.Instance;
    protected static Transform P => GM.getPlayerTransform();
    protected static MyCollision PCol => P.GetComponent<MyCollision>();

    // a cop placed where the test wants it, as the town's pieces place theirs, facing the player
    protected static GameObject Cop(Vector3 pos) =>
        (GameObject)Object.Instantiate(GM.enemyCars[0], pos, pos == P.position ? Quaternion.identity : Quaternion.LookRotation(P.position - pos));

    // the cops of the scene put away without a crash
    protected static void Clear() { foreach (GameObject c in GM.activeEnemies.ToList()) c.SetActive(false); }

    // a cop put on the player's car: they touch in the next frame
    protected static GameObject Ram() { GameObject c = Cop(P.position); Engine.Frame(); return c; }

    /// <summary>
    /// Names are matched by prefix so that "(Clone)" copies count too.
    /// </summary>
    protected static int Live(string name) => Engine.SceneObjects.Count(g => g.name.StartsWith(name) && g.activeInHierarchy);
}

public class ChaseTests : CopTest
{
    [Fact]
    public void CopsChaseCrashIntoEachOtherComboAndThe30SecondBombClearsThem()
    {
        Boot(true);
        Clear();
        GameObject chaser = Cop(P.position + P.right * 20);
        float d0 = Vector3.Distance(chaser.transform.position, P.position);
        Run("frames 40");
        Vector3 to = P.position - chaser.transform.position;
        // A dot product over 0.9 means the cop points within about 25° of the player.
        Assert.True(Vector3.Dot(chaser.transform.forward, to.normalized) > 0.9f, "turned toward the player");
        Assert.True(to.magnitude < d0 - 5, "closing in");
        chaser.SetActive(false);

        Vector3 spot = P.position + P.right * 6;
        // Two cops on one spot crash into each other. Explosion also matches ExplosionLarge, so
        // the large ones are subtracted to count the two small ones.
        GameObject[] pair = { Cop(spot), Cop(spot) };
        string s = Run("frames 1");
        Assert.False(pair[0].activeSelf || pair[1].activeSelf);
        Assert.Contains("CARS 2", s);
        Assert.Equal(2, Live("Explosion") - Live("ExplosionLarge"));
        Assert.Equal(2, Live("CarDebris"));
        // Two crashes are not yet a combo.
        Assert.DoesNotContain("COMBO", s);
        // The wall makes a third cop crash in the next frame, within the combo window.
        new GameObject("Wall").AddComponent<BoxCollider>().transform.position = spot;
        Assert.True(Cop(spot).activeSelf);
        Assert.Contains("ComboText: 3X COMBO!", Run("frames 1"));

        // The frame count is the time left to 29.8 s × 60. For example, at 1.0 s this runs 1728
        // frames with the cheat on.
        Run("frames 1 G", "frames " + (int)((29.8f - GM.getTimeScore()) * 60), "frames 1 G");
        Clear();
        // The 30-second bomb reaches the cop 15 away but not the one 45 away.
        GameObject near = Cop(P.position - P.right * 15), far = Cop(P.position - P.forward * 45);
        s = Run("frames " + (int)((30.2f - GM.getTimeScore()) * 60));
        Assert.Contains("TimeStepTitle: 30 SEC!", s);
        Assert.False(near.activeSelf);
        Assert.True(far.activeSelf && P.gameObject.activeSelf);
    }

    // MyCollision: a cop dies on anything but the player, or on a player in godmode or amok, or when shrunk;
    // the player loses its one health to any other cop, not on the layer 17 cheat, and a medkit gives one more.
    [Fact]
    public void WhoDiesWhenACopHitsThePlayer()
    {
        Boot(true);
        Clear();
        // U turns on godmode, which grows the car to 2.6; SetGod(false) takes it back to 1.
        Run("frames 1 U");
        Assert.Equal(2.6f, P.localScale.x, 2);
        GameObject c = Ram();
        Assert.False(c.activeSelf);
        PCol.SetGod(false);
        Assert.Equal(1f, P.localScale.x, 2);

        PCol.SetAmok(true);
        Assert.False(Ram().activeSelf);
        PCol.SetAmok(true);
        PCol.SetGod(false);
        c = Cop(P.position + P.forward * 30);
        // A shrunk cop dies on touching the player, even with neither godmode nor amok on.
        GM.ShrinkEnemies();
        c.transform.position = P.position;
        Run("frames 1");
        Assert.False(c.activeSelf);

        // On layer 17 the cop survives the ram and the player keeps its one health.
        Run("frames 1 G");
        c = Ram();
        Assert.True(c.activeSelf);
        c.SetActive(false);
        Run("frames 1 G");
        Assert.Equal(1, PCol.getHealth());

        // The medkit's extra health is what the next ram takes, so health is 1 again and the car
        // goes on.
        GM.MedkitPicked(P.position);
        Assert.True(Ram().activeSelf, "a cop survives the player");
        Assert.Equal(1, PCol.getHealth());
        Clear();
        Assert.True(P.gameObject.activeSelf && !GM.isGameOver());
        Ram();
        Assert.False(P.gameObject.activeSelf);
        Assert.True(GM.isGameOver());
    }

    // CarCrash(pos): a combo needs crashes within 0.9 s of each other, within 8 of the last, and near the player.
    [Fact]
    public void ComboNeedsCrashesCloseInTimeInSpaceAndToThePlayer()
    {
        Boot(true);
        Run("frames 1 G");
        Vector3 home = P.position;
        // For each x, this makes one crash at the player and one at x, then runs 1 + gap frames.
        // The last 60 frames end any combo before the next trio.
        System.Func<float[], int, string> trio = (xs, gap) =>
        {
            string r = "";
            foreach (float x in xs)
            {
                P.position = home;
                Clear();
                GM.CarCrash();
                GM.CarCrash(home + Vector3.right * x);
                r += Run("frames 1") + Run("frames " + gap);
            }
            return r + Run("frames 60");
        };
        // 1 + 49 frames is 50 frames, about 0.83 s, which is inside 0.9 s. 1 + 55 frames is about
        // 0.93 s, which is outside.
        Assert.Contains("3X COMBO!", trio(new[] { 3f, 3f, 3f }, 49));
        Assert.DoesNotContain("COMBO", trio(new[] { 3f, 3f, 3f }, 55));
        // Crashes 8.5 apart are each farther than 8 from the last one.
        Assert.DoesNotContain("COMBO", trio(new[] { -8.5f, 0f, 8.5f }, 0));
        // Crashes 18 to the side are too far from the player.
        Assert.DoesNotContain("COMBO", trio(new[] { 18f, 18f, 18f }, 0));
    }

    // SwatSpawner: the eleventh crash since the last wave brings a wave of cops from behind, out of sight; the next needs eleven more
    [Fact]
    public void ASwatWaveComesAfterTheEleventhCrashFromBehindAndChases()
    {
        Boot(true);
        Clear();
        // The wave is found as active root objects that carry CopAI.
        System.Func<GameObject[]> swat = () => Engine.SceneObjects.Where(g => g.activeInHierarchy && g.transform.parent == null && g.GetComponent<CopAI>() != null).ToArray();
        Transform wall = new GameObject("Wall").AddComponent<BoxCollider>().transform;
        int crashes = 0;
        while (crashes < 11)
        {
            Assert.Empty(swat());
            wall.position = P.position + P.right * 30;
            Cop(wall.position);
            // The crash count is read from the "CARS n" text of the status.
            crashes = int.Parse(System.Text.RegularExpressions.Regex.Match(Run("frames 1"), @"CARS (\d+)").Groups[1].Value);
        }
        GameObject[] wave = swat();
        Assert.Equal(3, wave.Length);
        // Each wave cop is more than 45 behind the player along its heading.
        Assert.All(wave, c => Assert.True(Vector3.Dot(c.transform.position - P.position, P.forward) < -45, "behind, out of sight"));
        Run("frames 30");
        Assert.Equal(3, swat().Length);
        // Each wave cop's speed toward the player is over 15.
        Assert.All(wave, c => Assert.True(Vector3.Dot(c.GetComponent<Rigidbody>().velocity, (P.position - c.transform.position).normalized) > 15, "chasing"));
    }
}
