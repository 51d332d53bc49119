using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes and drives them with the example's own commands.</summary>
static class Play
{
    public static void Title(int seed = 1)
    {
        // Static events outlive a scene as they do in the engine; each test starts a fresh run.
        RouletteTable.EffectChoosen = null; RouletteTable.StartSpin = null; RouletteTable.EndSpin = null;
        FixedWaveSpawner.StartWave = null; FixedWaveSpawner.EndWave = null;
        Host.Start(seed);
    }

    /// <summary>The Game scene, entered from the title; with quiet set, no waves come.</summary>
    public static void Game(int seed = 1, bool quiet = false)
    {
        Title(seed);
        Run("click Play", "wait 0.05");
        enemies = Find<FixedWaveSpawner>().enemyPrefabs;
        if (!quiet) return;
        Object.Destroy(Find<FixedWaveSpawner>().gameObject);
        foreach (var effect in Get<System.Collections.Generic.List<ChanceAffect>>(Find<RouletteTable>(), "effects")) effect.additionalSpawn.Clear();
    }

    public static string Run(params string[] lines) => string.Concat(lines.Select(Host.Command));
    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    public static PlayerMove Player => Find<PlayerMove>();
    public static HealthScript PlayerHp => Player.GetComponent<HealthScript>();
    public static PlayerWeapon Weapon => Player.GetComponent<PlayerWeapon>();

    public static T Get<T>(object o, string field)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new System.ArgumentException(field);
    }

    public static object Call(object o, string method, params object[] args) =>
        o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    /// <summary>An enemy of the spawner's list (0 ranged, 1 melee) made where it is wanted.</summary>
    public static EnemyScript Enemy(int kind, float x, float z)
    {
        return Object.Instantiate(EnemyPrefab(kind), new Vector3(x, 1, z), Quaternion.identity).GetComponent<EnemyScript>();
    }

    public static GameObject EnemyPrefab(int kind) => enemies[kind];
    static GameObject[] enemies;

    public static void Hand(params BulletType[] hand) => Weapon.hand = hand.ToList();

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
}
