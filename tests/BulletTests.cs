/*
 * Drives the player's weapon through Play's command helpers and checks what each BulletType does
 * once fired: flight and growth, damage, chaining, explosions, blanks, backfires and the
 * boomerang. Each test starts a quiet game, waits out the opening reload with Ready, hands the
 * weapon one chosen type and fires it with Fire. It then reads enemy health through HealthScript,
 * spawned effects by their clone names and private fields by reflection, and pins enemies by
 * setting movSpeed to zero where position matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class BulletTests
{
    /// <summary>Fires the type once the reload at the start is over; the player's bullet, if it lives.</summary>
    static BulletScript Fire(BulletType type, float x = 1, float z = 0)
    {
        Run($"aim {x} {z}", "wait 0.35");
        Hand(type);
        Run("shoot", "wait 0.05");
        // Only a bullet whose gun is the player counts, so enemy shots are ignored; null means no
        // player bullet is alive after the shot, as the Blank and Backfire tests expect.
        return All<BulletScript>().FirstOrDefault(b => b.gun == Player.gameObject);
    }

    static void Ready() => Run("aim 1 0", "wait 1");

    /// <summary>
    /// Instantiate names each copy after its prefab with a (Clone) suffix, so this counts live
    /// instances of the named prefab.
    /// </summary>
    static int Made(string name) => All<Transform>().Count(t => t.name == name + "(Clone)");
    static int Hp(EnemyScript e) => e.GetComponent<HealthScript>().Health;

    [Fact]
    public void ABulletGrowsFliesStraightHurtsOnceAndPops()
    {
        Game(quiet: true);
        Ready();
        var enemy = Enemy(0, 7, 0);
        var bullet = Fire(BulletType.Bullet);
        float start = bullet.transform.localScale.x;
        Run("wait 0.3");
        Assert.Equal(0, bullet.transform.position.z, 3);
        Assert.True(bullet.transform.localScale.x > start);
        Run("wait 0.3");
        Assert.Equal(2, Hp(enemy));
        Assert.DoesNotContain(All<BulletScript>(), b => b.gun == Player.gameObject);
        Assert.Equal(1, Made("Pop"));
    }

    [Fact]
    public void AnElectricalBulletChainsThroughTheEnemiesAndLosesASecondAHit()
    {
        Game(quiet: true);
        Ready();
        var a = Enemy(0, 7, 3);
        var b = Enemy(0, 7, -3);
        var bullet = Fire(BulletType.Electrical);
        float life = Get<float>(bullet, "lifeTime");
        Run("wait 1");
        Assert.True(Hp(a) < 3 && Hp(b) < 3);
        // Enemies start at 3 and each hit costs a point, so 6 - Hp(a) - Hp(b) is the number of
        // hits; with both at 2 after the 1 s wait, lifeTime must be life - 1 - 2.
        Assert.Equal(life - 1 - (6 - Hp(a) - Hp(b)), Get<float>(bullet, "lifeTime"), 0.02f);
    }

    [Fact]
    public void ExplosiveAndNukeExplodeOnAHitOrAtTheEndOfLife()
    {
        Game(quiet: true);
        Ready();
        var hit = Enemy(0, 7, 0);
        var near = Enemy(0, 8, 2.5f);
        var far = Enemy(0, 7, 9);
        Fire(BulletType.Explosive);
        var show = Run("wait 0.4", "show");
        // The struck enemy and the one about 2.7 units from it both drop from 3 to 1, while the
        // one 9 units away keeps all 3.
        Assert.Equal(new[] { 1, 1, 3 }, new[] { Hp(hit), Hp(near), Hp(far) });
        Assert.Equal(1, Made("Explosion"));
        Assert.Contains("explosion", show);

        var target = Enemy(0, -20, 5);
        Engine.Set(target, "movSpeed", 0f);
        var nuke = Fire(BulletType.Nuke, -1, 0);
        var outline = Get<MeshRenderer[]>(nuke, "outline")[0];
        Assert.Equal(Color.HSVToRGB((Mathf.Sin(Time.time) + 1) / 2, 1, 1), outline.sharedMaterial.GetColor("_OutlineColor"));
        Run("wait 2.1");
        Assert.DoesNotContain(All<BulletScript>(), b => b.gun == Player.gameObject);
        Assert.Equal(2, Made("Explosion"));
        // Going from 3 to -2 means 5 points reach the pinned target, and health is allowed below
        // zero.
        Assert.Equal(-2, Hp(target));
    }

    [Fact]
    public void ABlankPopsAtTheGunAndABackfireHurtsThePlayerAndExplodes()
    {
        Game(quiet: true);
        Ready();
        Assert.Null(Fire(BulletType.Blank));
        Assert.Equal(1, Made("Pop"));

        var enemy = Enemy(0, 3, 2);
        Engine.Set(enemy, "movSpeed", 0f);
        int health = PlayerHp.Health;
        Assert.Null(Fire(BulletType.Backfire));
        Assert.Equal(health - 1, PlayerHp.Health);
        Assert.Equal(2, Hp(enemy));
        Assert.Equal(1, Made("Explosion"));
    }

    [Fact]
    public void ABoomerangPassesItsShooterUntilItFirstTouchesSomethingAndWaitsBetweenHits()
    {
        Game(quiet: true);
        Ready();
        var enemy = Enemy(0, 1.5f, 0.2f);
        Engine.Set(enemy, "movSpeed", 0f);
        // Putting shootPos on the player starts the boomerang inside its shooter; the unchanged
        // player health below shows it passes through.
        Get<Transform>(Weapon, "shootPos").position = Player.transform.position;
        int health = PlayerHp.Health;
        var boomerang = Fire(BulletType.Boomerang);
        Run("wait 0.1");
        Assert.Equal(health, PlayerHp.Health);
        Assert.Equal(2, Hp(enemy));
        Assert.True(Get<float>(boomerang, "lifeTime") < 2 - 1);
        Assert.NotEqual(Vector3.right, boomerang.direction.normalized);

        var body = Player.GetComponent<Collider>();
        Call(boomerang, "OnTriggerEnter", body);
        Assert.Equal(health, PlayerHp.Health);
        // The 0.35 s wait outlasts the pause between hits, so the second touch of the player's
        // collider must now cost a point.
        Run("wait 0.35");
        Call(boomerang, "OnTriggerEnter", body);
        Assert.Equal(health - 1, PlayerHp.Health);
    }
}
