/*
 * Checks the game through its public entry points, building a fresh Game in each test. A test
 * drives the game by typed commands, by Input.Hold followed by World.Frame for exactly one frame,
 * or by calling a target's methods directly. The tests then assert on the screen text, positions,
 * colours and fill amounts. Frame counts follow from 0.02 s a frame, so "wait 10" runs 500 frames.
 * Where the outcome varies from game to game, a test retries up to ten fresh games before it
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in holds one world, so two scenes never run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Reads SpawnPool's private _objs list by reflection and maps each object to its Target, or to
    /// null if it has none.
    /// </summary>
    private static List<Target> Targets(Game game) =>
        ((List<GameObject>)typeof(SpawnPool).GetField("_objs", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(game.pool)).Select(o => o.GetComponent<Target>()).ToList();

    /// <summary>
    /// Only targets on active objects are returned.
    /// </summary>
    private static Target[] Shown() => UnityEngine.Object.FindObjectsOfType<Target>();

    private static bool Resolved(Target target) => target.isHealed() || target.isDead();

    /// <summary>Hits directly, at most five times; from 0.2 four hits reach 0.93.</summary>
    private static void HitUntil(Target target, Func<Target, bool> done)
    {
        // Checks done before each hit and calls onRayHit with no frame run, so no ray cast, input
        // or per-frame update takes part.
        for (var i = 0; i < 5 && !done(target); i++)
            target.onRayHit();
    }

    [Fact]
    public void StartShowsTheScene()
    {
        var game = new Game();
        var screen = game.Screen();
        Assert.StartsWith("time 0.02 s, text 0\nplayer (0.00, -4.00)", screen);
        Assert.Contains("\nbar 1.00 ", screen);
        Assert.EndsWith("\ntarget (0.00, 2.00) colour (1.00, 1.00, 1.00), bar 0.20, effect off", screen);
        Assert.Equal(Game.Commands, game.Run("jump"));
        Assert.Equal(Game.Commands, game.Run("wait x"));
        // The two bad commands ran no frame, so the count stays at the 1 that construction ran.
        Assert.Equal(1, Time.frameCount);
    }

    [Fact]
    public void PlayerMovesButNotWhileShooting()
    {
        var game = new Game();
        game.Run("right 1");
        // Fifty frames of "right" are expected to move the player 4.5 units from x 0.
        Assert.Equal(4.5f, game.player.transform.position.x, 2);
        Input.Hold("left", "space");
        World.Frame();
        Assert.Equal(4.5f, game.player.transform.position.x, 2);
    }

    [Fact]
    public void SpaceHitsOnlyAlongAChosenDirection()
    {
        var game = new Game();
        var target = Targets(game)[0];
        // Space with no direction held leaves the target at its starting 0.2, though the shot
        // effect plays.
        game.Run("space");
        Assert.Equal(0.2f, target.m_healthBar.getHealth());
        Assert.True(game.player.m_ps.isPlaying);
        Input.Hold("left", "up");
        World.Frame();
        // One frame with no keys, so the direction chosen by left and up must outlast the key
        // release.
        game.Run("wait");
        game.Run("space");
        Assert.InRange(target.m_healthBar.getHealth(), 0.4f, 0.5f);
        Assert.NotEqual(Color.white, target.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void HealedTargetGivesHealthAndRisesAway()
    {
        for (var tries = 0; tries < 10; tries++)
        {
            var game = new Game();
            var target = Targets(game)[0];
            game.Run("wait 8");
            game.Run("up");
            var fill = 0f;
            // Records the fill before each shot, so after the loop fill is the bar before the shot
            // that resolved the target.
            for (var i = 0; i < 3 && !Resolved(target); i++)
            {
                fill = game.bar.health.fillAmount;
                game.Run("space");
            }
            if (!target.isHealed())
                continue;
            // The expected 0.0004 is one frame of drain: 500 frames take the bar from 1 to 0.8 in
            // EmptyBarKillsThePlayer.
            Assert.Equal(fill + 0.15f - 0.0004f, game.bar.health.fillAmount, 3);
            Assert.Equal(new Color(0, 1, 0), game.bar.health.color);
            Assert.True(target.m_ps.isPlaying);
            game.Run("wait 0.5");
            Assert.Equal(6.25f, target.transform.position.y, 2);
            game.Run("wait 0.5");
            Assert.Empty(Shown());
            Assert.Equal(Color.white, target.GetComponent<Renderer>().material.color);
            Assert.True(target.isHealed());
            game.Run("wait 82");
            // After 82 more seconds the target is expected back at health 0.2, at y 2 and not
            // healed.
            Assert.Equal((0.2, 2f, false), (Math.Round(target.m_healthBar.getHealth(), 3), target.transform.position.y, target.isHealed()));
            return;
        }
        Assert.Fail("no target was healed in ten tries");
    }

    [Fact]
    public void OverfilledTargetDiesAndCostsThePlayer()
    {
        var game = new Game();
        var target = Targets(game)[0];
        game.Run("wait 5");
        game.Run("up");
        var fill = 0f;
        for (var i = 0; i < 4 && !target.isDead(); i++)
        {
            fill = game.bar.health.fillAmount;
            game.Run("space");
            // The target is expected to die exactly when its health reaches 0.93.
            Assert.Equal(target.m_healthBar.getHealth() >= 0.93f, target.isDead());
        }
        Assert.Equal(fill - 0.25f - 0.0004f, game.bar.health.fillAmount, 3);
        Assert.Equal(new Color(1, 0, 0), game.bar.health.color);
        Assert.Equal(Color.black, target.GetComponent<Renderer>().material.color);
        Assert.False(target.m_bar.activeSelf);
        game.Run("wait 1");
        // After 50 frames the green channel is expected to be back near full after the red damage
        // flash.
        Assert.InRange(game.bar.health.color.g, 0.99f, 1f);
    }

    [Fact]
    public void EmptyBarKillsThePlayer()
    {
        var game = new Game();
        game.Run("wait 10");
        Assert.Equal(0.8f, game.bar.health.fillAmount, 2);
        // At 0.0004 a frame the bar empties after 2500 frames, or 50 s; 10 s plus 41 s passes that
        // point.
        game.Run("wait 41");
        Assert.Contains("text 1", game.Screen());
        Assert.Equal(Color.black, game.player.GetComponent<Renderer>().material.color);
        Assert.False(game.player.m_bar.activeSelf);
        game.Run("right 1");
        game.Run("up");
        game.Run("space");
        // With the player dead, moving and shooting change nothing.
        Assert.Equal(0, game.player.transform.position.x);
        Assert.Equal(0.2f, Targets(game)[0].m_healthBar.getHealth());
        Assert.False(game.player.m_ps.isPlaying);
    }

    [Fact]
    public void PoolShowsTheNextTargetEveryTenSeconds()
    {
        var game = new Game();
        var targets = Targets(game);
        Assert.Equal(9, targets.Count);
        Assert.All(targets, target => Assert.Same(game.pool.transform, target.transform.parent));
        Assert.Same(targets[0], Assert.Single(Shown()));
        targets[0].gameObject.SetActive(false);
        game.Run("wait 10");
        Assert.Same(targets[1], Assert.Single(Shown()));
        Assert.InRange(targets[1].transform.position.x, -9, 9);
        Assert.NotEqual(0, targets[1].transform.position.x);
        // Together with the first 10 s, this gives 90.5 s in all, after which all nine are
        // expected shown.
        game.Run("wait 80.5");
        Assert.Equal(9, Shown().Length);
    }

    [Fact]
    public void AllTargetsDeadEndsTheRound()
    {
        var game = new Game();
        Targets(game).ForEach(target => HitUntil(target, t => t.isDead()));
        // The targets were killed directly, so these commands run the frames in which the end of
        // the round is noticed.
        game.Run("up");
        game.Run("space");
        Assert.Contains("text 2", game.Screen());
        var fill = game.bar.health.fillAmount;
        game.Run("wait 60");
        // After the round ends the bar no longer drains.
        Assert.Equal(fill, game.bar.health.fillAmount);
        game.texts.changeText(1);
        // Asking for text 1 after the round ends is expected to leave text 2 shown.
        Assert.Contains("text 2", game.Screen());
    }

    [Fact]
    public void PoolEndsOnlyWhenAllAreResolved()
    {
        var game = new Game();
        var targets = Targets(game);
        HitUntil(targets[1], t => t.isDead());
        targets.Skip(2).ToList().ForEach(target => HitUntil(target, Resolved));
        // Target 0 is still unresolved, so allHealed is expected to return 0; with it resolved, 3
        // means a mix, matching the text indices in Game.
        Assert.Equal(0, game.pool.allHealed());
        HitUntil(targets[0], Resolved);
        Assert.Equal(3, game.pool.allHealed());
        for (var tries = 0; tries < 10; tries++)
        {
            game = new Game();
            targets = Targets(game);
            targets.ForEach(target => HitUntil(target, Resolved));
            if (targets.All(target => target.isHealed()))
            {
                // Code 4 means all nine were healed, and every healed target's effect is expected
                // to loop.
                Assert.Equal(4, game.pool.allHealed());
                Assert.All(targets, target => Assert.True(target.m_ps.loop));
                return;
            }
        }
        Assert.Fail("no round had all nine healed in ten tries");
    }
}
