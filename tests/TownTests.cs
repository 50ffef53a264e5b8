/*
 * Drives the endless town and checks the stage pooler through its static current instance. Placed
 * pieces must stand on a 66-unit grid, with each point recorded once in the pooler's taken set,
 * and pieces far from the player's latest tile must be taken back. Uncommon and unique pieces must
 * also turn up at the right time. The Pieces helper splits the pooled pieces, without the starter,
 * into active ones and waiting ones. The last test steps through the piece browser scene with
 * arrow keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The endless town, its pooler's rules and the piece browser.
public class TownTests : GameTest
{
    static StagePooler SP => StagePooler.current;

    /// <summary>
    /// Passing true gives the placed pieces and false the pooled ones that are free. The starter is
    /// left out, so the counts cover the pool alone.
    /// </summary>
    static List<StagePopulate> Pieces(bool active) =>
        Engine.SceneObjects.Where(g => g.activeInHierarchy == active).Select(g => g.GetComponent<StagePopulate>()).Where(p => p != null && !p.starterPiece).ToList();

    [Fact]
    public void DrivingAwayPlacesRecyclesAndMixesInUncommonAndUniquePieces()
    {
        Boot(firstBootDone: true);
        Run("frames 1 G"); // the developer's godmode key: the drive outlives the cops
        var seen = new HashSet<Vector2>();
        bool encounter = false, uncommonEarly = false;
        // There are 23 rounds of 120 frames, and each round reads the tile between its two frame
        // batches.
        for (int i = 0; i < 23; i++)
        {
            encounter |= Run("frames 100").Contains("Text SpecialNameTitle: RANDOM ENCOUNTER NEARBY");
            Vector2 tile = SP.getLatestTileLocation();
            encounter |= Run("frames 20").Contains("Text SpecialNameTitle: RANDOM ENCOUNTER NEARBY");
            List<StagePopulate> on = Pieces(true);
            var points = on.Select(p => new Vector2(p.transform.position.x, p.transform.position.z)).ToList();
            // No two active pieces may share a grid point.
            Assert.Equal(points.Count, points.Distinct().Count());
            // The x and z positions must be multiples of 66, such as 132 and -66, and each point
            // must be marked taken.
            Assert.All(points, v => Assert.True(v.x % 66 == 0 && v.y % 66 == 0 && SP.isTaken(v), "grid point " + v.x + "," + v.y));
            // a piece is taken back once it is far from the player's tile (checked each 0.29 s; unique pieces wait for a visit)
            if (tile == SP.getLatestTileLocation())
                Assert.All(on.Where(p => !p.waitForVisit), p => Assert.True((new Vector2(p.transform.position.x, p.transform.position.z) - tile).sqrMagnitude <= SP.haivytysEtaisyysPow(), "far piece kept"));
            points.ForEach(v => seen.Add(v));
            // The gas station must not be active before 45 seconds of level time, yet it must be
            // active by the end.
            uncommonEarly |= Time.timeSinceLevelLoad < 45 && on.Any(p => p.specialID == "GASSTATION");
        }
        Assert.True(GameManager.Instance.player.position.z > 900);
        Assert.True(seen.Count > 40, "placed " + seen.Count); // more places than the 36 + 1 + 3 pooled pieces: far ones came back
        Assert.False(uncommonEarly);
        Assert.Contains(Pieces(true), p => p.specialID == "GASSTATION");
        Assert.True(encounter);
    }

    [Fact]
    public void GridPointsAreKeptOnceAndFarPiecesGiveTheirsBack()
    {
        Boot(firstBootDone: true);
        Run("frames 30");
        Assert.Equal(9, SP.takenGridPoints.Count); // the starter and the 8 round it
        Assert.Equal(8, Pieces(true).Count);

        var v = new Vector2(660, 660);
        // The point 660,660 lies ten tiles out on each axis, and adding it twice raises the count
        // from 9 only to 10.
        SP.AddGridPoint(v);
        SP.AddGridPoint(v);
        Assert.Equal(10, SP.takenGridPoints.Count);
        SP.RemoveGridPoint(v);
        SP.RemoveGridPoint(Vector2.zero); // the starter's point is never freed
        Assert.True(SP.isTaken(Vector2.zero) && !SP.isTaken(v));

        // Moving the latest tile to 1000,1000 frees every placed piece within 20 frames, which
        // leaves only the starter's point.
        SP.LatestTileVisited(1000, 1000);
        Run("frames 20");
        Assert.Empty(Pieces(true));
        Assert.Equal(new[] { Vector2.zero }, SP.takenGridPoints);

        // a unique piece put where the player drives (as the pooler's Create does) is announced, then its visit recorded
        StagePopulate u = Pieces(false).First(p => p.specialEncounter);
        u.transform.position = new Vector3(0, 0, 66);
        u.gameObject.SetActive(true);
        SP.AddGridPoint(new Vector2(0, 66));
        Assert.Contains("RANDOM ENCOUNTER NEARBY", Run("frames 1"));
        Assert.False(GameManager.Instance.playerHasVisited(u.specialID));
        // The announcement comes in the first frame, but the visit is only recorded after 90 more
        // frames near the piece.
        Run("frames 90");
        Assert.True(GameManager.Instance.playerHasVisited(u.specialID));
    }

    [Fact]
    public void PieceBrowserShowsOnePieceAtATimeWrappingRoundAndTurnsIt()
    {
        Engine.LoadScene("selaamo");
        string Shown(string cmd)
        {
            // Each frame must print exactly one line naming the shown piece and its turn, and the
            // helper returns that line as the name and the angle.
            MatchCollection m = Regex.Matches(Run(cmd), @"Piece (\w+)\(Clone\) turned (\d+)");
            Assert.Single(m);
            return m[0].Groups[1].Value + " " + m[0].Groups[2].Value;
        }
        // Right goes from Block to Plaza, and Left from Block wraps round to Park. Up adds 90
        // degrees and Down from 0 wraps to 270, while moving to another piece shows it at 0.
        Assert.Equal("Block 0", Shown("frames 1"));
        Assert.Equal("Park 0", Shown("frames 1 LeftArrow"));
        Assert.Equal("Park 90", Shown("frames 1 UpArrow"));
        Assert.Equal("Park 0", Shown("frames 1 DownArrow"));
        Assert.Equal("Park 270", Shown("frames 1 DownArrow"));
        Assert.Equal("Block 0", Shown("frames 1 RightArrow"));
        Assert.Equal("Plaza 0", Shown("frames 1 RightArrow"));
        Assert.Equal("Block 0", Shown("frames 1 LeftArrow"));
    }
}
