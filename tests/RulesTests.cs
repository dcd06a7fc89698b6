using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void SecurePlayerPrefsRoundTripsAndRefusesAWrongPassword()
    {
        SecurePlayerPrefs.SetString("Secret", "1", "right");

        Assert.Equal("1", SecurePlayerPrefs.GetString("Secret", "0", "right"));
        Assert.NotEqual("1", SecurePlayerPrefs.GetString("Secret", "0", "wrong"));
        Assert.Equal("0", SecurePlayerPrefs.GetString("Missing", "0", "right"));
        Assert.False(PlayerPrefs.HasKey("Secret"));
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
        controller.DefaultParameters = new ControllerParameters2D { JumpFrequency = 0.25f, DashFrequency = 0.1f, DashDistance = 1f };
        try
        {
            Assert.True(controller.CanJump);
            controller.Jump();
            Assert.Equal(16f, controller.Velocity.y);
            Assert.False(controller.CanJump);
            Host.Run(0.3f);
            Assert.True(controller.CanJump);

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

            controller.Dash();
            controller.Jump();
            Assert.False(controller.State.IsDashing);
            Assert.False(controller.State.CanBreakObstacles);

            controller.DefaultParameters.JumpRestrictions = ControllerParameters2D.JumpBehaviour.CantJump;
            controller.DefaultParameters.DashRestrictions = ControllerParameters2D.DashBehaviour.CantDash;
            Host.Run(0.5f);
            Assert.False(controller.CanJump);
            Assert.False(controller.CanDash);
        }
        finally
        {
            UnityEngine.Object.Destroy(body);
        }
    }

    [Fact]
    public void AchievementFileSavesTotalsAndLoadsTheCrown()
    {
        var path = Path.Combine(Application.persistentDataPath, "playerData.dat");
        GameManager.Instance.GameMode = GameManager.GameType.GAME;
        var before = ReadCounters(path);

        AchievementManager.Instance.UpdateData(3, 4, 2, 1);

        var after = ReadCounters(path);
        Assert.Equal(new[] { before[0] + 3, before[1] + 4, before[2] + 2, before[3] + 1 }, after);

        WriteFile(path, 0x50444154, 3);
        Assert.Equal(Player.CrownColor.Gold, NewAchievementManager().CrownType);
        WriteFile(path, 0x12345678, 3);
        Assert.Equal(Player.CrownColor.None, NewAchievementManager().CrownType);
    }

    private static int[] ReadCounters(string path)
    {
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
            foreach (var counter in new[] { 1, 2, 3, 4, crown, 0 }) writer.Write(counter);
        }
    }

    /// <summary>A new app start: the manager reads its file again.</summary>
    private static AchievementManager NewAchievementManager()
    {
        return (AchievementManager)Activator.CreateInstance(typeof(AchievementManager), true);
    }
}
