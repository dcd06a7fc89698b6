using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: plays the host's part. It registers the four scenes, loads the title and runs frames
/// of 1/60 s of game time, driven by commands read from standard input, one a line:
///   wait S            run S seconds of frames
///   tap left|right    a touch that begins on that half of the screen, for one frame
///   press NAME        a UI button of the current scene, as its onClick would call it, while it is on screen
/// A dialog's answer (y or n) is the next line, read by the dialog stand-in.
/// </summary>
public static class Program
{
    public const float FrameLength = 1f / 60f;

    // A scene is on screen from its first frame on, once its Start has run.
    private static int _sceneLoadedFrame = -1;

    static Program() { Host.SceneLoaded += name => _sceneLoadedFrame = Time.frameCount; }

    public static void Main()
    {
        Scenes.Register();
        Host.SceneLoaded += name => Console.WriteLine("== scene " + name + " ==");
        Application.LoadLevel("Title");

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Execute(line);
        }
    }

    public static void Execute(string command)
    {
        var words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait":
                Host.Run(float.Parse(argument, CultureInfo.InvariantCulture), FrameLength);
                break;
            case "tap":
                Tap(argument == "right");
                break;
            case "press":
                Press(argument);
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    /// <summary>A touch that begins on the left or right half of the screen, for one frame.</summary>
    public static void Tap(bool right)
    {
        Host.Touch(new Vector2(Screen.width * (right ? 0.75f : 0.25f), Screen.height / 2f));
        Host.Frame(FrameLength);
    }

    /// <summary>Calls what the named button of the current scene calls, if it is on screen.</summary>
    public static void Press(string button)
    {
        Action action;
        if (!Buttons().TryGetValue(button, out action)) Console.WriteLine("no button " + button + " in " + Host.CurrentScene);
        else if (action == null || Time.frameCount == _sceneLoadedFrame) Console.WriteLine("button " + button + " is not on screen");
        else action();
    }

    /// <summary>The current scene's buttons; one that is not on screen, as Unity's UI sends it no click, has no action.</summary>
    private static Dictionary<string, Action> Buttons()
    {
        var buttons = new Dictionary<string, Action>();
        // A button of a panel whose handler plays its bip first.
        Func<Action, bool, Action<string, Action>> withBip = (bipSound, shown) => (name, act) => buttons[name] = shown ? () => { bipSound(); act(); } : (Action)null;
        Func<GameObject, bool> interactable = panel => panel.GetComponent<CanvasGroup>().interactable;
        var title = UnityEngine.Object.FindObjectOfType<TitleMenuHandler>();
        if (title != null)
        {
            var bip = withBip(title.PlayBipSound, title.titleScreenObject.activeInHierarchy);
            bip("Start", title.StartGame);
            bip("Training", title.Training);
            bip("Credits", title.Credits);
            var credits = withBip(title.PlayBipSound, interactable(title.creditsObject));
            credits("Close", () => CreditsHandler.Instance.Close());
            credits("Studio", () => CreditsHandler.Instance.OpenZalvetiaWebsite());
            credits("Artist", () => CreditsHandler.Instance.OpenDimWebsite());
            credits("Composer", () => CreditsHandler.Instance.OpenSylelixWebsite());
            bip("Settings", title.ToggleSettings);
            bip("Quality", title.ToggleQuality);
            buttons["Sound"] = title.muteButton.gameObject.activeInHierarchy ? title.ToggleSound : (Action)null;
            bip("HighScores", title.HighScores);
            bip("Achievements", title.Achievements);
        }

        var hud = UnityEngine.Object.FindObjectOfType<InGameGUIHandler>();
        if (hud != null) buttons["Sound"] = hud.MuteButton.gameObject.activeInHierarchy ? hud.ToggleSound : (Action)null;

        var gameOver = UnityEngine.Object.FindObjectOfType<GameOverHandler>();
        if (gameOver != null)
        {
            var bip = withBip(gameOver.PlayBipSound, interactable(gameOver.gameObject));
            bip("Retry", gameOver.Retry);
            bip("Home", gameOver.Home);
            bip("HighScores", gameOver.HighScores);
            bip("Achievements", gameOver.Achievements);
            bip("Share", gameOver.Share);
        }

        var training = UnityEngine.Object.FindObjectOfType<TrainingHandler>();
        if (training != null)
        {
            var bip = withBip(training.PlayBipSound, interactable(training.gameObject));
            bip("Prev", training.PrevLevel);
            bip("Next", training.NextLevel);
            bip("Retry", training.Retry);
            bip("Home", training.Home);
        }
        return buttons;
    }
}
