/*
 * Presses each developer key in a running game and checks its cheat: G toggles the player between
 * layers 17 and 9, J clears the cops, N removes a nearby cop, B slows time, Y swaps in the next
 * car even when locked, U enlarges the player, H and O spawn a wrecking ball and oil, and Q quits
 * to the title.
 */
using UnityEngine;
using Xunit;

public class DeveloperKeyTests : CopTest
{
    [Fact]
    public void DeveloperKeysDoTheirCheats()
    {
        Boot(true);
        Run("frames 30", "frames 1 G");
        Assert.Equal(17, P.gameObject.layer);
        Run("frames 1 G");
        Assert.Equal(9, P.gameObject.layer);

        Run("frames 1 J");
        Assert.Empty(GM.activeEnemies);
        GameObject near = Cop(P.position + P.right * 15);
        Run("frames 1 N");
        Assert.False(near.activeSelf);

        Run("frames 1 B");
        Assert.True(Time.timeScale < 1f);
        Transform before = P;
        Assert.Contains("car=MUSCLE (locked)", Run("frames 1 Y"));
        Assert.NotEqual(before, P);
        Run("frames 1 U");
        Assert.Equal(2.6f, P.localScale.x, 2);
        Run("frames 1 H", "frames 1 O");
        Assert.Equal(1, Live("WreckingBall"));
        Assert.Equal(1, Live("Oil"));
        Assert.True(GM.isGameStarted());
        Assert.Contains("Text Title: PAKO FOREVER", Run("frames 1 Q", "frames 1"));
        Assert.False(GM.isGameStarted());
    }
}
