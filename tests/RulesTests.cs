/*
 * Checks the rules under the scenes: encrypted prefs and DES failures, level JSON parsing with the
 * training filter, and controller cooldowns and physics-volume limits. It also covers the
 * achievement data file's counters, crown and reports, the array helpers, and obstacle placement
 * kept inside the level. The helpers treat the data file as a leading int marker followed by ints.
 * NewAchievementManager builds a manager that reads the file again, as on a new start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void SecurePlayerPrefsRoundTripsAndRefusesAWrongPassword()
    {
        // Nothing is written under the plain key "Secret". A wrong password doesn't return the
        // value, and a missing key returns the default.
        SecurePlayerPrefs.SetString("Secret", "1", "right");

        Assert.Equal("1", SecurePlayerPrefs.GetString("Secret", "0", "right"));
        Assert.NotEqual("1", SecurePlayerPrefs.GetString("Secret", "0", "wrong"));
        Assert.Equal("0", SecurePlayerPrefs.GetString("Missing", "0", "right"));
        Assert.False(PlayerPrefs.HasKey("Secret"));

        var des = new DESEncryption();
        // TryDecrypt returns false with an empty plain text for non-cipher or empty input. Encrypt
        // throws ArgumentNullException for a null value and for an empty password.
        Assert.False(des.TryDecrypt("not a cipher", "right", out var plain));
        Assert.Equal(string.Empty, plain);
        Assert.False(des.TryDecrypt(string.Empty, "right", out plain));
        Assert.Throws<ArgumentNullException>(() => des.Encrypt(null, "right"));
        Assert.Throws<ArgumentNullException>(() => des.Encrypt("1", string.Empty));
    }

    [Fact]
    public void LevelDataKeepsOnlyTrainingLevelsInTrainingMode()
    {
        const string json = @"[
            {""training"": false, ""playerMaxSpeed"": 8, ""distanceBetweenPatterns"": 10, ""maxHeightDifference"": 3,
             ""minHeightDifference"": 1, ""randomLevel"": false, ""obstacles"": [{""type"": ""Top"", ""amount"": 2}]},
            {""training"": true, ""playerMaxSpeed"": 9, ""distanceBetweenPatterns"": 11, ""maxHeightDifference"": 3,
             ""minHeightDifference"": 1, ""randomLevel"": true, ""obstacles"": [{""type"": ""Stairs"", ""amount"": 1},
             {""type"": ""Unknown"", ""amount"": 3}]}]";

        // Only the second level has training true, so the filtered parse keeps just it. The
        // unknown obstacle type parses as PatternType.None instead of failing.
        var all = JsonUtils.ParseLevelDifficulty(json);
        var training = JsonUtils.ParseLevelDifficulty(json, true);

        Assert.Equal(2, all.Length);
        Assert.Equal(LevelDifficultyParameters.PatternType.Top, all[0].LevelDifficultyObstacles[0].PatternType);
        Assert.Equal(2, all[0].LevelDifficultyObstacles[0].NumberOfObstacles);
        var level = Assert.Single(training);
        Assert.Equal(9f, level.PlayerMaxSpeed);
        Assert.True(level.RandomLevel);
        Assert.Equal(LevelDifficultyParameters.PatternType.Stairs, level.LevelDifficultyObstacles[0].PatternType);
        Assert.Equal(LevelDifficultyParameters.PatternType.None, level.LevelDifficultyObstacles[1].PatternType);
    }

    [Fact]
    public void ControllerJumpsDashesAndWaitsForItsCooldowns()
    {
        var body = new GameObject("Body");
        body.AddComponent<BoxCollider2D>();
        var controller = body.AddComponent<CharacterController2D>();
        GameObject volume = null;
        controller.DefaultParameters = new ControllerParameters2D { JumpFrequency = 0.25f, DashFrequency = 0.1f, DashDistance = 1f };
        try
        {
            Assert.True(controller.CanJump);
            // A jump sets vertical velocity to 16 and blocks jumping until the 0.25 s cooldown
            // passes, which the 0.3 s wait clears.
            controller.Jump();
            Assert.Equal(16f, controller.Velocity.y);
            Assert.False(controller.CanJump);
            Host.Run(0.3f);
            Assert.True(controller.CanJump);

            // A dash sets the dashing and breaking flags, zeroes vertical velocity by the next
            // frame and blocks dashing. At force 30 the one-unit dash takes about 0.033 s, so it
            // is over within 0.1 s and the 0.1 s cooldown has passed.
            controller.Dash();
            Assert.True(controller.State.IsDashing);
            Assert.True(controller.State.CanBreakObstacles);
            Assert.False(controller.CanDash);
            Host.Frame(1f / 60f);
            Assert.Equal(0f, controller.Velocity.y);
            controller.SetHorizontalForce(30f);
            Host.Run(0.1f);
            Assert.False(controller.State.IsDashing);
            Assert.True(controller.CanDash);

            // A jump straight after a dash cancels it and clears both dash flags.
            controller.Dash();
            controller.Jump();
            Assert.False(controller.State.IsDashing);
            Assert.False(controller.State.CanBreakObstacles);

            // Zero force and gravity keep the body inside the volume. Its CantJump and CantDash
            // rules apply there, and moving the volume away restores both within a frame.
            controller.SetForce(Vector2.zero);
            controller.DefaultParameters.Gravity = 0f;
            volume = new GameObject("No Jump Zone");
            volume.transform.position = body.transform.position;
            volume.AddComponent<BoxCollider2D>();
            volume.AddComponent<ControllerPhysicsVolume2D>().Parameters = new ControllerParameters2D
            {
                Gravity = 0f,
                JumpRestrictions = ControllerParameters2D.JumpBehaviour.CantJump,
                DashRestrictions = ControllerParameters2D.DashBehaviour.CantDash
            };
            Host.Run(0.5f);
            Assert.False(controller.CanJump);
            Assert.False(controller.CanDash);
            volume.transform.position = new Vector3(50, 50, 0);
            Host.Frame(1f / 60f);
            Assert.True(controller.CanJump);
            Assert.True(controller.CanDash);
        }
        finally
        {
            UnityEngine.Object.Destroy(body);
            UnityEngine.Object.Destroy(volume);
        }
    }

    [Fact]
    public void AchievementFileSavesTotalsAndLoadsTheCrown()
    {
        var path = Path.Combine(Application.persistentDataPath, "playerData.dat");
        GameManager.Instance.GameMode = GameManager.GameType.GAME;
        // In game mode, UpdateData adds its four arguments to the four counters that follow the
        // marker.
        var before = ReadCounters(path);

        AchievementManager.Instance.UpdateData(3, 4, 2, 1);

        var after = ReadCounters(path);
        Assert.Equal(new[] { before[0] + 3, before[1] + 4, before[2] + 2, before[3] + 1 }, after);

        // A file with this marker and crown value 3 loads as Gold; the same body under another
        // marker loads no crown.
        WriteFile(path, 0x50444154, 3);
        Assert.Equal(Player.CrownColor.Gold, NewAchievementManager().CrownType);
        WriteFile(path, 0x12345678, 3);
        Assert.Equal(Player.CrownColor.None, NewAchievementManager().CrownType);
    }

    [Fact]
    public void RunTotalsReportEveryCrownReachedTheSuicideAndTheNoobStreakOnlyInGames()
    {
        // No data file, so the counters start from zero.
        File.Delete(Path.Combine(Application.persistentDataPath, "playerData.dat"));
        var achievements = NewAchievementManager();
        GameManager.Instance.GameMode = GameManager.GameType.GAME;
        // Sign-in answers on the next frame.
        Host.Frame(Program.FrameLength);
        // Counts "Achievement saved" lines printed during one UpdateData call: N lines split into
        // N + 1 pieces.
        Func<int, int, int> reported = (obstacles, jumps) =>
            Play.Output(() => achievements.UpdateData(obstacles, jumps, 0, 0)).Split("Achievement saved").Length - 1;

        try
        {
            // Offline, a run of 130 obstacles reports nothing and sets no crown. Back online, the
            // same run reports seven and reaches MasterSilver, and a repeat reports none.
            GooglePlayGames.PlayGamesPlatform.Offline = true;
            Assert.Equal(0, reported(130, 1));
            Assert.Equal(Player.CrownColor.None, achievements.CrownType);
        }
        finally
        {
            GooglePlayGames.PlayGamesPlatform.Offline = false;
        }
        Assert.Equal(7, reported(130, 1));
        Assert.Equal(Player.CrownColor.MasterSilver, achievements.CrownType);
        Assert.Equal(0, reported(130, 1));
        // Nine one-obstacle runs report nothing and the tenth reports one. A run with no jumps
        // then reports one more.
        for (int run = 0; run < 9; run++) Assert.Equal(0, reported(1, 1));
        Assert.Equal(1, reported(1, 1));
        Assert.Equal(1, reported(10, 0));

        GameManager.Instance.GameMode = GameManager.GameType.TRAINING;
        var before = ReadCounters(Path.Combine(Application.persistentDataPath, "playerData.dat"));
        // In training, even 200 obstacles report nothing and the file's counters stay unchanged.
        Assert.Equal(0, reported(200, 0));
        Assert.Equal(before, ReadCounters(Path.Combine(Application.persistentDataPath, "playerData.dat")));
        GameManager.Instance.GameMode = GameManager.GameType.GAME;
    }

    [Fact]
    public void ArraysLoseAnEntryAtAnyIndexAndResizeKeepsTheirHead()
    {
        var values = new[] { 1, 2, 3 };
        // RemoveAt returns a new array without the first, middle or last entry, and an empty one
        // from a single entry. Resize truncates or pads with zeros, and at 0 returns the same
        // array.
        Assert.Equal(new[] { 2, 3 }, values.RemoveAt(0));
        Assert.Equal(new[] { 1, 3 }, values.RemoveAt(1));
        Assert.Equal(new[] { 1, 2 }, values.RemoveAt(2));
        Assert.Empty(new[] { 1 }.RemoveAt(0));
        Assert.Equal(new[] { 1, 2 }, values.Resize(2));
        Assert.Equal(new[] { 1, 2, 3, 0 }, values.Resize(4));
        Assert.Same(values, values.Resize(0));
    }

    [Fact]
    public void ObstaclesStayInsideTheLevelAndTurnAwayFromALimit()
    {
        Play.Load("Game");
        var obstacle = ObjectPool.Instance.GetObjectForType("Top Pillar", false).GetComponent<PatternObstacle>();
        obstacle.transform.parent = LevelManager.Instance.PatternsParent.transform;
        float center = 0f;

        // Asked to center on y 13, the pair centers at 10 instead; on y 1 it centers at 4, and the
        // obstacle ends between 6 and 7.
        obstacle.SetRandomPosition(PatternObstacle.PatternPosition.CenteredDouble, new Vector3(5, 13, 0), 1, 3, ref center, false);
        Assert.Equal(10f, center);
        obstacle.SetRandomPosition(PatternObstacle.PatternPosition.CenteredDouble, new Vector3(5, 1, 0), 1, 3, ref center, false);
        Assert.Equal(4f, center);
        Assert.InRange(obstacle.transform.position.y, 6f, 7f);

        // Top at 7 gives center 6 and Bottom at 13 gives 10. With the last argument true, a
        // Pattern Check is added at the given position with a collider 14 tall.
        obstacle.SetRandomPosition(PatternObstacle.PatternPosition.Top, new Vector3(5, 7, 0), 1, 3, ref center, false);
        Assert.Equal(6f, center);
        obstacle.SetRandomPosition(PatternObstacle.PatternPosition.Bottom, new Vector3(5, 13, 0), 1, 3, ref center, true);
        Assert.Equal(10f, center);
        var check = LevelManager.Instance.PatternsParent.transform.Cast<Transform>().Last(t => t.name == "Pattern Check");
        Assert.Equal(new Vector3(5, 7, 0).ToString(), check.position.ToString());
        Assert.Equal(14f, check.GetComponent<BoxCollider2D>().size.y);
    }

    private static int[] ReadCounters(string path)
    {
        // A zero update creates the file if it is absent. The leading marker int is skipped and
        // the four counters are returned.
        if (!File.Exists(path)) AchievementManager.Instance.UpdateData(0, 0, 0, 0);
        using (var reader = new BinaryReader(File.OpenRead(path)))
        {
            reader.ReadInt32();
            return new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() };
        }
    }

    private static void WriteFile(string path, int marker, int crown)
    {
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write(marker);
            // After the marker: four counters 1 to 4, the crown value, then 0.
            foreach (var counter in new[] { 1, 2, 3, 4, crown, 0 }) writer.Write(counter);
        }
    }

    /// <summary>A new app start: the manager reads its file again.</summary>
    private static AchievementManager NewAchievementManager()
    {
        // Passing true lets Activator use a non-public constructor, giving a new manager apart
        // from Instance.
        return (AchievementManager)Activator.CreateInstance(typeof(AchievementManager), true);
    }
}
