/*
 * Tests the player's controls: running speed and facing, slowing on the deceleration curve and
 * under the roulette's move multiplier, aim with guns orbiting the player, shooting chips from the
 * hand, reloading at a cost of health, and how PopulateHand weighs bullet chances. Input comes
 * through Play's move, aim, mouse, shoot and reload commands, and private fields are read or set
 * by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class PlayerTests
{
    [Fact]
    public void MoveRunsAlongTheStickAndFacesItsWay()
    {
        Game(quiet: true);
        Run("move 1 0", "wait 1");
        var body = Player.GetComponent<Rigidbody>().velocity;
        Assert.True(Player.transform.position.x > 2);
        Assert.Equal(1, Player.transform.position.y, 3);
        Assert.Equal(0, body.z, 3);
        Assert.Equal(8 * Get<float>(Player, "moveMult"), body.magnitude, 1);
        Near(Vector3.right, Get<GameObject>(Player, "art").transform.forward);
    }

    [Fact]
    public void MoveSlowsOnTheSlowDownCurveUnderTheDeadzoneAndFollowsTheRoulette()
    {
        Game(quiet: true);
        // A curve that is 0 throughout must stop the body outright once the stick drops below the
        // deadzone.
        Engine.Set(Player, "deccelCurve", AnimationCurve.Constant(0, 1, 0));
        RouletteTable.EffectChoosen(new ChanceAffect { playerMove = 0.5f, additionalSpawn = new List<FixedWaveSpawner.EnemyGroup>() });
        Run("move 0 1", "wait 1");
        Assert.Equal(8 * 0.5f * 0.5f, Player.GetComponent<Rigidbody>().velocity.z, 1);
        Run("move 0 0", "wait 0.2");
        // The stored input still lags above zero while velocity is already 0, so the stop comes
        // from the curve set above.
        Assert.True(Get<Vector2>(Player, "input").magnitude > 0);
        Assert.Equal(0, Player.GetComponent<Rigidbody>().velocity.magnitude, 3);
    }

    [Fact]
    public void AimKeepsAUnitDirectionAndTheGunsOrbitOnIt()
    {
        Game(quiet: true);
        Run("aim 0 1", "wait 0.5");
        foreach (var gun in Get<Animator[]>(Weapon, "guns"))
        {
            // Each gun sits one unit out along the aim and points along it, while the lookahead
            // sits three units out.
            Near(Player.transform.position + new Vector3(0, 0, 1), gun.transform.position);
            Near(Vector3.forward, gun.transform.forward);
        }
        Near(Player.transform.position + new Vector3(0, 0, 3), Find<LookaheadPosition>().transform.position);
        // With the stick at zero the mouse steers the aim: a move of 200 along x must turn it
        // mostly to +x at unit length.
        Run("aim 0 0", "mouse 200 0", "wait 0.5");
        Assert.Equal(1, Get<Vector2>(Weapon, "aimDirection").magnitude, 3);
        Assert.True(Get<Vector2>(Weapon, "aimDirection").x > 0.8f);
    }

    [Fact]
    public void ShootFiresTheBottomChipAlongTheAimAndWaitsForTheFireRate()
    {
        Game(quiet: true);
        Run("aim 1 0", "wait 1.5", "show");
        Hand(BulletType.Explosive, BulletType.Bullet);
        // The second shot falls within the fire-rate wait, so only the bottom chip, Explosive,
        // leaves the hand.
        var show = Run("shoot", "wait 0.05", "shoot", "wait 0.05", "show");
        var bullet = Assert.Single(All<BulletScript>());
        Assert.Equal(BulletType.Explosive, bullet.type);
        Near(Vector3.right, bullet.direction);
        Assert.True(bullet.transform.position.x > 2);
        Assert.Equal(new[] { BulletType.Bullet }, Weapon.hand);
        Assert.Contains("gunshot", show);
        // The ammo UI still counts from the six chips loaded at the start, one fewer after the
        // shot.
        Assert.Equal(5, Get<HealthUIManager>(Weapon, "ammoUI").chips.Count);
        Run("wait 0.3", "shoot", "wait 0.05", "shoot", "wait 0.05");
        Assert.Empty(Weapon.hand);
        Run("wait 0.3", "shoot", "wait 0.05");
        Assert.Equal(6, Weapon.hand.Count);
    }

    [Fact]
    public void ReloadRollsSixAndCostsHealth()
    {
        Game(quiet: true);
        Run("wait 1.5", "show");
        int health = PlayerHp.Health;
        var bar = Get<UnityEngine.UI.Image>(Weapon, "reloadVisual");
        var show = Run("reload", "wait 0.5");
        Assert.Equal(6, Weapon.hand.Count);
        // The reload costs one point and shows reloadVisual about half filled 0.5 s in, hidden
        // again a second later.
        Assert.Equal(health - 1, PlayerHp.Health);
        Assert.True(bar.gameObject.activeSelf);
        Assert.InRange(bar.fillAmount, 0.4f, 0.6f);
        Assert.Contains("reload", Run("show"));
        var chips = Get<HealthUIManager>(Weapon, "ammoUI").chips;
        Assert.Equal(Weapon.hand.Count, chips.Count);
        Run("wait 1");
        Assert.False(bar.gameObject.activeSelf);
        // The chips show each type's model, bottom chip first.
        for (int i = 0; i < 6; i++)
            Assert.StartsWith(Weapon.hand[i] + " Model", chips[5 - i].transform.GetChild(1).name);
        // Enabling the weapon again reloads, and it keeps one handler on the roulette's event.
        int handlers = RouletteTable.EffectChoosen.GetInvocationList().Length;
        Weapon.enabled = false;
        Weapon.enabled = true;
        Assert.Equal(health - 2, PlayerHp.Health);
        Assert.Equal(handlers, RouletteTable.EffectChoosen.GetInvocationList().Length);
    }

    [Fact]
    public void PopulateHandWeighsChancesByTheEffectAndFallsBackToBullet()
    {
        Game(quiet: true);
        // With every chance at -1 no type can be picked, so every slot falls back to Bullet.
        foreach (var type in Weapon.bulletChances.Keys.ToList()) Weapon.bulletChances[type] = -1;
        Weapon.PopulateHand();
        Assert.All(Weapon.hand, t => Assert.Equal(BulletType.Bullet, t));

        foreach (var type in Weapon.bulletChances.Keys.ToList()) Weapon.bulletChances[type] = 50;
        // Only the seventh weight is non-zero, so with equal chances of 50 more than 100 of the
        // 120 chips drawn over 20 hands must be Nuke.
        var hand = new float[] { 0, 0, 0, 0, 0, 0, 10 };
        RouletteTable.EffectChoosen(new ChanceAffect { hand = hand, additionalSpawn = new List<FixedWaveSpawner.EnemyGroup>() });
        int nukes = 0;
        for (int i = 0; i < 20; i++)
        {
            Weapon.PopulateHand();
            nukes += Weapon.hand.Count(t => t == BulletType.Nuke);
        }
        Assert.True(nukes > 100, $"{nukes} nukes in 120");
    }
}
