// The start: does the engine's part for the scripts in src/. It builds the scenes (Scenes.cs), feeds
// the input read from standard input, runs the frames and prints what the screen shows.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>Starts a run in the Title scene; a seed makes it repeat.</summary>
    public static void Start(int? seed = null)
    {
        Engine.Reset();
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        CinemachineImpulseSource.LastImpulse = null;
        foreach (var action in new[] { Scenes.Move, Scenes.Aim, Scenes.Mouse, Scenes.Zoom, Scenes.Tutorial }) action.Set(null);
        Scenes.Register();
        Engine.Load("Title");
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public static string Command(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        float F(int i) => float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "move": Scenes.Move.Set(new Vector2(F(1), F(2))); return "";
                case "aim": Scenes.Aim.Set(new Vector2(F(1), F(2))); return "";
                case "mouse": return OneFrame(Scenes.Mouse, new Vector2(F(1), F(2)));
                case "zoom": return OneFrame(Scenes.Zoom, F(1));
                case "shoot": Scenes.Shoot.Press(); return "";
                case "reload": Scenes.Reload.Press(); return "";
                case "tutorial": Scenes.Tutorial.Set(words[1] == "on"); return "";
                case "hover": case "leave": case "click": return Pointer(words[0], string.Join(" ", words.Skip(1)));
                case "wait": Engine.Run(F(1)); return "";
                case "show": return Show();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return $"cannot read: {line}\n";
        }
        return $"unknown command: {words[0]}\n";
    }

    static string OneFrame(UnityEngine.InputSystem.InputAction action, object value)
    {
        action.Set(value);
        Engine.Frame();
        action.Set(null);
        return "";
    }

    static string Pointer(string what, string name)
    {
        var button = Engine.Find<Button>().FirstOrDefault(b => b.name == name);
        if (button == null) return $"no button named {name}\n";
        if (what == "hover") button.OnPointerEnter(null);
        else if (what == "leave") button.OnPointerExit(null);
        else button.OnPointerClick(null);
        return "";
    }

    static string Show()
    {
        var s = new StringBuilder($"== {Engine.SceneName}  t={Time.time:0.00}s\n");
        foreach (var label in Engine.Find<TMP_Text>()) s.Append($"label {label.name}: \"{label.text}\"\n");
        foreach (var button in Engine.Find<Glowscript>()) s.Append($"button {button.name}{(button.dot.activeSelf ? " (dot)" : "")}\n");
        var player = Engine.Find<PlayerMove>().FirstOrDefault();
        if (player != null)
        {
            var weapon = player.GetComponent<PlayerWeapon>();
            s.Append($"player {player.transform.position} health {player.GetComponent<HealthScript>().Health}\n");
            s.Append($"hand: {string.Join(", ", weapon.hand)}\n");
            var bar = Engine.Find<Image>().FirstOrDefault(i => i.name == "ReloadBar");
            if (bar != null) s.Append($"reload bar {bar.fillAmount:0.00}\n");
        }
        foreach (var stack in Engine.Find<HealthUIManager>()) s.Append($"{stack.name}: {stack.chips.Count} chips\n");
        if (Engine.SceneName == "Game") s.Append($"wave: {Scenes.WaveName}\n");
        foreach (var enemy in Engine.Find<EnemyScript>())
            s.Append($"enemy {enemy.name.Replace("(Clone)", "")} {enemy.transform.position} {enemy.state} health {enemy.GetComponent<HealthScript>().Health}\n");
        foreach (var bullet in Engine.Find<BulletScript>()) s.Append($"bullet {bullet.type} {bullet.transform.position}\n");
        var cams = Engine.Find<CinemachineVirtualCamera>().Where(c => c.enabled).ToList();
        if (cams.Count > 0) s.Append($"cameras: {string.Join(", ", cams.Select(c => c.name))}\n");
        var transposer = Engine.Find<CinemachineTransposer>().FirstOrDefault();
        if (transposer != null) s.Append($"zoom {transposer.m_FollowOffset.magnitude:0.00}\n");
        if (cams.Count > 0 && CinemachineImpulseSource.LastImpulse is Vector3 impulse) s.Append($"impulse {impulse}\n");
        var tutorial = Engine.Find<Image>().FirstOrDefault(i => i.name == "TutorialImage");
        if (tutorial != null) s.Append($"tutorial alpha {tutorial.color.a:0.00}, time scale {Time.timeScale:0.00}\n");
        s.Append($"sounds: {string.Join(", ", Engine.Sounds)}\n");
        if (Engine.Errors > 0) s.Append($"errors: {Engine.Errors}\n");
        Engine.Sounds.Clear();
        return s.ToString();
    }

    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--seed");
        Start(i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : null);
        string line;
        while ((line = Console.ReadLine()) != null) Console.Write(Command(line));
    }
}
