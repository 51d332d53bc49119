/*
 * Checks HealthScript on the player: its Hurt, Heal and Death events and a floating HitText on
 * each change, and the HealthStack chip UI, which adds chips on heal, removes them from the bottom
 * on hurt and plays a sound as chips land. Health is changed by assigning the Health property
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class HealthTests
{
    [Fact]
    public void HurtHealAndDeathRaiseTheirEventsWithAFloatingHitText()
    {
        Game(quiet: true);
        Run("wait 1.2", "show");
        var hp = PlayerHp;
        var seen = new List<string>();
        hp.Hurt += n => seen.Add("hurt " + n);
        hp.Heal += n => seen.Add("heal " + n);
        hp.Death += () => seen.Add("death");

        hp.Health -= 2;
        var text = Assert.Single(All<HitText>());
        Near(Player.transform.position + Vector3.up * 3.5f, text.transform.position);
        var show = Run("wait 0.05", "show");
        // A loss of 2 is shown as -2000 and the remaining 18 as 18000$, so shown figures are
        // points times 1000.
        Assert.Contains("label HitText(Clone): \"-2000\"", show);
        Assert.Contains("label HP: \"18000$\"", show);
        Assert.Contains("hurt", show);
        Assert.True(Get<Renderer[]>(hp, "flashers")[0].material.GetColor("_FlashColor").r > 0);
        float y = text.transform.position.y;
        Run("wait 0.8");
        Assert.True(text.transform.position.y < y);
        Assert.InRange(Get<TMPro.TextMeshPro>(text, "worldText").alpha, 0.01f, 0.9f);
        Near((text.transform.position - Camera.main.transform.position).normalized, text.transform.forward);
        Run("wait 0.2");
        Assert.False(text);

        hp.Health += 2;
        hp.Health += 1;
        hp.Health = 0;
        hp.Health = -1;
        // Death is raised once, on reaching 0; the later drop from 0 to -1 is only a hurt of 1.
        Assert.Equal(new[] { "hurt 2", "heal 2", "hurt 21", "death", "hurt 1" }, seen);
    }

    [Fact]
    public void TheChipStackGrowsOnHealShrinksFromTheBottomOnHurtAndChipsLandWithASound()
    {
        Game(quiet: true);
        Run("wait 2", "show");
        var stack = All<HealthUIManager>().First(m => m.name == "HealthStack");
        Assert.All(stack.GetComponents<AudioSource>(), s => Assert.True(s.isPlaying));
        int count = stack.chips.Count;
        PlayerHp.Health -= 3;
        PlayerHp.Health += 3;
        Run("wait 0.15");
        var top = stack.chips[0];
        // chips[0] is the top chip, and each chip rests 0.1 above the one beneath it.
        Assert.Equal(new Vector3(0, 0.1f, 0), top.lowestPos - stack.chips[1].lowestPos);
        Assert.True(top.transform.position.y > top.lowestPos.y);
        var show = Run("wait 0.6", "show");
        Assert.Equal(count, stack.chips.Count);
        Assert.Equal(0.3f, top.pitchShift, 3);
        Assert.Equal(top.lowestPos, top.transform.position);
        Assert.Contains("chip", show);

        var bottom = stack.chips.Last();
        PlayerHp.Health -= 2;
        Run("wait 0.5");
        // Losing 2 removes the bottom chips, and the rest slide down until the lowest rests at the
        // stack's own position.
        Assert.False(bottom);
        Assert.Equal(count - 2, stack.chips.Count);
        Near(top.lowestPos, top.transform.position);
        Near(stack.transform.position, stack.chips.Last().transform.position);
    }
}
