/*
 * Drives a quiet game session through the Play helpers: time advances with Run("wait …"), private
 * fields are read with Get and written with Engine.Set. The tests check the roulette's camera
 * sequence and effect application, how the table's angle picks a slot and its glow, the ball
 * height, zoom limits and the hurt camera shake.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;
using static Play;

public class TableTests
{
    /// <summary>
    /// Joins the names of the enabled virtual cameras, so a single active camera compares equal to
    /// its bare name.
    /// </summary>
    static string Cameras() => string.Join(", ", All<CinemachineVirtualCamera>().Where(c => c.enabled).Select(c => c.name));

    [Fact]
    public void TheRouletteSpinsAtAWaveEndAndAppliesTheSlotItStopsOn()
    {
        Game(quiet: true);
        ChanceAffect chosen = null;
        // The static event hands over the chosen effect, which later asserts compare against
        // player, weapon and health multipliers.
        RouletteTable.EffectChoosen += a => chosen = a;
        Assert.Equal("TransitionCam", Cameras());
        var ball = Get<GameObject>(Find<RouletteTable>(), "ball").transform;
        var at = ball.position;
        Run("wait 0.1");
        Assert.Equal("RouletteCam", Cameras());
        Assert.NotEqual(at, ball.position);
        Run("wait 3.5");
        Assert.NotNull(chosen);
        Assert.Equal("PlayerCam", Cameras());
        Assert.Contains($"label Mode: \"{chosen.text}\"", Run("show"));
        Assert.Equal(chosen.playerMove, Get<float>(Player, "moveMult"));
        Assert.Equal(chosen.playerRateMult, Get<float>(Weapon, "fireRateMult"));
        Assert.Equal(chosen.healthAddMult, PlayerHp.addMult);

        var slots = Get<List<ChanceAffect>>(Find<RouletteTable>(), "effectsBySlot");
        FixedWaveSpawner.EndWave(false);
        // Checked by reference: ending a wave must rebuild the slot list, not keep the old one.
        Assert.NotSame(slots, Get<List<ChanceAffect>>(Find<RouletteTable>(), "effectsBySlot"));
        Run("wait 0.2");
        Assert.Equal("RouletteCam", Cameras());
    }

    [Fact]
    public void TheSlotIsTheRoundedAngleLessOneAndItGlows()
    {
        Game(quiet: true);
        Run("wait 4");
        var table = Find<RouletteTable>();
        var slots = Get<List<ChanceAffect>>(table, "effectsBySlot");
        ChanceAffect chosen = null;
        RouletteTable.EffectChoosen += a => chosen = a;
        // Each pair gives an angle and its expected slot index: 100 gives 1, 10 gives 0 and 350
        // gives 7.
        foreach (var (angle, slot) in new[] { (100f, 1), (10f, 0), (350f, 7) })
        {
            Engine.Set(table, "angle", angle);
            table.ChanceOutput();
            Assert.Same(slots[slot], chosen);
        }
        Engine.Set(table, "angle", 100f);
        Run("wait 0.02");
        var glows = Get<List<RouletteTable.TwoMeshRenderer>>(table, "slots").Select(s => s.glow.gameObject.activeSelf).ToArray();
        // Eight slots, and only slot 1 glows for angle 100.
        Assert.Equal(new[] { false, true, false, false, false, false, false, false }, glows);
        Assert.Equal(slots[1].color, Get<List<RouletteTable.TwoMeshRenderer>>(table, "slots")[1].glow.material.GetColor("_Color"));

        // On a raised table the ball rests at ballDefaultY above it.
        table.transform.position += Vector3.up * 5;
        Run("wait 1");
        Assert.Equal(5.5f, Get<GameObject>(table, "ball").transform.position.y, 2);
    }

    [Fact]
    public void ZoomStaysWithinItsBoundsAndAHurtShakesTheCamera()
    {
        Game(quiet: true);
        var offset = Find<CinemachineTransposer>();
        Run("zoom 2");
        // From 15, zoom 2 gives 17; zoom 10 stops at 19, zoom -6 gives 13 and zoom -3 stops at 12.
        Assert.Equal(17, offset.m_FollowOffset.magnitude, 3);
        Run("zoom 10");
        Assert.Equal(19, offset.m_FollowOffset.magnitude, 3);
        Run("zoom -6");
        Assert.Equal(13, offset.m_FollowOffset.magnitude, 3);
        Run("zoom -3");
        Assert.Equal(12, offset.m_FollowOffset.magnitude, 3);
        // The direction stays fixed; (0,12,-9) has length 15, so dividing gives a unit vector.
        Near(new Vector3(0, 12, -9) / 15, offset.m_FollowOffset.normalized);

        PlayerHp.Health -= 5;
        // Losing health fires a downward impulse of y -1.
        Assert.Equal(-1, CinemachineImpulseSource.LastImpulse.Value.y, 3);
    }
}
