/*
 * Drives the title menu. Start restores saved preferences (mute, quality, best score) from
 * PlayerPrefs and plays the splash logos once per session. StartGame and Training fire the black
 * overlay's "Show" trigger. When that animation reports completion through
 * GUIAnimationEvents.OverlayShowCompleted, LoadGameScene loads the GameLoader scene
 * asynchronously. The buttons share _buttonsLocked to ignore repeated presses; it is cleared by a
 * one-second Invoke or by the training dialog's dismissal event. The static event subscriptions
 * made in Start are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;
using System.Collections;
using System;
using GooglePlayGames;

public class TitleMenuHandler : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the most recently awakened menu becomes the shared instance.
	/// </summary>
	public static TitleMenuHandler Instance { get; private set; } 

	public Animator blackOverlayAnimator;
	public Animator zalvetiaLogoAnimator;
	public Animator dimLogoAnimator;

	public GameObject titleScreenObject;
	public GameObject splashObject;
	private Animator _splashAnimator;

	public GameObject fireflyObject;

	public GameObject creditsObject;

	public GameObject trainingObject;
	public GameObject bestScoreObject;
	public Text bestScoreShadow;
	public Text bestScoreText;

	public Sprite enabledTrainingSprite;
	public Sprite enabledPressedTrainingSprite;

	public Sprite disabledTrainingSprite;
	public Sprite disabledPressedTrainingSprite;

	public GameObject settingsPanelObject;

	public GameObject settingsCheckImageObject;
	public Button muteButton;
	private Image _muteImageComponent;

	public Sprite muteSprite;
	public Sprite unmuteSprite;
	
	/// <summary>
	/// Cached in Awake, so GameManager.Instance must already exist when this object wakes.
	/// </summary>
	private GameManager _gm;

	private Button _trainingButton;
	private Image _trainingImage;
	/// <summary>
	/// Set by a button press and cleared only by UnlockButtons. StartGame and Training rely on the
	/// scene change or a dialog dismissal instead of a timer.
	/// </summary>
	private bool _buttonsLocked;
	private bool _settingsShown;

	/// <summary>
	/// Overwritten in Start from the "HighSettings" pref, which defaults to 1 (high).
	/// </summary>
	private bool _highSettings = true;

	public void Awake()
	{
		Instance = this;
		_gm = GameManager.Instance;
	}
	
	public void Start()
	{
		_muteImageComponent = muteButton.GetComponent<Image>();
		GUIAnimationEvents.OverlayShowCompleted += LoadGameScene;
		DialogFactory.OnTrainingDialogDismiss += UnlockButtons;
		BuildManager.BuildVersionChanged += TrainingStateChanged;

		if (muteButton != null)
		{
			// GetInt returns 0 for a missing key, so a first run counts as unmuted. While muted,
			// the button shows unmuteSprite, the action a press would take.
			if (PlayerPrefs.GetInt("AudioIsMuted") == 1)
			{
				_muteImageComponent.overrideSprite = unmuteSprite;
			}
		}

		if (trainingObject != null)
		{
			_trainingButton = trainingObject.GetComponent<Button>();
			_trainingImage = trainingObject.GetComponent<Image>();

			// Only the disabled look is applied here; the enabled sprites come from the scene
			// setup. TrainingStateChanged handles later changes.
			if (!BuildManager.Instance.TrainingEnabled)
			{
				_trainingImage.sprite = disabledTrainingSprite;
				_trainingButton.spriteState = new SpriteState { pressedSprite = disabledPressedTrainingSprite };
			}
		}

		// A stored 0, or no key at all, means no score yet, so the panel is hidden rather than
		// showing "0".
		int personalBestScore = PlayerPrefs.GetInt("PersonalBest", 0);
		if (personalBestScore == 0)
		{
			bestScoreObject.SetActive(false);
		}
		else
		{
			bestScoreShadow.text = string.Empty + personalBestScore;
			bestScoreText.text = string.Empty + personalBestScore;
		}

		// Any nonzero stored int becomes true; the default of 1 selects high quality on first
		// launch.
		_highSettings = Convert.ToBoolean(PlayerPrefs.GetInt("HighSettings", 1));
		settingsCheckImageObject.SetActive(_highSettings);
		settingsPanelObject.SetActive(false);

		// The splash plays only while GameManager.SplashscreenShown is false; LaunchSplashscreens
		// sets it at its end. Otherwise the overlay hides at once to reveal the menu.
		if ((splashObject != null) && (!_gm.SplashscreenShown))
		{
			_splashAnimator = splashObject.GetComponent<Animator>();
			splashObject.SetActive(true);

			titleScreenObject.SetActive(false);
			fireflyObject.SetActive(false);

			StartCoroutine(LaunchSplashscreens());
		}
		else
		{
			blackOverlayAnimator.SetTrigger("Hide");
		}
	}

	/// <summary>
	/// Unsubscribing the static events stops them from calling into this destroyed handler after a
	/// scene change.
	/// </summary>
	public void OnDestroy()
	{
		GUIAnimationEvents.OverlayShowCompleted -= LoadGameScene;
		DialogFactory.OnTrainingDialogDismiss -= UnlockButtons;
		BuildManager.BuildVersionChanged -= TrainingStateChanged;
	}

	public void PlayBipSound()
	{
		SoundManager.Instance.PlayEffectRandomPitch("Bip Sound");
	}
	
	public void StartGame()
	{
		// No timed unlock here: the lock holds while the overlay animates and the next scene
		// loads.
		if (!_buttonsLocked)
		{
			_buttonsLocked = true;
			GameManager.Instance.GameMode  = GameManager.GameType.GAME;
			UnityAnalytics.CustomEvent("Start Game", new System.Collections.Generic.Dictionary<string, object> { { "val", 1 } });
			StartCoroutine(LaunchAnimBeforeGame());
		}
	}
	
	/// <summary>
	/// Subscribed to OverlayShowCompleted, so it runs once the overlay's "Show" animation finishes
	/// covering the screen.
	/// </summary>
	public void LoadGameScene()
	{
		Application.LoadLevelAsync("GameLoader");
	}

	
	/// <summary>
	/// Handles BuildManager.BuildVersionChanged by swapping both the normal sprite and the pressed
	/// sprite to match the current TrainingEnabled value.
	/// </summary>
	private void TrainingStateChanged()
	{
		if (!BuildManager.Instance.TrainingEnabled)
		{
			_trainingImage.sprite = disabledTrainingSprite;
			_trainingButton.spriteState = new SpriteState { pressedSprite = disabledPressedTrainingSprite };
		}
		else
		{
			_trainingImage.sprite = enabledTrainingSprite;
			_trainingButton.spriteState = new SpriteState { pressedSprite = enabledPressedTrainingSprite };
		}
	}

	private void UnlockButtons()
	{
		_buttonsLocked = false;
	}

	/// <summary>
	/// Yields one frame, then shows the overlay; the overlay's completion event then leads to
	/// LoadGameScene.
	/// </summary>
	private IEnumerator LaunchAnimBeforeGame()
	{
		yield return null;
		if (blackOverlayAnimator != null)
		{
			blackOverlayAnimator.SetTrigger("Show");
		}
	}

	/// <summary>
	/// Timeline in seconds: the first logo shows for 2.5 and fades for 0.8, the second logo shows
	/// for 1.5, and the menu activates behind the splash. After 0.8 more the splash fades, and
	/// after a final 0.8 it is disabled, about 6.4 in total.
	/// </summary>
	private IEnumerator LaunchSplashscreens()
	{
		zalvetiaLogoAnimator.SetTrigger("Show");
		yield return new WaitForSeconds(2.5f);
		zalvetiaLogoAnimator.SetTrigger("Hide");
		yield return new WaitForSeconds(0.8f);
	
		dimLogoAnimator.SetTrigger("Show");
		yield return new WaitForSeconds(1.5f);
		dimLogoAnimator.SetTrigger("Hide");

		titleScreenObject.SetActive(true);
		fireflyObject.SetActive(true);

		yield return new WaitForSeconds(0.8f);

		_splashAnimator.SetTrigger("Hide");
		yield return new WaitForSeconds(0.8f);

		splashObject.SetActive(false);

		// Set last, so the splash is skipped only on later returns to the title scene.
		_gm.SplashscreenShown = true;
	}

	public void HighScores()
	{
		// The interstitial request comes before the lock check, so it runs even on presses that
		// are ignored.
		AdsManager.Instance.MenuInsterstitial();
		if (!_buttonsLocked)
		{
			_buttonsLocked = true;
			// Releases the lock by method name after one second, whichever branch runs.
			Invoke("UnlockButtons", 1f);
			if (Social.localUser != null && Social.localUser.authenticated)
			{
				UnityAnalytics.CustomEvent("Leaderboard", new System.Collections.Generic.Dictionary<string, object> { { "val", 1 } });
				PlayGamesPlatform.Instance.ShowLeaderboardUI(Global.LeaderboardId);
			}
			else
			{
				DialogFactory.SocialConnectivity();
			}
		}
	}

	public void Achievements()
	{
		AdsManager.Instance.MenuInsterstitial();
		if (!_buttonsLocked)
		{
			_buttonsLocked = true;
			Invoke("UnlockButtons", 1f);
			if (Social.localUser != null && Social.localUser.authenticated)
			{
				UnityAnalytics.CustomEvent("Achievements", new System.Collections.Generic.Dictionary<string, object> { { "val", 1 } });
				Social.ShowAchievementsUI();
			}
			else
			{
				DialogFactory.SocialConnectivity();
			}
		}
	}

	public void Training()
	{
		if (!_buttonsLocked)
		{
			_buttonsLocked = true;
			// When training is disabled, the TrainingPremium dialog opens and the lock stays set
			// until DialogFactory.OnTrainingDialogDismiss calls UnlockButtons.
			if (BuildManager.Instance.TrainingEnabled)
			{
				UnityAnalytics.CustomEvent("Training", new System.Collections.Generic.Dictionary<string, object> { { "val", 1 } });
				GameManager.Instance.GameMode = GameManager.GameType.TRAINING;
				StartCoroutine(LaunchAnimBeforeGame());
			}
			else
			{
				DialogFactory.TrainingPremium();
			}
		}
	}

	public void Credits()
	{
		AdsManager.Instance.MenuInsterstitial();
		// Gated by CreditsHandler's own lock rather than _buttonsLocked.
		if (!CreditsHandler.Instance.CreditsLocked)
		{
			UnityAnalytics.CustomEvent("Credits", new System.Collections.Generic.Dictionary<string, object> { { "val", 1 } });
			creditsObject.SetActive(true);
			CreditsHandler.Instance.Open();
		}
	}

	public void ToggleSettings()
	{
		if (_settingsShown)
		{
			_settingsShown = false;
		}
		else
		{
			_settingsShown = true;
		}

		settingsPanelObject.SetActive(_settingsShown);
	}

	/// <summary>
	/// Only saves the preference and updates the checkmark; nothing in this method changes the
	/// rendering quality itself.
	/// </summary>
	public void ToggleQuality()
	{
		if (_highSettings)
		{
			PlayerPrefs.SetInt("HighSettings",0);
			_highSettings = false;
		}
		else
		{
			PlayerPrefs.SetInt("HighSettings", 1);
			_highSettings = true;
		}
		
		UnityAnalytics.CustomEvent("Toggle Quality", new System.Collections.Generic.Dictionary<string, object> { { "high", _highSettings } });

		settingsCheckImageObject.SetActive(_highSettings);
	}

	public void ToggleSound()
	{
		AdsManager.Instance.MenuInsterstitial();
		if (muteButton != null)
		{
			// Muting pauses the AudioListener and zeroes its volume. Unmuting restores both and
			// plays the bip as feedback. The analytics call below reads back the newly stored
			// value.
			if (PlayerPrefs.GetInt("AudioIsMuted") == 0)
			{
				PlayerPrefs.SetInt("AudioIsMuted", 1);
				AudioListener.pause = true;
				AudioListener.volume = 0f;
				_muteImageComponent.overrideSprite = unmuteSprite;
			}
			else
			{
				PlayerPrefs.SetInt("AudioIsMuted", 0);
				AudioListener.pause = false;
				AudioListener.volume = 1f;
				SoundManager.Instance.PlayEffectRandomPitch("Bip Sound");
				_muteImageComponent.overrideSprite = muteSprite;
			}
			
			UnityAnalytics.CustomEvent("Toggle Sound", new System.Collections.Generic.Dictionary<string, object> { { "muted", PlayerPrefs.GetInt("AudioIsMuted") == 1 } });
		}
	}
}
