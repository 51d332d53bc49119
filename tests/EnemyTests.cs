/*
 * Checks enemy behaviour and the wave spawner: chasing, attacking, fleeing and returning, ranged
 * and melee attacks, death with its camera impulse, heal and kill count, and how FixedWaveSpawner
 * spawns authored waves and generates new ones. Enemies come from Play.Enemy at chosen spots,
 * roulette effects are applied by invoking RouletteTable.EffectChoosen directly, and private
 * spawner methods are called by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;
using static Play;

public class EnemyTests
{
    static HealthScript Hp(Component c) => c.GetComponent<HealthScript>();

    [Fact]
    public void AnEnemyChasesAttacksAndDiesHealingThePlayer()
    {
        Game(quiet: true);
        Run("wait 1");
        var enemy = Enemy(0, 14, 0);
        Run("wait 0.5");
        // Play.Enemy places enemies at y 1, and the chase must keep that height while x falls
        // toward the player.
        Assert.Equal(EnemyScript.EnemyState.Chasing, enemy.state);
        Assert.True(enemy.transform.position.x < 14);
        Assert.Equal(1, enemy.transform.position.y, 3);
        Near(-Vector3.right, Get<GameObject>(enemy, "art").transform.forward);
        Run("wait 2");
        Assert.Equal(EnemyScript.EnemyState.Attacking, enemy.state);

        CinemachineImpulseSource.LastImpulse = null;
        Hp(enemy).Health -= 2;
        // LastImpulse is cleared first so the value read comes from this hit: 2 damage must give
        // an impulse whose y is -0.2.
        Assert.Equal(-0.2f, CinemachineImpulseSource.LastImpulse.Value.y, 3);
        Assert.Equal("hit", Get<Animator[]>(enemy, "animator")[0].state);
        int health = PlayerHp.Health, kills = PlayerRunData.enemiesKilled;
        Hp(enemy).Health -= 1;
        // The killing point must heal the player by 2 and add one kill to PlayerRunData.
        Assert.Equal(health + 2, PlayerHp.Health);
        Assert.Equal(kills + 1, PlayerRunData.enemiesKilled);
        Assert.Equal("death", Get<Animator[]>(enemy, "animator")[0].state);
        // The dead enemy must still exist 0.4 s after death and be gone by 0.6 s, leaving an Enemy
        // Pop behind.
        Run("wait 0.4");
        Assert.True(enemy);
        Run("wait 0.2");
        Assert.False(enemy);
        Assert.Contains(All<Transform>(), t => t.name == "Enemy Pop(Clone)");
    }

    [Fact]
    public void AnEnemyTooCloseFleesThenReturnsThenAttacksAgain()
    {
        Game(quiet: true);
        var enemy = Enemy(0, 3, 0);
        Run("wait 0.1");
        Assert.Equal(EnemyScript.EnemyState.Flee, enemy.state);
        Assert.True(enemy.GetComponent<Rigidbody>().velocity.x > 0);
        var seen = new List<EnemyScript.EnemyState>();
        // Frames are stepped one at a time, at most 300, and each state is recorded when first
        // seen, so the check below tests both which states occur and their order.
        for (int i = 0; i < 300 && enemy.state != EnemyScript.EnemyState.Attacking; i++)
        {
            Engine.Frame();
            if (!seen.Contains(enemy.state)) seen.Add(enemy.state);
        }
        Assert.Equal(new[] { EnemyScript.EnemyState.Flee, EnemyScript.EnemyState.Return, EnemyScript.EnemyState.Attacking }, seen);
        Assert.True(enemy.transform.position.x > 7.5f);

        RouletteTable.EffectChoosen(new ChanceAffect { enemyMove = 0.5f, additionalSpawn = new List<FixedWaveSpawner.EnemyGroup>() });
        // With acceleration pinned at 1 and acceldeccelSpeed zeroed, the enemy must run at its
        // speed of 4 scaled by enemyMove 0.5, that is 2.
        Engine.Set(enemy, "acceleration", 1f);
        Engine.Set(enemy, "acceldeccelSpeed", Vector2.zero);
        Run("wait 0.05");
        Assert.Equal(4 * 0.5f, enemy.GetComponent<Rigidbody>().velocity.magnitude, 2);
    }

    [Fact]
    public void ARangedEnemyShootsThePlayerAndNotItself()
    {
        Game(quiet: true);
        RouletteTable.EffectChoosen(new ChanceAffect { enemyRateMult = 0.5f, additionalSpawn = new List<FixedWaveSpawner.EnemyGroup>() });
        Run("wait 1");
        var enemy = Enemy(0, 8, 0);
        int health = PlayerHp.Health;
        Run("wait 3.7");
        Assert.True(PlayerHp.Health < health);
        // The ranged enemy keeps its full 3 health, so none of its own shots hit it.
        Assert.Equal(3, Hp(enemy).Health);
        Assert.Equal("attack", Get<Animator[]>(enemy, "animator")[0].state);
        Assert.InRange(Get<float>(enemy.GetComponent<EnemyWeapon>(), "timer"), 0, 1.5f);
    }

    [Fact]
    public void AMeleeEnemyHitsOnlyWithinItsRange()
    {
        Game(quiet: true);
        Run("wait 1");
        int health = PlayerHp.Health;
        var enemy = Enemy(1, 1.5f, 0);
        Run("wait 2.1");
        Assert.Equal(EnemyScript.EnemyState.Attacking, enemy.state);
        Assert.Equal(health - 1, PlayerHp.Health);
        Assert.Equal("attack", Get<Animator[]>(enemy, "animator")[0].state);

        // With meleeRange cut to 0.5, a direct Melee call must miss the player standing farther
        // away.
        Engine.Set(enemy.GetComponent<EnemyMelee>(), "meleeRange", 0.5f);
        enemy.GetComponent<EnemyMelee>().Melee();
        Assert.Equal(health - 1, PlayerHp.Health);
    }

    [Fact]
    public void WavesComeWhenTheLastIsClearedAndTheRouletteSpinsBetween()
    {
        Game();
        var spawner = Find<FixedWaveSpawner>();
        int ends = 0;
        FixedWaveSpawner.EndWave += _ => ends++;
        Run("wait 6");
        Assert.Equal("Wave 1", Scenes.WaveName);
        var first = Assert.Single(All<EnemyScript>()).transform.position;
        Assert.Contains(spawner.spawnPoints, p => (p.position - first).magnitude < 0.5f);
        Run("wait 3.5");
        var enemies = All<EnemyScript>();
        Assert.True(enemies.Length >= 3);
        foreach (var e in enemies) Hp(e).Health = 0;
        Run("wait 1");
        Assert.Equal(1, ends);
        // The dead enemies have left the roulette's event.
        Assert.DoesNotContain(RouletteTable.EffectChoosen.GetInvocationList(), d => d.Target is Object o && !o);
        Run("wait 6");
        Assert.Equal("Wave 2", Scenes.WaveName);
        Assert.Equal(0, Engine.Errors);
    }

    [Fact]
    public void GeneratedWavesGrowAndEveryThirdIsABossWave()
    {
        Game();
        var spawner = Find<FixedWaveSpawner>();
        var queen = spawner.queenPrefab;
        int tokens = spawner.waveTokens;
        for (int i = 1; i <= 5; i++)
        {
            Engine.Set(spawner, "currentWaveIndex", i);
            Call(spawner, "GenerateWave");
            var wave = spawner.waves.Last();
            // Each generated wave must add 3 or 4 to waveTokens.
            Assert.InRange(spawner.waveTokens - tokens, 3, 4);
            tokens = spawner.waveTokens;
            var groups = wave.enemyGroups.Where(g => g.enemyPrefab != queen).ToList();
            // The last ordinary group is left out of the size range because it takes whatever
            // tokens remain, as the sum check below requires.
            Assert.All(groups.Take(groups.Count - 1), g => Assert.InRange(g.enemyCount, 3, 5));
            // Index i builds wave i + 2, so boss waves fall at i = 1 and 4; wave 6 at i = 4 holds
            // 6 / 3 = 2 queens and spends 10 tokens on them, leaving tokens - 10 ordinary enemies,
            // never fewer than 0.
            bool boss = (i + 2) % 3 == 0;
            Assert.Equal(boss ? $"[//BOSS//] Wave {i + 2}" : $"Wave {i + 2}", wave.waveName);
            Assert.Equal(boss ? (i + 2) / 3 : 0, wave.enemyGroups.Where(g => g.enemyPrefab == queen).Sum(g => g.enemyCount));
            Assert.Equal(System.Math.Max(0, boss ? tokens - 10 : tokens), groups.Sum(g => g.enemyCount));
        }
    }

    [Fact]
    public void AnyGroupOfAWaveCanSpawnFirstAndASpawnerWithNoAuthoredWavesGeneratesThem()
    {
        Game(quiet: true);
        var spawner = new GameObject("Spawner").AddComponent<FixedWaveSpawner>();
        spawner.enemyPrefabs = new[] { EnemyPrefab(0), EnemyPrefab(1) };
        spawner.spawnPoints = new[] { Player.transform };
        var firsts = new HashSet<string>();
        for (int i = 0; i < 10; i++)
        {
            // Earlier enemies are destroyed and time passes so Find below can only see the new
            // wave's first enemy.
            foreach (var e in All<EnemyScript>()) Object.Destroy(e.gameObject);
            Run("wait 0.05");
            var wave = new FixedWaveSpawner.Wave
            {
                spawnInterval = new Vector2(10, 10),
                enemyGroups = new List<FixedWaveSpawner.EnemyGroup>
                {
                    new FixedWaveSpawner.EnemyGroup { enemyPrefab = EnemyPrefab(0), enemyCount = 1 },
                    new FixedWaveSpawner.EnemyGroup { enemyPrefab = EnemyPrefab(1), enemyCount = 1 },
                }
            };
            // SpawnWave is private, so it is invoked by reflection and its enumerator started as a
            // coroutine; the Find right after expects the first enemy to exist already.
            spawner.StartCoroutine((System.Collections.IEnumerator)Call(spawner, "SpawnWave", wave));
            firsts.Add(Find<EnemyScript>().name);
        }
        Assert.Equal(2, firsts.Count);
        // This spawner has no authored waves, yet after 5 s it must have generated and announced
        // Wave 1.
        Run("wait 5");
        Assert.Equal("Wave 1", Scenes.WaveName);
    }
}
