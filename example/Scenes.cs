// The scene data: the build's scene list, each scene built in code from the project's own classes
// with the values an inspector would hold. Art is blank: empty objects, plain renderers, named clips.
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static UnityEngine.AnimationCurve;

public static class Scenes
{
    public const int EnemyLayer = 8, EnemyBulletLayer = 9, PlayerBulletLayer = 10;

    public static readonly InputActionAsset Controls = new InputActionAsset();
    public static readonly InputAction Move = new InputAction("move"), Aim = new InputAction("aim"), Mouse = new InputAction("mouse"),
        Shoot = new InputAction("shoot"), Reload = new InputAction("reload"), Zoom = new InputAction("zoom"), Tutorial = new InputAction("tutorial");
    public static string WaveName = "";

    public static void Register()
    {
        Engine.Scenes["Title"] = Title;
        Engine.Scenes["Credits"] = Credits;
        Engine.Scenes["Game"] = Game;
        Engine.Scenes["End"] = End;
    }

    static InputActionReference Ref(InputAction action) => new InputActionReference(Controls, action);

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>Adds a component and sets its fields by name, as the scene file holds them.</summary>
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Engine.Set(c, field, value);
        return c;
    }

    static AudioClip Clip(string name) => AudioClip.Create(name);
    static MeshRenderer Mesh(string name, Transform parent) => Obj(name, parent).AddComponent<MeshRenderer>();
    static GameObject Blank(string name) => Engine.Prefab(Obj(name));

    static TextMeshProUGUI Label(string name, string text, Transform parent = null) =>
        Add<TextMeshProUGUI>(Obj(name, parent), ("text", text));

    static Glowscript Button(string name, UnityAction onClick, Transform parent = null)
    {
        var go = Obj(name, parent);
        var dot = Obj("Dot", go.transform);
        dot.SetActive(false);
        var button = Add<Glowscript>(go, ("dot", dot));
        button.onClick.AddListener(onClick);
        return button;
    }

    static void Title()
    {
        Label("Title", "SIX CHAMBERS, ONE TABLE");
        Button("Play", () => UnityEngine.SceneManagement.SceneManager.LoadScene("Game"));
        Button("Credits", () => UnityEngine.SceneManagement.SceneManager.LoadScene("Credits"));
    }

    static void Credits()
    {
        var menu = Add<CreditsMenu>(Obj("Credits"));
        Label("Names", "Made by the team", menu.transform);
        Button("Back", menu.MainMenu);
    }

    static void End()
    {
        var canvas = Obj("Canvas").transform;
        var end = Add<EndScene>(Obj("EndScene"),
            ("time", Label("Time", "", canvas)), ("health", Label("Health", "", canvas)),
            ("kills", Label("Kills", "", canvas)), ("score", Label("Score", "", canvas)));
        Button("Restart", end.RestartGame, canvas);
    }

    static GameObject Sound(string name, string clip) =>
        Engine.Prefab(Add<AudioSource>(Obj(name), ("clip", Clip(clip)), ("playOnAwake", true)).gameObject);

    static GameObject Bullet(string name, BulletType type, int layer, int damage, float speed, float life, float radius = 0, float angle = 5, Color? color = null)
    {
        var go = Obj(name);
        go.layer = layer;
        go.AddComponent<Rigidbody>();
        Add<SphereCollider>(go, ("isTrigger", true), ("radius", 0.3f));
        Add<BulletScript>(go, ("type", type), ("damage", damage), ("movSpeed", speed), ("lifeTime", life), ("angle", angle),
            ("attackDelay", 0.3f), ("explosionRadius", radius), ("outlineCol", color ?? Color.white),
            ("outline", new[] { Mesh("Outline", go.transform) }), ("AOE_sphere", Mesh("AOE", go.transform)),
            ("AOE_alpha", Linear(0, 0, 1, 0.5f)), ("sizeOverLifetime", Linear(0, 0.5f, 0.2f, 1)),
            ("rotationSpeeds", new Vector3(0, 0, 360)), ("popVFX", Blank("Pop")), ("explosionVFX", Blank("Explosion")),
            ("onHitSound", Clip("explosion")), ("audioPlayer", Sound("Audio Player", "none")));
        return Engine.Prefab(go);
    }

    static HealthScript Health(GameObject go, int max, MeshRenderer flasher) => Add<HealthScript>(go,
        ("maxHealth", max), ("hitText", HitText()), ("flashCurve", Linear(0, 1, 1, 0)), ("flashers", new Renderer[] { flasher }),
        ("colorAttribute", "_FlashColor"), ("hurtSoundPrefab", Sound("Hurt Sound", "hurt")), ("dieSoundPrefab", Sound("Die Sound", "die")));

    static GameObject HitText()
    {
        var go = Obj("HitText");
        Add<HitText>(go, ("worldText", go.AddComponent<TextMeshPro>()), ("lifeTime", 1f), ("XZRandom", new Vector2(0.5f, 0.5f)),
            ("gravity", -4f), ("dissapearTime", 0.3f));
        return Engine.Prefab(go);
    }

    /// <summary>An enemy: the ranged kind has EnemyWeapon, the melee kind EnemyMelee.</summary>
    static GameObject Enemy(string name, int health, float speed, float attackRange, float fleeRange, GameObject projectile, float scale = 1)
    {
        var go = Obj(name);
        go.layer = EnemyLayer;
        go.transform.localScale = Vector3.one * scale;
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>();
        var art = Obj("Art", go.transform);
        var body = art.AddComponent<MeshRenderer>();
        var anim = new[] { art.AddComponent<Animator>() };
        Health(go, health, body);
        Add<EnemyScript>(go, ("accelCurve", Linear(0, 0, 1, 1)), ("deccelCurve", Linear(0, 0, 1, 1)), ("acceldeccelSpeed", new Vector2(2, 2)),
            ("movSpeed", speed), ("attackRange", attackRange), ("fleeRange", fleeRange), ("healAmount", 2), ("animator", anim),
            ("art", art), ("outlineCol", Color.red), ("outline", new Renderer[] { body }), ("pop", Blank("Enemy Pop")), ("deathTime", 0.5f));
        if (projectile != null)
            Add<EnemyWeapon>(go, ("delayRange", new Vector2(2, 3)), ("projPrefab", projectile), ("animator", anim));
        else
            Add<EnemyMelee>(go, ("delayRange", new Vector2(1.5f, 2)), ("meleeRange", 2.5f), ("damage", 1), ("animator", anim));
        return Engine.Prefab(go);
    }

    static FixedWaveSpawner.EnemyGroup Group(GameObject prefab, int count) => new FixedWaveSpawner.EnemyGroup { enemyPrefab = prefab, enemyCount = count };

    static ChanceAffect Effect(string name, string text, Color color, float[] hand = null, float playerMove = 1, float playerRate = 1,
        float enemyMove = 1, float enemyRate = 1, Vector2? healthAdd = null, params FixedWaveSpawner.EnemyGroup[] spawn) => new ChanceAffect
    {
        name = name, text = text, color = color, hand = hand ?? new float[] { 1, 1, 1, 1, 1, 1, 1 }, playerMove = playerMove,
        playerRateMult = playerRate, enemyMove = enemyMove, enemyRateMult = enemyRate, healthAddMult = healthAdd ?? Vector2.right,
        additionalSpawn = new List<FixedWaveSpawner.EnemyGroup>(spawn)
    };

    static HealthUIManager Stack(string name, bool healTrigger, GameObject chip, float x)
    {
        var go = Obj(name, null, x, 0, 0);
        var spawn = Obj("Spawnpoint", go.transform, 0, 5, 0);
        for (int i = 0; i < 3; i++) go.AddComponent<AudioSource>();
        Add<HealthUIAudio>(go, ("landingClips", new[] { Clip("chip 1"), Clip("chip 2") }));
        return Add<HealthUIManager>(go, ("healTrigger", healTrigger), ("chipPref", chip), ("spawnpoint", spawn.transform),
            ("chipOffset", new Vector3(0, 0.1f, 0)), ("minChipOffset", new Vector3(0, -5, 0)), ("chipComboPitch", 0.1f), ("chipComboDelay", 0.5f));
    }

    static void Game()
    {
        Physics.IgnoreLayerCollision(EnemyLayer, EnemyBulletLayer);
        FixedWaveSpawner.StartWave -= OnWave;
        FixedWaveSpawner.StartWave += OnWave;
        WaveName = "";

        // Camera rig
        var camera = Obj("Main Camera", null, 0, 15, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Add<CamShake>(camera, ("impulseSource", camera.AddComponent<CinemachineImpulseSource>()));
        CinemachineVirtualCamera VCam(string name, bool on)
        {
            var vcam = Obj(name).AddComponent<CinemachineVirtualCamera>();
            vcam.enabled = on;
            return vcam;
        }
        var playerCam = VCam("PlayerCam", true);
        playerCam.AddCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0, 12, -9);
        Add<CameraZoom>(playerCam.gameObject, ("cam", playerCam), ("sensitivity", 1f), ("zoom", Ref(Zoom)), ("maxZoom", new Vector2(4, 3)));
        var rouletteCam = VCam("RouletteCam", false);
        var transCam = VCam("TransitionCam", false);
        Add<CameraSwap>(Obj("CameraRig"), ("playerCam", playerCam), ("rouletteCam", rouletteCam), ("transCam", transCam), ("activeCam", playerCam));

        // HUD
        var canvas = Obj("Canvas").transform;
        var chip = Obj("Chip");
        chip.AddComponent<MeshRenderer>();
        Add<PokerchipUI>(chip, ("fallSpeed", 20f), ("outline", Mesh("Outline", chip.transform)));
        Engine.Prefab(chip);
        var healthStack = Stack("HealthStack", true, chip, -20);
        var ammoStack = Stack("AmmoStack", false, chip, 20);
        var reloadBar = Add<Image>(Obj("ReloadBar", canvas));
        var tutorial = Add<Image>(Obj("TutorialImage", canvas), ("color", new Color(1, 1, 1, 0)));
        Add<HowToPlay>(Obj("HowToPlay", canvas), ("tutorial", Ref(Tutorial)), ("tut", tutorial));

        // Player
        var player = Obj("Player", null, 0, 1, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<SphereCollider>();
        player.AddComponent<AudioSource>();
        var animator = Add<Animator>(player, ("eventFunction", "PlayFootsteps"), ("eventParameter", "move"), ("eventThreshold", 0.6f), ("eventPeriod", 0.35f));
        var art = Mesh("Art", player.transform);
        var hp = Health(player, 20, art);
        var feet = Obj("Feet", player.transform);
        Add<PlayerAudio>(player, ("gunshots", new[] { Clip("gunshot 1"), Clip("gunshot 2") }), ("reload", Clip("reload")),
            ("footsteps", new[] { Clip("step 1"), Clip("step 2") }), ("anim", animator),
            ("footstepSources", new[] { feet.AddComponent<AudioSource>(), feet.AddComponent<AudioSource>() }));
        // The guns' pivot turns their orbit a quarter round, so they sit on the aim.
        var pivot = Obj("Guns", player.transform);
        pivot.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
        var guns = new[] { Obj("Gun L", pivot.transform).AddComponent<Animator>(), Obj("Gun R", pivot.transform).AddComponent<Animator>() };
        var shootPos = Obj("ShootPos", guns[0].transform, 0, 0, 0.3f);
        BulletChance Chance(BulletType type, int chance, Color color, int damage, float speed, float life, float radius = 0) => new BulletChance
        {
            type = type, chance = chance, color = color, model = Blank(type + " Model"),
            prefab = Bullet(type.ToString(), type, PlayerBulletLayer, damage, speed, life, radius, 5, color)
        };
        var weapon = Add<PlayerWeapon>(player, ("shoot", Ref(Shoot)), ("reload", Ref(Reload)), ("aim", Ref(Aim)), ("aimMouseDelta", Ref(Mouse)),
            ("chances", new List<BulletChance>
            {
                Chance(BulletType.Bullet, 60, Color.white, 1, 20, 2),
                Chance(BulletType.Electrical, 20, new Color(0.3f, 0.6f, 1), 1, 15, 4),
                Chance(BulletType.Explosive, 20, new Color(1, 0.5f, 0), 2, 15, 1.5f, 4),
                Chance(BulletType.Blank, 10, new Color(0.5f, 0.5f, 0.5f), 0, 0, 1),
                Chance(BulletType.Backfire, 5, new Color(0.6f, 0, 0.6f), 1, 10, 1, 3),
                Chance(BulletType.Boomerang, 15, new Color(0.2f, 1, 0.3f), 1, 15, 2),
                Chance(BulletType.Nuke, 3, Color.red, 5, 10, 2, 10),
            }),
            ("fixedFireRate", 0.3f), ("fixedReloadTime", 1f), ("ammoUI", ammoStack), ("guns", guns), ("gunRadius", 1f),
            ("shootPos", shootPos.transform), ("reloadCost", 1), ("reloadVisual", reloadBar));
        Add<PlayerMove>(player, ("moveSpeed", 8f), ("accelCurve", Linear(0, 0, 1, 1)), ("deccelCurve", Linear(0, 0, 1, 1)),
            ("acceldeccelSpeed", new Vector2(4, 3)), ("move", Ref(Move)), ("art", art.gameObject), ("animator", animator), ("timeToDie", 2f));
        playerCam.Follow = Add<LookaheadPosition>(Obj("Lookahead"), ("multiplier", 3f), ("lerpSpeed", 5f), ("weapon", weapon)).transform;
        Add<ReadHP>(Obj("ReadHP", canvas), ("read", hp), ("text", Label("HP", "", canvas)));
        Obj("RunData").AddComponent<PlayerRunData>();

        // Waves
        var ranged = Enemy("Ranged", 3, 4, 10, 5, Bullet("Enemy Shot", BulletType.Bullet, EnemyBulletLayer, 1, 12, 3));
        var melee = Enemy("Melee", 4, 5, 2, 1, null);
        var queen = Enemy("Queen", 12, 3, 12, 4, Bullet("Queen Shot", BulletType.Bullet, EnemyBulletLayer, 2, 10, 3), 2);
        var points = new[] { Obj("Spawn N", null, 0, 1, 15), Obj("Spawn S", null, 0, 1, -15), Obj("Spawn E", null, 15, 1, 0), Obj("Spawn W", null, -15, 1, 0) };
        Add<FixedWaveSpawner>(Obj("WaveSpawner"), ("enemyPrefabs", new[] { ranged, melee }), ("queenPrefab", queen),
            ("waves", new List<FixedWaveSpawner.Wave>
            {
                new FixedWaveSpawner.Wave { waveName = "Wave 1", spawnInterval = new Vector2(0.5f, 1), enemyGroups = new List<FixedWaveSpawner.EnemyGroup> { Group(ranged, 2), Group(melee, 1) } }
            }),
            ("timeBetweenWaves", 6f), ("spawnPoints", System.Array.ConvertAll(points, p => p.transform)), ("defaultSpawnInterval", new Vector2(0.4f, 0.8f)));

        // Roulette
        var table = Obj("RouletteTable", null, 0, 0, 50);
        var slots = new List<RouletteTable.TwoMeshRenderer>();
        for (int i = 0; i < 8; i++)
        {
            var face = Mesh("Slot " + i, table.transform);
            var glow = Mesh("Glow", face.transform);
            glow.gameObject.SetActive(false);
            slots.Add(new RouletteTable.TwoMeshRenderer { face = face, glow = glow });
        }
        var ball = Obj("Ball", table.transform, 0, 0.5f, 3);
        ball.AddComponent<MeshRenderer>();
        Add<RandomRotation>(ball, ("rotationSpeed", 0.2f), ("randomSpeed", 0.5f));
        Add<RouletteTable>(table, ("ballTravel", Linear(0, 0, 1, 1)), ("ballDefaultY", 0.5f), ("radius", 3f), ("ballYGravity", -20f),
            ("ball", ball), ("ballRandIntensity", new Vector2(6, 10)), ("time", new Vector2(2.5f, 3.5f)), ("slots", slots),
            ("ballHop", 2f), ("ballHopSpeed", 0.5f), ("modeText", Label("Mode", "", canvas)),
            ("audioSource", Add<AudioSource>(table, ("clip", Clip("roulette spin")))),
            ("effects", new List<ChanceAffect>
            {
                Effect("Hot Hands", "HOT HANDS: fire and reload twice as fast", new Color(1, 0.3f, 0.2f), hand: new float[] { 1, 1.5f, 1.5f, 1, 1, 1, 1 }, playerRate: 0.5f),
                Effect("Molasses", "MOLASSES: everyone moves slower", new Color(0.4f, 0.3f, 0.1f), playerMove: 0.7f, enemyMove: 0.6f),
                Effect("Crowd", "CROWD: two more join, and all shoot faster", new Color(0.8f, 0.1f, 0.8f), enemyRate: 0.7f, spawn: Group(melee, 2)),
                Effect("Jackpot", "JACKPOT: blanks and backfires all but gone", new Color(1, 0.85f, 0.1f), hand: new float[] { 1, 2, 2, 0, 0, 1, 3 }, healthAdd: new Vector2(1, 2)),
            }));

        // Music
        var music = Add<AudioSource>(Obj("Music"), ("clip", Clip("music")), ("playOnAwake", true), ("loop", true), ("volume", 0f));
        Add<FadeAudioIn>(music.gameObject, ("volumeCurve", Linear(0, 0, 1, 0.6f)), ("volumeTime", 3f), ("source", music));
    }

    static void OnWave(FixedWaveSpawner.Wave wave) => WaveName = wave.waveName;
}
