/*
 * Plays whole flows through the scenes that Play loads: start-up and first sign-in, the loader and
 * countdown, a steered run, collisions that end a run, the death screen's totals and crown, and
 * the game-over panel's buttons. Time moves through Play.Wait and Host.Frame and input through
 * Program.Tap and Program.Press. The asserts read scene objects, PlayerPrefs, the player data file
 * and output captured by Play.Output. PlayerPrefs and the singleton managers carry over between
 * tests, so some tests clear or set the keys they check first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, through the scenes that the example builds.</summary>
public class JobTests
{
    [Fact]
    public void StartUpShowsTheSplashOnceThenTheBestScoreAndRestoresCrownsOnFirstSignIn()
    {
        // Clears the prefs so the first-sign-in flag and the personal best start unset.
        PlayerPrefs.DeleteAll();
        // splash: true marks the splash as not yet shown, so Title opens on it. The later load
        // uses the default and skips it.
        Play.Load("Title", splash: true);
        var title = Play.Find<TitleMenuHandler>();
        Assert.True(title.splashObject.activeSelf);
        Assert.False(title.titleScreenObject.activeSelf);
        Assert.False(title.bestScoreObject.activeSelf);
        Play.Wait(7f);
        Assert.False(title.splashObject.activeSelf);
        Assert.True(title.titleScreenObject.activeSelf);
        Assert.True(GameManager.Instance.SplashscreenShown);

        // With PersonalBest stored as 7, the reloaded title shows 7 as its best score.
        PlayerPrefs.SetInt("PersonalBest", 7);
        Play.Load("Title");
        title = Play.Find<TitleMenuHandler>();
        Assert.False(title.splashObject.activeSelf);
        Assert.Equal("7", title.bestScoreText.text);

        // Progress is reported before sign-in: the bronze and gold master crowns complete,
        // platinum master only half. The first authentication answers a frame later and restores a
        // best of 150 and the MasterGold crown, then stores FirstAchivementCheckDone as 1.
        PlayGamesPlatform.Instance.ReportProgress(AchievementManager.BRONZECROWN, 100, null);
        PlayGamesPlatform.Instance.ReportProgress(AchievementManager.GOLDMASTERCROWN, 100, null);
        PlayGamesPlatform.Instance.ReportProgress(AchievementManager.PLATINUMMASTERCROWN, 50, null);
        GameManager.Instance.SocialAuthenticate();
        Host.Frame(Program.FrameLength);
        Assert.Equal(150, GameManager.Instance.BestScore);
        Assert.Equal(Player.CrownColor.MasterGold, AchievementManager.Instance.CrownType);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstAchivementCheckDone"));

        // Platinum now completes, yet the crown stays MasterGold, because FirstAchivementCheckDone
        // is already set.
        PlayGamesPlatform.Instance.ReportProgress(AchievementManager.PLATINUMMASTERCROWN, 100, null);
        GameManager.Instance.SocialAuthenticate();
        Host.Frame(Program.FrameLength);
        Assert.Equal(Player.CrownColor.MasterGold, AchievementManager.Instance.CrownType);
    }

    [Fact]
    public void StartGoesThroughTheLoaderAndTheCountdownToTheLevel()
    {
        Play.Load("Title");
        // Start leads to GameLoader, which holds past six seconds in all. Game is loaded by 6.7 s
        // (1 + 5 + 0.7).
        Program.Press("Start");
        Play.Wait(1f);
        Assert.Equal("GameLoader", Host.CurrentScene);
        Play.Wait(5f);
        Assert.Equal("GameLoader", Host.CurrentScene);
        Play.Wait(0.7f);
        Assert.Equal("Game", Host.CurrentScene);
        var hud = Play.Find<InGameGUIHandler>();
        // The countdown starts at 3 with the spawner object inactive and ticks once a second.
        // After about 3.1 s it is hidden, the game is unpaused and the spawner is active.
        Assert.Equal("3", hud.Countdown.GetComponent<Text>().text);
        Assert.False(WorldPop.Instance.gameObject.activeSelf);
        Play.Wait(1f);
        Assert.Equal("2", hud.Countdown.GetComponent<Text>().text);
        Play.Wait(1f);
        Assert.Equal("1", hud.Countdown.GetComponent<Text>().text);
        Play.Wait(1.1f);
        Assert.False(hud.Countdown.activeSelf);
        Assert.False(GameManager.Instance.IsPaused);
        Assert.True(WorldPop.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void ARunJumpsDashesPopsPatternsScoresAndPoolsWhatFallsBehind()
    {
        var player = Play.Run();
        Play.Wait(0.3f);
        // Tap(true) makes the player dash; after 0.3 s of steering, Tap(false) counts one jump.
        Program.Tap(true);
        Assert.True(player.IsDashing());
        Play.Steer(player, () => false, 0.3f);
        Program.Tap(false);
        Assert.Equal(1, GameManager.Instance.Jumps);

        // Keeps each pattern child the first time it shows, skipping the Pattern Check marker,
        // until five points are scored, so the list holds spawn order.
        var popped = new System.Collections.Generic.List<Transform>();
        Play.Steer(player, () =>
        {
            foreach (Transform t in LevelManager.Instance.PatternsParent.transform)
                if (t.name != "Pattern Check" && !popped.Contains(t)) popped.Add(t);
            return GameManager.Instance.Points >= 5;
        });

        // The first pair are top spikes 10 to 10.5 units apart in x, and the next pair are bottom
        // spikes.
        Assert.Equal(new[] { "Top Spike", "Top Spike", "Bottom Spike", "Bottom Spike" }, popped.Take(4).Select(t => t.name));
        Assert.InRange(popped[1].position.x - popped[0].position.x, 10f, 10.5f);
        Assert.Equal("5", Play.Find<InGameGUIHandler>().ScoreText.text);
        // By now the first spike has fallen behind and been returned to the pool: inactive and
        // parented under ObjectsPool.
        Assert.False(popped[0].gameObject.activeSelf);
        Assert.Equal("ObjectsPool", popped[0].parent.name);

        // At the level's end the camera stops at its edge.
        var camera = Play.Find<CameraController>();
        // The camera's stop point is the bounds' max x less half the view width, which is
        // orthographic size times the aspect ratio. For example, max x 100 and size 5 on a 16:9
        // screen give 100 - 8.89 = 91.11.
        float edge = camera.Bounds.bounds.max.x - Camera.main.orthographicSize * Screen.width / Screen.height;
        // The floating origin shifts the world once x passes its threshold, so an unreachable
        // threshold keeps the far teleport where it is put.
        player.GetComponent<FloatingOrigin>().Threshold = float.MaxValue;
        player.transform.position = new Vector3(camera.Bounds.bounds.max.x, player.transform.position.y, 0);
        Host.Frame(Program.FrameLength);
        Assert.InRange(camera.transform.position.x, edge - 0.5f, edge + 0.5f);
    }

    /// <summary>
    /// Takes an obstacle of the named pool type and parents it under the patterns parent, where
    /// Steer and the asserts look. It is placed 2 units ahead of the player at height y.
    /// </summary>
    private static GameObject PopAhead(string name, Player player, float y)
    {
        var obstacle = ObjectPool.Instance.GetObjectForType(name, false);
        obstacle.transform.parent = LevelManager.Instance.PatternsParent.transform;
        obstacle.transform.position = new Vector3(player.transform.position.x + 2f, y, 0);
        return obstacle;
    }

    [Fact]
    public void ADashBreaksABreakableAndWithoutItTheRunEnds()
    {
        var player = Play.Run();
        Play.Steer(player, () => player.transform.position.x > 3f);
        // The rock's name starts with neither Top nor Bottom, so Steer ignores it and holds the
        // player mid-level. The dash breaks the rock, counts one break and pools it, and the
        // player lives.
        var rock = PopAhead("Rock", player, 7f);
        Program.Tap(true);
        Play.Steer(player, () => !rock.activeSelf, 1f);
        Assert.Equal(1, GameManager.Instance.Breaks);
        Assert.Equal("ObjectsPool", rock.transform.parent.name);
        Assert.False(player.IsDead);

        // Half a second on, the player can no longer break obstacles, so the trunk kills the
        // player and stays active.
        Play.Wait(0.5f);
        Assert.False(player.CanBreakObstacles());
        var trunk = PopAhead("Trunk", player, 7f);
        Play.Steer(player, () => player.IsDead, 1f);
        Assert.True(player.IsDead);
        Assert.True(trunk.activeSelf);
    }

    [Fact]
    public void TouchingTheTopBurnsAndEndsTheRunWithPointsBestTotalsAndCrown()
    {
        var player = Play.Run();
        // Keeps the first 20 bytes of the data file. Afterwards the int at offset 16 must rise by
        // 1 and the int at offset 4 by this run's 41 points.
        var path = Path.Combine(Application.persistentDataPath, "playerData.dat");
        var deaths = new BinaryReader(new MemoryStream(File.ReadAllBytes(path))).ReadBytes(20);
        // A stored best of 3, reloaded into the manager, is below the 41 points added next, so the
        // death must save 41.
        PlayerPrefs.SetInt("PersonalBest", 3);
        GameManager.Instance.InitBestScore();
        GameManager.Instance.AddPoints(41);
        player.EnableCrown(Player.CrownColor.Bronze);
        var crown = player.CrownHotspot.GetChild(0).GetComponent<Rigidbody2D>();
        // Tap(false) is a jump, then the player is moved to y 13.8, the top. This burns and kills
        // the player and draws the flash through Hidden/FlashFX.
        Program.Tap(false);

        var output = Play.Output(() =>
        {
            player.transform.position = new Vector3(player.transform.position.x, 13.8f, 0);
            Play.Wait(0.1f);
        });

        Assert.True(player.IsDead);
        Assert.True(player.IsBurned);
        Assert.Contains("[screen] drawn through Hidden/FlashFX", output);
        Assert.Contains(AchievementManager.ICARUS, Play.Achievements());
        Assert.Contains(AchievementManager.BRONZECROWN, Play.Achievements());
        // After 1.6 s the panel shows "41\npoints", the best is saved and both file counters have
        // moved.
        Play.Wait(1.6f);
        Assert.Equal("41\npoints", Play.Find<GameOverHandler>().scoreText.text);
        Assert.Equal(41, PlayerPrefs.GetInt("PersonalBest"));
        Assert.Equal(BitConverter.ToInt32(deaths, 16) + 1, BitConverter.ToInt32(File.ReadAllBytes(path), 16));
        Assert.Equal(BitConverter.ToInt32(deaths, 4) + 41, BitConverter.ToInt32(File.ReadAllBytes(path), 4));
        // The crown object on the player is named after the manager's crown type. Its rigidbody,
        // captured earlier, ends at rest.
        Assert.Equal(Player.GetCrownColorString(AchievementManager.Instance.CrownType), player.CrownHotspot.GetChild(0).name);
        Assert.NotEqual(Player.CrownColor.None, AchievementManager.Instance.CrownType);
        Assert.Equal(Vector2.zero, crown.velocity);
        Assert.Equal(0f, crown.angularVelocity);

        // A flicker slower than a frame holds its value until the next tick.
        var flash = Camera.main.GetComponent<FlashEffect>();
        // _material is private, so reflection reads it to get the shader's intensity after each
        // frame.
        var material = typeof(FlashEffect).GetField("_material", BindingFlags.NonPublic | BindingFlags.Instance);
        flash.Flash(1f, 0.5f, 0.5f);
        Host.Frame(Program.FrameLength);
        float first = ((Material)material.GetValue(flash)).GetFloat("_FlashIntensity");
        Host.Frame(Program.FrameLength);
        Assert.Equal(first, ((Material)material.GetValue(flash)).GetFloat("_FlashIntensity"));
    }

    [Fact]
    public void AnObstacleAWallAndTheFloorEachEndTheRun()
    {
        var player = Play.Run();
        Play.Steer(player, () => player.transform.position.x > 3f);
        // A bottom spike is placed in the path at y 9 and nothing steers during the wait, so the
        // run ends within half a second.
        PopAhead("Bottom Spike", player, 9f);
        Play.Wait(0.5f);
        Assert.True(player.IsDead);

        // After 1.6 s the game-over panel takes Retry and a new run starts.
        Play.Wait(1.6f);
        Program.Press("Retry");
        Play.Steer(player, () => player.transform.position.x > 3f);
        PopAhead("Top Pillar", player, 5f);
        Play.Wait(0.5f);
        Assert.True(player.IsDead);
        // The pillar hit leaves a Cloud Object under the effects parent.
        Assert.Contains(LevelManager.Instance.EffectsParent.transform.Cast<Transform>(), t => t.name == "Cloud Object");

        Play.Wait(1.6f);
        Program.Press("Retry");
        Play.Wait(0.1f);
        // y 0.3 is at the floor: the run ends within 0.05 s and leaves a Death Smoke Object.
        player.transform.position = new Vector3(player.transform.position.x, 0.3f, 0);
        Play.Wait(0.05f);
        Assert.True(player.IsDead);
        Assert.Contains(LevelManager.Instance.EffectsParent.transform.Cast<Transform>(), t => t.name == "Death Smoke Object");
    }

    [Fact]
    public void TheGameOverPanelRetriesSharesShowsTheServiceAndGoesHome()
    {
        var player = Play.Run();
        var panel = Play.Find<GameOverHandler>();
        GameManager.Instance.AddPoints(1);
        // Retry pressed before the panel is interactable does nothing, so the point stays.
        Program.Press("Retry");
        Assert.Equal(1, GameManager.Instance.Points);
        Play.Wait(3f);
        Assert.True(panel.GetComponent<CanvasGroup>().interactable);
        // One point reads "1\npoint", singular, where 41 reads "41\npoints".
        Assert.Equal("1\npoint", panel.scoreText.text);
        int muted = PlayerPrefs.GetInt("AudioIsMuted");
        // Sound flips AudioIsMuted and a second press restores it, so the listener is paused only
        // if it started muted.
        Program.Press("Sound");
        Assert.Equal(1 - muted, PlayerPrefs.GetInt("AudioIsMuted"));
        Program.Press("Sound");
        Assert.Equal(muted == 1, AudioListener.pause);

        Assert.Contains("[achievements]", Play.Output(() => Program.Press("Achievements")));
        Play.Wait(1.1f);
        Assert.Contains("[leaderboard", Play.Output(() => Program.Press("HighScores")));
        Play.Wait(1.1f);
        // Sharing also leaves FB.IsLoggedIn true.
        Assert.Contains("[facebook] shared", Play.Output(() => Program.Press("Share")));
        Assert.True(Facebook.Unity.FB.IsLoggedIn);

        // Retry from the interactable panel restarts the run: unpaused, player alive, panel locked
        // again. Later, Home returns to Title within 0.6 s.
        Program.Press("Retry");
        Assert.False(GameManager.Instance.IsPaused);
        Assert.False(player.IsDead);
        Assert.False(panel.GetComponent<CanvasGroup>().interactable);
        Play.Wait(3.2f);
        Program.Press("Home");
        Play.Wait(0.6f);
        Assert.Equal("Title", Host.CurrentScene);
    }
}
