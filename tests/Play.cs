using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

/// <summary>Drives the example's scenes as a player would: frames, touches and presses.</summary>
static class Play
{
    private static bool _registered;

    public static void Load(string scene, GameManager.GameType mode = GameManager.GameType.GAME, bool splash = false)
    {
        if (!_registered) { Scenes.Register(); _registered = true; }
        GameManager.Instance.GameMode = mode;
        GameManager.Instance.SplashscreenShown = !splash;
        Console.SetIn(new StringReader(string.Empty));
        Host.LoadScene(scene);
        Host.Frame(Program.FrameLength);
    }

    /// <summary>Loads a level and runs its countdown, so the run has begun.</summary>
    public static Player Run(string scene = "Game", GameManager.GameType mode = GameManager.GameType.GAME)
    {
        Load(scene, mode);
        Wait(mode == GameManager.GameType.GAME ? 3.1f : 0.1f);
        if (mode == GameManager.GameType.TRAINING) Program.Press("Retry");
        return UnityEngine.Object.FindObjectOfType<Player>();
    }

    public static void Wait(float seconds) { Host.Run(seconds, Program.FrameLength); }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>What the game prints while the action runs; answers is what the dialogs read.</summary>
    public static string Output(Action action, string answers = "")
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader(answers));
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// A steady hand: gravity off, the player is held each frame in the gap of the obstacles just
    /// ahead, until the condition holds or the time runs out.
    /// </summary>
    public static void Steer(Player player, Func<bool> until, float seconds = 30f, float frameLength = Program.FrameLength)
    {
        player.Controller.DefaultParameters.Gravity = 0f;
        player.Controller.SetVerticalForce(0f);
        for (int frame = 0; frame < seconds * 60 && !until(); frame++)
        {
            float x = player.transform.position.x, low = Scenes.LevelBottom + 1f, high = Scenes.LevelTop - 1f;
            foreach (Transform obstacle in LevelManager.Instance.PatternsParent.transform)
            {
                float ox = obstacle.position.x;
                if (ox < x - 1.5f || ox > x + 4f) continue;
                if (obstacle.name.StartsWith("Top")) high = Math.Min(high, obstacle.position.y - 0.6f);
                if (obstacle.name.StartsWith("Bottom")) low = Math.Max(low, obstacle.position.y + 0.6f);
            }
            var p = player.transform.position;
            player.transform.position = new Vector3(p.x, (low + high) / 2f, p.z);
            Host.Frame(frameLength);
        }
    }

    public static string[] Achievements()
    {
        string[] done = null;
        Social.LoadAchievements(all => done = all.Where(a => a.completed).Select(a => a.id).ToArray());
        return done;
    }
}
