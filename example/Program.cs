/*
 * Runs the game on the console: it prints the first screen, then runs each typed line as a command
 * and prints the screen after it, until input ends. Game wires the scene by hand. It builds a
 * player with a renderer and an effect, a health bar, five texts, a hidden target prefab and a
 * spawn pool that holds the prefab. It then runs one frame so the scripts start. Run turns a
 * command into held keys and a count of frames, and Screen reads positions, colours, fills and
 * effects back as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

var game = new Game();
Console.WriteLine(game.Screen());
// The loop ends when ReadLine returns null at the end of input.
for (string line; (line = Console.ReadLine()) != null;)
    Console.WriteLine(game.Run(line));

/// <summary>Does the engine's part: builds the scene as the editor held it, runs typed commands as
/// frames and prints what the screen shows.</summary>
public class Game
{
    public const string Commands = "commands: left, right, up, down or wait, each with seconds or none; space";

    public readonly Player player;
    public readonly HealthBar bar;
    public readonly TextManager texts;
    public readonly SpawnPool pool;

    /// <summary>Builds the scene and runs its first frame.</summary>
    public Game()
    {
        // Clears the objects of any earlier scene, resets the frame count to 0 and releases all
        // keys, so each new Game starts alone.
        World.Begin();
        var body = new GameObject();
        body.transform.position = new Vector3(0, -4);
        body.AddComponent<Renderer>();
        player = body.AddComponent<Player>();
        // The references are set before the first frame, so the scripts' Start finds them filled.
        player.m_ps = body.AddComponent<ParticleSystem>();

        player.m_bar = new GameObject();
        bar = player.m_health = player.m_bar.AddComponent<HealthBar>();
        bar.health = player.m_bar.AddComponent<Image>();
        bar.hpFlashColor = new Color(0, 1, 0);
        bar.damageFlashColor = new Color(1, 0, 0);
        bar.flashSpeed = 5;

        // 0 in play, 1 the player died, 2 all targets dead, 3 a mix, 4 all healed.
        texts = player.m_textMngr = new GameObject().AddComponent<TextManager>();
        texts.texts = Enumerable.Range(0, 5).Select(i => texts.gameObject.AddComponent<Text>()).ToList();
        // Only index 0 stays enabled, so the screen first reports text 0.
        texts.texts.ForEach(text => text.enabled = text == texts.texts[0]);

        var prefab = new GameObject();
        prefab.transform.position = new Vector3(0, 2);
        prefab.AddComponent<Renderer>();
        prefab.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
        var target = prefab.AddComponent<Target>();
        target.m_ps = prefab.AddComponent<ParticleSystem>();
        target.m_bar = new GameObject();
        // Parenting the bar under the prefab makes Instantiate copy it along, point each copy's
        // m_bar and m_healthBar at the copied bar, and hide the bar whenever its target is hidden.
        target.m_bar.transform.parent = prefab.transform;
        target.m_healthBar = target.m_bar.AddComponent<TargetHealthBar>();
        target.m_healthBar.health = target.m_bar.AddComponent<Image>();
        // Hidden objects are skipped by FindObjectsOfType, so the prefab's script never starts and
        // ray casts never meet its box; copies keep it hidden through Copy.
        prefab.SetActive(false);

        pool = player.m_spawnPool = new GameObject().AddComponent<SpawnPool>();
        pool.prefab = prefab;
        // Frame count becomes 1, which is why the first screen shows time 0.02 s.
        World.Frame();
    }

    /// <summary>Holds the command's key for its seconds, or one frame, and returns the screen; a line
    /// that is no command runs no frame and gets the list of commands.</summary>
    public string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // With no seconds given, one frame of 0.02 s runs.
        var seconds = Time.deltaTime;
        if (words.Length is < 1 or > 2 || !new[] { "left", "right", "up", "down", "space", "wait" }.Contains(words[0])
            || words.Length == 2 && !float.TryParse(words[1], out seconds))
            return Commands;
        // Keys stay held after Run returns until the next Hold, but they count as pressed down
        // only in the first frame. So "space 1" fires once and then holds space for 50 frames.
        Input.Hold(words[0] == "wait" ? [] : [words[0]]);
        // "right 1" gives 1 / 0.02 = 50 frames; zero or negative seconds run no frame but still
        // return the screen.
        for (var frames = Math.Round(seconds / Time.deltaTime); frames > 0; frames--)
            World.Frame();
        return Screen();
    }

    public string Screen()
    {
        var lines = new List<string>
        {
            $"time {Time.frameCount * Time.deltaTime:0.00} s, text {texts.texts.FindIndex(text => text.enabled)}",
            $"player {player.transform.position} colour {player.GetComponent<Renderer>().material.color}, shot {Playing(player.m_ps)}"
        };
        if (player.m_bar.activeInHierarchy)
            lines.Add($"bar {bar.health.fillAmount:0.00} colour {bar.health.color}");
        // Lists only shown targets in the order they were made; hidden pooled copies and the
        // prefab are left out.
        foreach (var target in UnityEngine.Object.FindObjectsOfType<Target>())
            lines.Add($"target {target.transform.position} colour {target.GetComponent<Renderer>().material.color}"
                + (target.m_bar.activeInHierarchy ? $", bar {target.m_healthBar.health.fillAmount:0.00}" : "")
                + $", effect {Playing(target.m_ps)}");
        return string.Join("\n", lines);
    }

    /// <summary>
    /// An effect that does not loop reports "plays" only when it was started in the last frame that
    /// ran.
    /// </summary>
    private static string Playing(ParticleSystem effect) => effect.isPlaying ? "plays" : "off";
}
