/*
 * Covers the scenes around a run: death leading from Game to End and the End scene's score tally,
 * button highlight and navigation between Title and Credits, the tutorial overlay that fades in
 * and slows time while its key is held, and audio and the roulette ball moving with the frames.
 * Scene changes are read from Engine.SceneName after click commands.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class MenuTests
{
    [Fact]
    public void DeathEndsTheRunAndTheEndSceneTalliesTheScore()
    {
        Game(quiet: true);
        Run("wait 2.5");
        PlayerHp.Health -= 5;
        Enemy(0, 14, 0).GetComponent<HealthScript>().Health = 0;
        PlayerHp.Health = 0;
        Run("wait 1.9");
        Assert.Equal("Game", Engine.SceneName);
        Run("wait 0.2");
        Assert.Equal("End", Engine.SceneName);
        // The 2.5 s wait plus the 0.05 s after clicking Play count as 2 seconds alive, so part
        // seconds are dropped.
        Assert.Equal(2, PlayerRunData.secondsAlive);
        Assert.Equal(20, PlayerRunData.highestHP);
        Assert.Equal(1, PlayerRunData.enemiesKilled);
        var show = Run("wait 4", "show");
        Assert.Contains("label Time: \"+ 2s\"", show);
        Assert.Contains("label Health: \"+ 20$\"", show);
        Assert.Contains("label Kills: \"X 1\"", show);
        // Score is seconds alive plus highest HP, times kills: (2 + 20) * 1 = 22 here, and (1000 +
        // 20) * 50 = 51000 for the figures set below.
        Assert.Contains("label Score: \"22\"", show);
        Run("click Restart", "wait 0.05");
        Assert.Equal("Title", Engine.SceneName);

        // Each phase lands on the full figure, not one frame short of it.
        PlayerRunData.secondsAlive = 1000; PlayerRunData.enemiesKilled = 50;
        PlayerRunData.EndRun();
        show = Run("wait 4", "show");
        Assert.Contains("label Time: \"+ 1000s\"", show);
        Assert.Contains("label Kills: \"X 50\"", show);
        Assert.Contains("label Score: \"51000\"", show);

        // A second run: the first run's table has left the spawner's events.
        Run("click Restart", "wait 0.05", "click Play", "wait 0.05");
        Assert.Single(FixedWaveSpawner.EndWave.GetInvocationList(), d => d.Target is RouletteTable);
    }

    [Fact]
    public void ButtonsGlowWhileHighlightedAndLeadBetweenTheMenus()
    {
        Title();
        // show marks a highlighted button with (dot); hovering must add it and leaving must clear
        // it.
        Assert.Contains("button Play (dot)", Run("hover Play", "wait 0.05", "show"));
        Assert.DoesNotContain("(dot)", Run("leave Play", "wait 0.05", "show"));
        Run("click Credits", "wait 0.05");
        Assert.Equal("Credits", Engine.SceneName);
        Run("click Back", "wait 0.05");
        Assert.Equal("Title", Engine.SceneName);
    }

    [Fact]
    public void HoldingTheTutorialKeyFadesItInAndSlowsTime()
    {
        Game(quiet: true);
        var image = Get<UnityEngine.UI.Image>(Find<HowToPlay>(), "tut");
        Run("tutorial on", "wait 0.5");
        Assert.True(image.color.a > 0.95f);
        Assert.Equal(0.01f, Time.timeScale);
        Run("tutorial off", "wait 0.5");
        Assert.True(image.color.a < 0.05f);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void FootstepsMusicAndTheBallMoveWithTheFrames()
    {
        Game(quiet: true);
        var music = All<AudioSource>().First(s => s.name == "Music");
        var ball = Get<GameObject>(Find<RouletteTable>(), "ball").transform;
        Run("show", "wait 1.45");
        Assert.Equal(0.3f, music.volume, 1);
        var turn = ball.rotation;
        var show = Run("move 1 0", "wait 1", "show");
        Assert.Contains("step", show);
        Assert.NotEqual(turn, ball.rotation);
        var feet = Get<AudioSource[]>(Player.GetComponent<PlayerAudio>(), "footstepSources");
        Assert.Contains(feet, s => s.isPlaying && s.volume > 0.3f);
    }
}
