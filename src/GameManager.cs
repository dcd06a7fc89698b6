/*
 * Holds the current run's points, jumps and breaks, plus the pause state, game mode and best
 * score, and starts platform services when the singleton is first created. Creation starts
 * analytics and crash reporting, makes sure NotificationManager exists, activates the Play Games
 * platform and signs in. A successful sign-in can trigger AchievementManager's sync. Best scores
 * are kept in PlayerPrefs, with a separate key for each start difficulty in training.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.CrashLog;
using UnityEngine.SocialPlatforms;
using UnityEngine.Cloud.Analytics;

public class GameManager
{
	#region Singleton

	private static GameManager _instance;

	private GameManager ()
	{
		Points = 0;
		Jumps = 0;
		Breaks = 0;

		BestScore = 0;
		IsPaused = true;

		DebugMode = false;

		GameMode = GameType.GAME;
		
		UnityAnalytics.StartSDK (Global.UnityProjectId);
		CrashReporting.Init (Global.UnityProjectId, string.Empty, string.Empty);

		// Reading Instance makes NotificationManager get created along with this manager.
		NotificationManager notificationManager = NotificationManager.Instance;

		// Activation comes before SocialAuthenticate so that Social.localUser goes through the
		// Play Games platform.
		PlayGamesPlatform.Activate ();
		SocialAuthenticate ();

		// Restores a mute chosen in an earlier session; nothing here unmutes.
		if (PlayerPrefs.GetInt ("AudioIsMuted") == 1) {
			AudioListener.pause = true;
			AudioListener.volume = 0;
		}
	}

	public static GameManager Instance {
		get {
			return _instance ?? (_instance = new GameManager ());
		}
	}

	#endregion
	public enum GameType{
		TRAINING,
		GAME
	}
	public GameType GameMode;

	public int Points { get; private set; }

	public int Jumps { get; private set; }

	public int Breaks { get; private set; }

	public int BestScore { get; private set; }

	public bool IsPaused { get; private set; }

	public bool SplashscreenShown { get; set; }

	public bool DebugMode { get; set; }


	public void SocialAuthenticate ()
	{
		Social.localUser.Authenticate (delegate(bool success) {
			Utils.LogOnlyInDebug ("Connected : " + success.ToString ());

			// AchievementManager.CheckAchievements sets FirstAchivementCheckDone only after a
			// successful fetch, so until then every successful sign-in runs the check.
			if (success && PlayerPrefs.GetInt("FirstAchivementCheckDone", 0) == 0) {
				AchievementManager.Instance.CheckAchievements();
			}
		});
	}

	public void Reset ()
	{
		// Clears only the per-run counters; BestScore, IsPaused and GameMode are kept.
		Points = 0;
		Jumps = 0;
		Breaks = 0;
	}

	public void ResetPoints (int points = 0)
	{
		Points = points;
	}

	public void AddPoints (int pointsToAdd)
	{
		Points += pointsToAdd;
	}

	public void ResetJumps (int jumps = 0)
	{
		Jumps = jumps;
	}

	public void AddJumps (int jumpsToAdd)
	{
		Jumps += jumpsToAdd;
	}

	public void ResetBreaks (int breaks = 0)
	{
		Breaks = breaks;
	}

	public void AddBreaks (int breaksToAdd)
	{
		Breaks += breaksToAdd;
	}

	public void InitBestScore ()
	{
		if (GameMode == GameType.TRAINING) {
			// In training the key is "PersonalBest" followed by the text of
			// WorldPop.Instance.StartDifficulty, so each start difficulty has its own best. GAME
			// mode uses "PersonalBest" alone.
			BestScore = PlayerPrefs.GetInt ("PersonalBest" + WorldPop.Instance.StartDifficulty, 0);
		} else {
			BestScore = PlayerPrefs.GetInt ("PersonalBest", 0);
		}
	}

	public void SetBestScore (int score)
	{
		// Stores the given score as is, without comparing it to the current best.
		BestScore = score;

		if (GameMode == GameType.TRAINING) {
			PlayerPrefs.SetInt ("PersonalBest" + WorldPop.Instance.StartDifficulty, BestScore);
		} else {
			PlayerPrefs.SetInt ("PersonalBest", BestScore);
		}
	}

	public void Pause ()
	{
		IsPaused = true;
	}

	public void UnPause ()
	{
		IsPaused = false;
	}
}
