/*
 * Keeps a player's lifetime run statistics and the achievement ids already granted in a small
 * binary file under the app's persistent data path, and reports achievements to the active Social
 * platform. The singleton loads that file on first use. UpdateData takes each finished run, adds
 * its numbers to the lifetime counters and calls CompleteAchievement for each threshold met.
 * CompleteAchievement goes through SetAchievementProgress, whose successful report records the id
 * locally, may set the crown and rewrites the file. CheckAchievements instead pulls completed
 * achievements from the platform and rebuilds the crown and best score from the highest crown
 * found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class AchievementManager
{
	/// <summary>
	/// Everything kept between sessions. SavePlayerData and LoadPlayerData write and read these
	/// fields by hand in a fixed order, so a new field has to be added to both methods.
	/// </summary>
	[Serializable]
	private class PlayerData
	{
		public int ObstacleCount;
		public int JumpCount;
		public int BreakCount;
		public int DeathCount;
		/// <summary>
		/// 0 means no crown has been assigned; AssignCrown writes 1 to 8 for bronze through master
		/// platinum.
		/// </summary>
		public int CrownType;
		/// <summary>
		/// Ids whose completion was reported or fetched. SetAchievementProgress skips any id
		/// already here, so it is not sent to the platform again.
		/// </summary>
		public List<string> AchievementsDone;

		public PlayerData ()
		{
			ObstacleCount = 0;
			JumpCount = 0;
			BreakCount = 0;
			DeathCount = 0;
			CrownType = 0;
			AchievementsDone = new List<string> ();
		}
	}

	#region Singleton

	private static AchievementManager _instance;

	/// <summary>
	/// Loads the saved data, restores the public CrownType from its stored number and writes the
	/// file back at once. A missing file, or one with a wrong marker, is therefore rewritten with
	/// defaults on first access.
	/// </summary>
	private AchievementManager ()
	{
		LoadPlayerData ();

		// The streak of short runs for NOOB lives only in memory, so it starts again at zero each
		// session.
		_noobDeaths = 0;

		// This cast only works if the numbers AssignCrown stores match the underlying values of
		// Player.CrownColor.
		CrownType = (Player.CrownColor)_playerData.CrownType;
		SavePlayerData ();
	}

	public static AchievementManager Instance {
		get {
			// Created lazily on first access to Instance, which is also when the file is first
			// read.
			return _instance ?? (_instance = new AchievementManager ());
		}
	}
	#endregion
	
	private static string _playerDataFilePath = Application.persistentDataPath + "/playerData.dat";

	/// <summary>
	/// Written first in the file. LoadPlayerData reads the counters only when the first 32-bit
	/// value equals this; otherwise it keeps the defaults.
	/// </summary>
	private const int PlayerDataFileMarker = 0x50444154;

	//Android Achievement
	public static string BABYDRAGON = "YOUR_ACHIEVEMENT_ID_BABYDRAGON";							// 10 Obstacles
	public static string TEENDRAGON = "YOUR_ACHIEVEMENT_ID_TEENDRAGON";							// 100 Obstacles
	public static string ELITEDRAGON = "YOUR_ACHIEVEMENT_ID_ELITEDRAGON";						// 1000 Obstacles
	
	public static string REBIRTH = "YOUR_ACHIEVEMENT_ID_REBIRTH";							// Player dies 10 times
	public static string TRYHARDER = "YOUR_ACHIEVEMENT_ID_TRYHARDER";							// Player dies 50 times
	public static string DEATHISMYFRIEND = "YOUR_ACHIEVEMENT_ID_DEATHISMYFRIEND";					// Player dies 150 times
	public static string PLATINUMPHOENIX = "YOUR_ACHIEVEMENT_ID_PLATINUMPHOENIX";					// Player dies 300 times
	
	public static string HOOLIGAN = "YOUR_ACHIEVEMENT_ID_HOOLIGAN";							// 10 breaks
	public static string SERIALBREAKER = "YOUR_ACHIEVEMENT_ID_SERIALBREAKER";						// 100 breaks
	public static string DASHITBREAKIT = "YOUR_ACHIEVEMENT_ID_DASHITBREAKIT";						// 1000 breaks
	
	public static string ILOVEBASHING = "YOUR_ACHIEVEMENT_ID_ILOVEBASHING";						// 5 Breaks in a Run
	public static string HEADBANGER = "YOUR_ACHIEVEMENT_ID_HEADBANGER";							// 10 Breaks in a Run
	public static string KNUCKLEHEAD = "YOUR_ACHIEVEMENT_ID_KNUCKLEHEAD";						// 30 Breaks in a Run
	public static string NATUREKILLER = "YOUR_ACHIEVEMENT_ID_NATUREKILLER";						// 50 Breaks in a Run
	
	public static string JUMPSTYLE = "YOUR_ACHIEVEMENT_ID_JUMPSTYLE";							// 1000 Jumps
	public static string POGOSTICK = "YOUR_ACHIEVEMENT_ID_POGOSTICK";							// 5000 Jumps
	public static string MASTERKANGAROO = "YOUR_ACHIEVEMENT_ID_MASTERKANGAROO";						// 10000 Jumps
	
	public static string ICARUS = "YOUR_ACHIEVEMENT_ID_ICARUS";

	public static string THEFALL = "YOUR_ACHIEVEMENT_ID_THEFALL";

	public static string SUICIDE = "YOUR_ACHIEVEMENT_ID_SUICIDE";							// Die without jumping once

	public static string NOOB = "YOUR_ACHIEVEMENT_ID_NOOB";								// Die before reaching 10 Obstacles 10 times

	public static string ZALVETIAFAN = "YOUR_ACHIEVEMENT_ID_GLITCHRFAN";

	public static string DIMFAN = "YOUR_ACHIEVEMENT_ID_DIMFAN";

	//Leaderboard Crown assignement
	public static string BRONZECROWN = "YOUR_ACHIEVEMENT_ID_BRONZECROWN";						// 40
	public static string SILVERCROWN = "YOUR_ACHIEVEMENT_ID_SILVERCROWN";						// 50
	public static string GOLDCROWN = "YOUR_ACHIEVEMENT_ID_GOLDCROWN";							// 65
	public static string PLATINUMCROWN = "YOUR_ACHIEVEMENT_ID_PLATINUMCROWN";						// 80

	public static string BRONZEMASTERCROWN = "YOUR_ACHIEVEMENT_ID_BRONZEMASTERCROWN";						// 100
	public static string SILVERMASTERCROWN = "YOUR_ACHIEVEMENT_ID_SILVERMASTERCROWN";						// 125
	public static string GOLDMASTERCROWN = "YOUR_ACHIEVEMENT_ID_GOLDMASTERCROWN";							// 150
	public static string PLATINUMMASTERCROWN = "YOUR_ACHIEVEMENT_ID_PLATINUMMASTERCROWN";						// 200

	private int _noobDeaths;
	private PlayerData _playerData;
	/// <summary>
	/// Read by other code. AssignCrown and the constructor keep it in line with
	/// _playerData.CrownType.
	/// </summary>
	public Player.CrownColor CrownType;

	public void CheckAchievements ()
	{
		// The callback runs when the platform answers. A null array changes nothing and leaves
		// FirstAchivementCheckDone unset.
		Social.LoadAchievements (delegate(IAchievement[] loadedAchievements) {

			if (loadedAchievements != null) {
				List<IAchievement> achievementsArray = new List<IAchievement> (loadedAchievements);
				string[] achievementsDone = achievementsArray
					.Where (x => x.completed == true)
						.Select (x => x.id).ToArray ();

				// The checks run from the highest crown down, so only the best completed crown
				// counts. With SILVERCROWN and GOLDMASTERCROWN both done, the best score becomes
				// 150 and the crown 7. Each best score equals that crown's run threshold in
				// UpdateData.
				if (achievementsDone.Length > 0) {
					if (achievementsDone.Contains (PLATINUMMASTERCROWN)) {
						GameManager.Instance.SetBestScore (200);
						AssignCrown (PLATINUMMASTERCROWN);
					} else if (achievementsDone.Contains (GOLDMASTERCROWN)) {
						GameManager.Instance.SetBestScore (150);
						AssignCrown (GOLDMASTERCROWN);
					} else if (achievementsDone.Contains (SILVERMASTERCROWN)) {
						GameManager.Instance.SetBestScore (125);
						AssignCrown (SILVERMASTERCROWN);
					} else if (achievementsDone.Contains (BRONZEMASTERCROWN)) {
						GameManager.Instance.SetBestScore (100);
						AssignCrown (BRONZEMASTERCROWN);
					} else if (achievementsDone.Contains (PLATINUMCROWN)) {
						GameManager.Instance.SetBestScore (80);
						AssignCrown (PLATINUMCROWN);
					} else if (achievementsDone.Contains (GOLDCROWN)) {
						GameManager.Instance.SetBestScore (65);
						AssignCrown (GOLDCROWN);
					} else if (achievementsDone.Contains (SILVERCROWN)) {
						GameManager.Instance.SetBestScore (50);
						AssignCrown (SILVERCROWN);
					} else if (achievementsDone.Contains (BRONZECROWN)) {
						GameManager.Instance.SetBestScore (40);
						AssignCrown (BRONZECROWN);
					}
				}

				// Recording the fetched ids locally makes later SetAchievementProgress calls skip
				// them.
				foreach (string achievementId in achievementsDone) {
					_playerData.AchievementsDone.Add (achievementId);
				}
				
				SavePlayerData ();

				// Set only after a non-null load, so GameManager.SocialAuthenticate repeats this
				// check after each successful sign-in until one load succeeds.
				PlayerPrefs.SetInt("FirstAchivementCheckDone", 1);
			}
		});
	}

	/// <summary>
	/// Reports only in GAME mode, only for ids not yet recorded, and only while the local user is
	/// signed in. Otherwise it returns, at most writing a debug log.
	/// </summary>
	public void SetAchievementProgress (string achievementKey, float progress)
	{
		if (GameManager.Instance.GameMode == GameManager.GameType.GAME) {
			if (!_playerData.AchievementsDone.Contains (achievementKey)) {
				if (Social.localUser != null && Social.localUser.authenticated) {
					Social.ReportProgress (achievementKey, progress,
						delegate(bool success) {
							// The id is recorded and saved only after the platform confirms. A
							// failed report is sent again the next time its threshold is met.
							if (!success) return;
							Utils.LogOnlyInDebug ("Achievement saved");
							_playerData.AchievementsDone.Add (achievementKey);

							// Ids that are not crowns leave the crown unchanged.
							AssignCrown (achievementKey);
							SavePlayerData ();
						});
				} else {
					Utils.LogOnlyInDebug ("Not connected to Social Game Services");
				}
			}
		}
	}

	public void CompleteAchievement (string achievementKey)
	{
		// 100 is full completion on the 0 to 100 scale that ReportProgress takes.
		SetAchievementProgress (achievementKey, 100.0f);
	}

	/// <summary>
	/// Maps each crown id to its stored number (1 to 8) and its enum value; any other id changes
	/// nothing. Callers save afterwards.
	/// </summary>
	private void AssignCrown (string achievementKey)
	{
		if (achievementKey.Equals (BRONZECROWN)) {
			_playerData.CrownType = 1;
			CrownType = Player.CrownColor.Bronze;
		} else if (achievementKey.Equals (SILVERCROWN)) {
			_playerData.CrownType = 2;
			CrownType = Player.CrownColor.Silver;
		} else if (achievementKey.Equals (GOLDCROWN)) {
			_playerData.CrownType = 3;
			CrownType = Player.CrownColor.Gold;
		} else if (achievementKey.Equals (PLATINUMCROWN)) {
			_playerData.CrownType = 4;
			CrownType = Player.CrownColor.Platine;
		} else if (achievementKey.Equals (BRONZEMASTERCROWN)) {
			_playerData.CrownType = 5;
			CrownType = Player.CrownColor.MasterBronze;
		} else if (achievementKey.Equals (SILVERMASTERCROWN)) {
			_playerData.CrownType = 6;
			CrownType = Player.CrownColor.MasterSilver;
		} else if (achievementKey.Equals (GOLDMASTERCROWN)) {
			_playerData.CrownType = 7;
			CrownType = Player.CrownColor.MasterGold;
		} else if (achievementKey.Equals (PLATINUMMASTERCROWN)) {
			_playerData.CrownType = 8;
			CrownType = Player.CrownColor.MasterPlatine;
		}
	}

	/// <summary>
	/// Layout: the marker, then ObstacleCount, JumpCount, BreakCount, DeathCount, CrownType and the
	/// id count as 32-bit ints, then each id as a length-prefixed string. LoadPlayerData reads them
	/// back in exactly this order.
	/// </summary>
	private void SavePlayerData ()
	{
		FileStream file = File.Open (_playerDataFilePath, FileMode.OpenOrCreate);
		BinaryWriter writer = new BinaryWriter (file);
		writer.Write (PlayerDataFileMarker);
		writer.Write (_playerData.ObstacleCount);
		writer.Write (_playerData.JumpCount);
		writer.Write (_playerData.BreakCount);
		writer.Write (_playerData.DeathCount);
		writer.Write (_playerData.CrownType);
		writer.Write (_playerData.AchievementsDone.Count);
		foreach (string achievementId in _playerData.AchievementsDone) {
			// BinaryWriter rejects null strings, so a null id is written as empty and the stored
			// count still matches the strings that follow.
			writer.Write (achievementId ?? string.Empty);
		}
		writer.Flush ();
		file.Close ();
	}

	/// <summary>
	/// A missing file, a wrong marker or an IOException (which includes reading past the end) each
	/// leave _playerData as a fresh default PlayerData.
	/// </summary>
	private void LoadPlayerData ()
	{
		if (File.Exists (_playerDataFilePath)) {
			FileStream file = File.Open (_playerDataFilePath, FileMode.Open);
			try {
				BinaryReader reader = new BinaryReader (file);
				PlayerData data = new PlayerData ();
				if (reader.ReadInt32 () == PlayerDataFileMarker) {
					data.ObstacleCount = reader.ReadInt32 ();
					data.JumpCount = reader.ReadInt32 ();
					data.BreakCount = reader.ReadInt32 ();
					data.DeathCount = reader.ReadInt32 ();
					data.CrownType = reader.ReadInt32 ();
					int achievementCount = reader.ReadInt32 ();
					for (int i = 0; i < achievementCount; i++) {
						data.AchievementsDone.Add (reader.ReadString ());
					}
				}
				// Reached with untouched defaults when the marker did not match.
				_playerData = data;
			} catch (IOException) {
				_playerData = new PlayerData ();
			} finally {
				file.Close ();
			}
		} else {
			_playerData = new PlayerData ();
		}
	}

	//Called when a run ends
	public void UpdateData (int obstacles, int jumps, int breaks, int deaths)
	{
		// Outside GAME mode the counters and achievements are left alone, but the file is still
		// rewritten at the end.
		if (GameManager.Instance.GameMode == GameManager.GameType.GAME) {
		
			// Run totals are added to the lifetime totals. The lifetime tiers test these sums,
			// while the crown, breaks-in-a-run, SUICIDE and NOOB checks test this run's own
			// arguments.
			_playerData.ObstacleCount += obstacles;
			_playerData.JumpCount += jumps;
			_playerData.BreakCount += breaks;
			_playerData.DeathCount += deaths;

			#region Achievements

			//Android Achievement
			if (_playerData.ObstacleCount >= 1000) {
				CompleteAchievement (ELITEDRAGON);
			} else if (_playerData.ObstacleCount >= 100) {
				CompleteAchievement (TEENDRAGON);
			} else if (_playerData.ObstacleCount >= 10) {
				CompleteAchievement (BABYDRAGON);
			}
			
			// Each lifetime chain is an else-if, so a call reports only the highest tier reached.
			// For example, a DeathCount of 60 reports TRYHARDER alone.
			if (_playerData.DeathCount >= 300) {
				CompleteAchievement (PLATINUMPHOENIX);
			} else if (_playerData.DeathCount >= 150) {
				CompleteAchievement (DEATHISMYFRIEND);
			} else if (_playerData.DeathCount >= 50) {
				CompleteAchievement (TRYHARDER);
			} else if (_playerData.DeathCount >= 10) {
				CompleteAchievement (REBIRTH);
			}
			
			if (_playerData.BreakCount >= 1000) {
				CompleteAchievement (DASHITBREAKIT);
			} else if (_playerData.BreakCount >= 100) {
				CompleteAchievement (SERIALBREAKER);
			} else if (_playerData.BreakCount >= 10) {
				CompleteAchievement (HOOLIGAN);
			}
			
			if (_playerData.JumpCount >= 10000) {
				CompleteAchievement (MASTERKANGAROO);
			} else if (_playerData.JumpCount >= 5000) {
				CompleteAchievement (POGOSTICK);
			} else if (_playerData.JumpCount >= 1000) {
				CompleteAchievement (JUMPSTYLE);
			}

			// The crown checks are separate ifs, so a run of 70 obstacles completes BRONZECROWN,
			// SILVERCROWN and GOLDCROWN in that order. Ids already recorded are skipped inside
			// SetAchievementProgress.
			if (obstacles >= 40) {
				CompleteAchievement (BRONZECROWN);
			}
			
			if (obstacles >= 50) {
				CompleteAchievement (SILVERCROWN);
			}
			
			if (obstacles >= 65) {
				CompleteAchievement (GOLDCROWN);
			}
			
			if (obstacles >= 80) {
				CompleteAchievement (PLATINUMCROWN);
			}
			
			if (obstacles >= 100) {
				CompleteAchievement (BRONZEMASTERCROWN);
			}
			
			if (obstacles >= 125) {
				CompleteAchievement (SILVERMASTERCROWN);
			}
			
			if (obstacles >= 150) {
				CompleteAchievement (GOLDMASTERCROWN);
			}
			
			if (obstacles >= 200) {
				CompleteAchievement (PLATINUMMASTERCROWN);
			}
			
			// Breaks in a run work the same way: 12 breaks report ILOVEBASHING and HEADBANGER.
			if (breaks >= 5) {
				CompleteAchievement (ILOVEBASHING);
			}
			
			if (breaks >= 10) {
				CompleteAchievement (HEADBANGER);
			}
			
			if (breaks >= 30) {
				CompleteAchievement (KNUCKLEHEAD);
			}
			
			if (breaks >= 50) {
				CompleteAchievement (NATUREKILLER);
			}

			if (jumps == 0) {
				CompleteAchievement (SUICIDE);
			}
			
			// Counts consecutive runs under 10 obstacles. The tenth such run completes NOOB and
			// restarts the count, and any longer run resets it; nine short runs followed by one of
			// 12 obstacles leave the count at 0.
			if (obstacles < 10) {
				_noobDeaths++;
				
				if (_noobDeaths >= 10) {
					_noobDeaths = 0;
					CompleteAchievement (NOOB);
				}
			} else {
				_noobDeaths = 0;
			}

			#endregion
		}

		SavePlayerData ();
	}
}
