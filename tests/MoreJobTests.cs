/*
 * Covers the premium purchase and training mode, the title menu's settings and credits, ad timing
 * and fallbacks, the low-quality prompt after a slow run, floating-origin shifts, the debug
 * overlay, the loading screen and difficulty changes. Play.Output passes its second argument to
 * Console input, so "y\n" and "n\n" answer the dialogs. The build type, ad fill flags, prefs and
 * debug mode live in singletons and PlayerPrefs that later tests share, so tests that change them
 * reset them in finally blocks.
 */
using System;
using System.Linq;
using System.Threading;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MoreJobTests
{
    [Fact]
    public void TrainingIsRefusedUnpaidAndOpensInThePremiumBuildWithItsOwnBestPerLevel()
    {
        try
        {
            PlayerPrefs.DeleteAll();
            // In a free build, accepting the Training prompt tries a purchase. With nothing owned
            // it fails and training stays off. Answering no still shows the prompt on the next
            // press.
            BuildManager.Instance.BuildVersion = BuildManager.BuildType.FREE;
            Play.Load("Title");
            var refused = Play.Output(() => Program.Press("Training"), "y\n");
            Assert.Contains("[dialog] Premium Feature", refused);
            Assert.Contains("[dialog] Purchase failed", refused);
            Assert.False(BuildManager.Instance.TrainingEnabled);
            Assert.Contains("[dialog] Premium Feature", Play.Output(() => Program.Press("Training"), "n\n"));

            // Once the premium SKU is owned, accepting switches to the premium build and turns ads
            // off. It also stores Premium as "1" in the encrypted prefs under Global.WSKey.
            OpenIAB.OwnForTest(PurchasesManager.SKU_PREMIUM_VERSION);
            Play.Output(() => Program.Press("Training"), "y\n");
            Assert.Equal(BuildManager.BuildType.PREMIUM, BuildManager.Instance.BuildVersion);
            Assert.False(BuildManager.Instance.AdsEnabled);
            Assert.Equal("1", SecurePlayerPrefs.GetString("Premium", Global.WSKey));

            // Training now opens its scene within 8 s.
            Program.Press("Training");
            Play.Wait(8f);
            Assert.Equal("Training", Host.CurrentScene);
            var training = Play.Find<TrainingHandler>();
            // Next, Next, Prev leaves Level 2 selected. Retry starts it at WorldPop difficulty 1,
            // so the label counts from 1 and the difficulty from 0.
            Program.Press("Next");
            Program.Press("Next");
            Program.Press("Prev");
            Assert.Equal("Level 2", training.levelText.text);
            Program.Press("Retry");
            Play.Wait(0.1f);
            Assert.Equal(1, WorldPop.Instance.CurrentLevelDifficulty);
            // Three training points are saved under PersonalBest plus the difficulty, here
            // PersonalBest1, and the plain PersonalBest key is never written.
            GameManager.Instance.AddPoints(3);
            Play.Wait(3f);
            Assert.Equal(3, PlayerPrefs.GetInt("PersonalBest1"));
            Assert.False(PlayerPrefs.HasKey("PersonalBest"));
        }
        finally
        {
            // Drops the owned SKU and resets the build and prefs so later tests start free.
            OpenIAB.OwnForTest(PurchasesManager.SKU_PREMIUM_VERSION, false);
            BuildManager.Instance.BuildVersion = BuildManager.BuildType.FREE;
            PlayerPrefs.DeleteAll();
        }
    }

    [Fact]
    public void TheTitleMenuTogglesSettingsQualityAndSoundAndOpensCreditsAndLinks()
    {
        Play.Load("Title");
        var title = Play.Find<TitleMenuHandler>();
        Program.Press("Settings");
        Assert.True(title.settingsPanelObject.activeSelf);

        // HighSettings counts as 1 when unset. Quality flips it, and the check image is active
        // only when the new value is 1.
        int high = PlayerPrefs.GetInt("HighSettings", 1);
        Program.Press("Quality");
        Assert.Equal(1 - high, PlayerPrefs.GetInt("HighSettings"));
        Assert.Equal(high == 0, title.settingsCheckImageObject.activeSelf);
        Program.Press("Quality");

        int muted = PlayerPrefs.GetInt("AudioIsMuted");
        // Sound flips AudioIsMuted, pauses the listener when muted and swaps the button's override
        // sprite. Each toggle is pressed twice to leave the prefs as found.
        Program.Press("Sound");
        Assert.Equal(1 - muted, PlayerPrefs.GetInt("AudioIsMuted"));
        Assert.Equal(muted == 0, AudioListener.pause);
        Assert.Same(muted == 0 ? title.unmuteSprite : title.muteSprite, title.muteButton.GetComponent<Image>().overrideSprite);
        Program.Press("Sound");
        Program.Press("Settings");
        Assert.False(title.settingsPanelObject.activeSelf);

        // Credits opens an interactable panel and sets the lock that Close releases.
        Program.Press("Credits");
        Assert.True(CreditsHandler.Instance.CreditsLocked);
        Assert.True(title.creditsObject.GetComponent<CanvasGroup>().interactable);
        // Studio and Artist each open a URL and complete an achievement. Composer opens its URL,
        // but the count of completed achievements doesn't change.
        Assert.Contains("[open url] " + Global.ZalvetiaUrl, Play.Output(() => Program.Press("Studio")));
        Assert.Contains("[open url] " + Global.DimUrl, Play.Output(() => Program.Press("Artist")));
        Assert.Contains(AchievementManager.ZALVETIAFAN, Play.Achievements());
        Assert.Contains(AchievementManager.DIMFAN, Play.Achievements());
        int reported = Play.Achievements().Length;
        Assert.Contains("[open url] " + Global.SylelixUrl, Play.Output(() => Program.Press("Composer")));
        Assert.Equal(reported, Play.Achievements().Length);
        Program.Press("Close");
        Play.Wait(0.6f);
        Assert.False(title.creditsObject.activeSelf);
        Assert.False(CreditsHandler.Instance.CreditsLocked);
    }

    /// <summary>A new ads manager, as a scene would hold one, with an ad every second menu click.</summary>
    private static AdsManager FreshAds()
    {
        UnityEngine.Object.Destroy(AdsManager.Instance.gameObject);
        var go = new GameObject("AdsManager");
        // The object is built inactive so these fields are set before the component's Awake and
        // OnEnable run on activation. One click per ad and a fixed 2 s game-over time make the
        // schedule the same on every run.
        go.SetActive(false);
        var ads = go.AddComponent<AdsManager>();
        // Both fallbacks are on: an unfilled Unity ad falls to AdMob, and then to the offline
        // prompt.
        ads.AdMobFallback = ads.OfflineFallback = true;
        ads.MinMenuClicks = ads.MaxMenuClicks = 1;
        ads.MinGameOverTime = ads.MaxGameOverTime = 2f;
        go.SetActive(true);
        return ads;
    }

    [Fact]
    public void AdsShowAfterTheirClicksOrTimerFallBackWhenNoneIsReadyAndStayOffInPremium()
    {
        try
        {
            BuildManager.Instance.BuildVersion = BuildManager.BuildType.FREE;
            var ads = FreshAds();
            Play.Load("Title");
            Program.Press("Settings");
            // With one click between ads, the first Sound press shows none and the second shows a
            // Unity ad.
            Assert.DoesNotContain("[ad]", Play.Output(() => Program.Press("Sound")));
            Assert.Contains("[ad] Unity Ads", Play.Output(() => Program.Press("Sound")));

            Play.Run();
            Assert.Contains("[ad] Unity Ads", Play.Output(() => Play.Wait(3.5f)));

            UnityEngine.Advertisements.Advertisement.NoFill = true;
            // With Unity ads unfilled, two menu clicks fall back to AdMob. With AdMob unfilled
            // too, a fresh manager with its clicks reset shows the support dialog, answered no.
            Assert.Contains("[ad] AdMob", Play.Output(() => { ads.MenuInsterstitial(); ads.MenuInsterstitial(); }));
            GoogleMobileAds.Api.InterstitialAd.NoFill = true;
            ads = FreshAds();
            Assert.Contains("[dialog] Support us", Play.Output(() => { ads.MenuInsterstitial(); ads.MenuInsterstitial(); }, "n\n"));

            BuildManager.Instance.BuildVersion = BuildManager.BuildType.PREMIUM;
            UnityEngine.Advertisements.Advertisement.NoFill = false;
            // In the premium build, four menu clicks and a game-over call print nothing, so no ad
            // or dialog is shown.
            Assert.DoesNotContain("[", Play.Output(() =>
            {
                for (int i = 0; i < 4; i++) ads.MenuInsterstitial();
                ads.GameOverInsterstitial();
            }));
        }
        finally
        {
            UnityEngine.Advertisements.Advertisement.NoFill = false;
            GoogleMobileAds.Api.InterstitialAd.NoFill = false;
            BuildManager.Instance.BuildVersion = BuildManager.BuildType.FREE;
        }
    }

    /// <summary>Frames of 1/30 s for 6.2 s of the clock, then a touch of the top ends the run.</summary>
    private static void SlowRun(Player player)
    {
        var until = DateTime.UtcNow.AddSeconds(6.2);
        // A 25 ms sleep per 1/30 s frame keeps the real rate under 40 frames a second until 6.2 s
        // of wall clock pass. The run then ends at the top.
        Play.Steer(player, () => { Thread.Sleep(25); return DateTime.UtcNow > until; }, 30f, 1f / 30f);
        player.transform.position = new Vector3(player.transform.position.x, 13.8f, 0);
        Host.Frame(1f / 30f);
    }

    [Fact]
    public void ASlowRunAsksForLowSettingsOnceAndYesReloadsWithThem()
    {
        try
        {
            // High settings on and the prompt not yet shown, so the level opens with its
            // high-settings objects active.
            PlayerPrefs.SetInt("HighSettings", 1);
            PlayerPrefs.SetInt("LowQualityDialogShown", 0);
            var player = Play.Run();
            var level = LevelManager.Instance;
            Assert.True(level.HighSettings[0].activeSelf);
            Assert.False(level.LowSettings[0].activeSelf);

            // Answering yes stores HighSettings 0 and reloads the level. The new LevelManager
            // shows its low-settings objects.
            Assert.Contains("[dialog] Quality settings", Play.Output(() => SlowRun(player), "y\n"));
            Assert.Equal(0, PlayerPrefs.GetInt("HighSettings"));
            Assert.NotSame(level, LevelManager.Instance);
            Play.Wait(0.1f);
            Assert.False(LevelManager.Instance.HighSettings[0].activeSelf);
            Assert.True(LevelManager.Instance.LowSettings[0].activeSelf);

            PlayerPrefs.SetInt("HighSettings", 1);
            Play.Wait(3f);
            // With HighSettings back at 1, a second slow run shows no prompt, because
            // LowQualityDialogShown was set by the first.
            Assert.DoesNotContain("Quality settings", Play.Output(() => SlowRun(Play.Find<Player>()), "y\n"));
        }
        finally
        {
            PlayerPrefs.SetInt("HighSettings", 1);
        }
    }

    [Fact]
    public void PastTheThresholdTheWorldShiftsBackByTheSameX()
    {
        var player = Play.Run();
        // Threshold 20 with the player steered past x 15. The next loop records positions each
        // frame and stops on the first frame the player's x drops, which is the frame of the
        // shift.
        player.GetComponent<FloatingOrigin>().Threshold = 20f;
        Play.Steer(player, () => player.transform.position.x > 15f);
        // Wall smoke gives an effect object to track alongside the nearest floor, the first
        // pattern and the camera.
        player.PlayWallSmoke();
        var camera = Camera.main.transform;
        var floor = GameObject.FindGameObjectsWithTag("Floor").Select(f => f.transform)
            .First(f => Math.Abs(f.position.x - player.transform.position.x) < 15f);
        var pattern = LevelManager.Instance.PatternsParent.transform.GetChild(0);
        var smoke = LevelManager.Instance.EffectsParent.transform.Cast<Transform>().First(t => t.name == "Cloud Object");
        float playerX = 0, cameraX = 0, floorX = 0, patternX = 0, smokeX = 0;
        Play.Steer(player, () =>
        {
            if (player.transform.position.x < playerX) return true;
            playerX = player.transform.position.x;
            cameraX = camera.position.x;
            floorX = floor.position.x;
            patternX = pattern.position.x;
            smokeX = smoke.position.x;
            return false;
        }, 5f);

        // The floor's shift must be 20 to 21, leaving the player between 0 and 0.5. The pattern
        // and smoke move by the same amount to 3 decimals, and the camera within 0.5 of it.
        float shift = floorX - floor.position.x;
        Assert.InRange(shift, 20f, 21f);
        Assert.InRange(player.transform.position.x, 0f, 0.5f);
        Assert.Equal(shift, patternX - pattern.position.x, 3);
        Assert.Equal(shift, smokeX - smoke.position.x, 3);
        Assert.InRange(cameraX - camera.position.x - shift, -0.5f, 0.5f);
    }

    [Fact]
    public void TheDebugOverlayWritesFpsAndDifficultyOnlyInDebugMode()
    {
        try
        {
            GameManager.Instance.DebugMode = true;
            Play.Run();
            Play.Wait(1.1f);
            var debug = Play.Find<DebugHandler>();
            // At 60 frames a second, after 1.1 s the overlay shows 59 to 61 FPS and difficulty 0.
            // With debug mode off, a reloaded Game has no DebugHandler.
            Assert.Matches("^FPS : (59|60|61)$", debug.FPSText.text);
            Assert.Equal("Difficulty : 0", debug.DifficultyText.text);

            GameManager.Instance.DebugMode = false;
            Play.Load("Game");
            Assert.Null(Play.Find<DebugHandler>());
        }
        finally
        {
            GameManager.Instance.DebugMode = false;
        }
    }

    [Fact]
    public void TheLoadingScreenLoadsTheNamedScene()
    {
        Play.Load("Title");
        // LoadLevel doesn't switch scene within the call; the scene is GameLoader after 0.1 s of
        // frames.
        new GameObject("Loading Screen").AddComponent<LoadingScreen>().LoadLevel("GameLoader");
        Assert.Equal("Title", Host.CurrentScene);
        Play.Wait(0.1f);
        Assert.Equal("GameLoader", Host.CurrentScene);
    }

    [Fact]
    public void WhenADifficultyRunsOutTheNextLoadsAndTheSpeedChangesWhereItsLastPatternEnded()
    {
        var player = Play.Run();
        // Steering until difficulty 1 loads, lastX keeps the largest pattern x seen, which is
        // where difficulty 0's last pattern ends.
        Func<bool> speedChanged = () => LevelManager.Instance.EffectsParent.transform.Cast<Transform>().Any(t => t.name == "Speed Particles Object");
        float lastX = 0f;
        Play.Steer(player, () =>
        {
            foreach (Transform t in LevelManager.Instance.PatternsParent.transform) lastX = Math.Max(lastX, t.position.x);
            return WorldPop.Instance.CurrentLevelDifficulty == 1;
        }, 40f);
        Assert.Equal(1, WorldPop.Instance.CurrentLevelDifficulty);
        // Difficulty 1 sets the next speed to 9, and the speed effect appears within half a unit
        // past lastX.
        Assert.Equal(9f, player.GetNextSpeed());
        Play.Steer(player, speedChanged, 10f);
        Assert.InRange(player.transform.position.x, lastX, lastX + 0.5f);

        player = Play.Run("Training", GameManager.GameType.TRAINING);
        // In training, four points leave the difficulty at 0.
        Play.Steer(player, () => GameManager.Instance.Points >= 4);
        Assert.Equal(4, GameManager.Instance.Points);
        Assert.Equal(0, WorldPop.Instance.CurrentLevelDifficulty);

        // A run of a faster level changes speed where its spawner starts, not where the last run left it.
        player.transform.position = new Vector3(player.transform.position.x, 13.8f, 0);
        // After the top ends the run and 3 s pass, Next then Retry starts the next level. The
        // speed effect appears within 0.5 past the spawner's x.
        Play.Wait(3f);
        Program.Press("Next");
        Program.Press("Retry");
        float start = WorldPop.Instance.transform.position.x;
        Play.Steer(player, speedChanged, 10f);
        Assert.InRange(player.transform.position.x, start, start + 0.5f);
    }
}
