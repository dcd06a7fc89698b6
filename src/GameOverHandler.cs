/*
 * Runs the game over screen. Awake registers the singleton and sets the mode to GAME; Open fills
 * in the score, plays the show animations, unlocks Retry and input, and logs analytics, while
 * Close reverses this. Home shows an overlay whose animation raises OverlayShowCompleted, which
 * loads the Title scene through GoToTitle. The achievements, leaderboard and share buttons share a
 * one-second lock that UnlockButtons clears through Invoke. Sharing chains Facebook init, login
 * and feed share, each callback moving on to the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.Cloud.Analytics;

public class GameOverHandler : MonoBehaviour
{
    public Text scoreText;
    public Animator overlayAnimator;
    public Animator panelAnimator;

    private CanvasGroup _canvasGroup;
    private Animator _gameOverAnimator;
    private bool _buttonsLocked;
    /// <summary>
    /// Starts locked so Retry does nothing before Open has run.
    /// </summary>
    private bool _retryLocked = true;

    public static GameOverHandler Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        // Because the mode is forced to GAME here, the training branch in Open runs only if other
        // code changes the mode afterwards.
        GameManager.Instance.GameMode = GameManager.GameType.GAME;
        _gameOverAnimator = this.GetComponent<Animator>();
        _canvasGroup = this.GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        GUIAnimationEvents.OverlayShowCompleted += GoToTitle;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }

    public void OnDestroy()
    {
        GUIAnimationEvents.OverlayShowCompleted -= GoToTitle;
    }

    public void PlayBipSound()
    {
        SoundManager.Instance.PlayEffectRandomPitch("Bip Sound");
    }

    public void Open()
    {
        // Builds e.g. "5\npoint" and adds "s" only above 1, so 0 and 1 stay singular.
        scoreText.text = "" + GameManager.Instance.Points+"\npoint";

        if (GameManager.Instance.Points > 1) {
            scoreText.text += "s";
        }

        _gameOverAnimator.SetTrigger("Show Half");
        panelAnimator.SetTrigger("Show With Margin");
        _retryLocked = false;
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;
        // Same payload under different event names, so the two modes can be told apart.
        if (GameManager.Instance.GameMode == GameManager.GameType.GAME)
        {
            UnityAnalytics.CustomEvent("Game Over", new Dictionary<string, object>()
                {
                    { "score", GameManager.Instance.Points },
                    { "difficulty", WorldPop.Instance.CurrentLevelDifficulty }
                }
            );
        }
        else
        {
            UnityAnalytics.CustomEvent("Game Over Training",
                new Dictionary<string, object>()
                {
                    { "score", GameManager.Instance.Points },
                    { "difficulty", WorldPop.Instance.CurrentLevelDifficulty }
                }
            );
        }
    }

    public void Close()
    {
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        _gameOverAnimator.SetTrigger("Hide");
        panelAnimator.SetTrigger("Hide With Margin");
        _retryLocked = true;
    }

    public void Home()
    {
        // The overlay's show animation ends in OverlayShowCompleted, which is what loads the title
        // scene.
        AdsManager.Instance.MenuInsterstitial();
        overlayAnimator.SetTrigger("Show");
    }

    private void GoToTitle()
    {
        Application.LoadLevel("Title");
    }

    public void Achievements()
    {
        // The interstitial is requested on every press, even while the buttons are locked.
        AdsManager.Instance.MenuInsterstitial();

        if (!_buttonsLocked)
        {
            _buttonsLocked = true;
            // Invoke finds the method by name, so this string must match UnlockButtons.
            Invoke("UnlockButtons", 1f);

            // Without an authenticated social user, a dialog offers to reconnect instead.
            if (Social.localUser != null && Social.localUser.authenticated)
            {
                UnityAnalytics.CustomEvent("Achievements",
                    new Dictionary<string, object>()
                    {
                        { "val", 1 }
                    }
                );
                Social.ShowAchievementsUI();
            }
            else
            {
                DialogFactory.SocialConnectivity();
            }
        }

    }

    public void HighScores()
    {
        AdsManager.Instance.MenuInsterstitial();

        if (!_buttonsLocked)
        {
            _buttonsLocked = true;
            Invoke("UnlockButtons", 1f);

            if (Social.localUser != null && Social.localUser.authenticated)
            {
                UnityAnalytics.CustomEvent("Leaderboard",
                    new Dictionary<string, object>()
                    {
                        { "val", 1 }
                    }
                );
                PlayGamesPlatform.Instance.ShowLeaderboardUI(Global.LeaderboardId);
            }
            else
            {
                DialogFactory.SocialConnectivity();
            }
        }
    }

    public void Share()
    {
        AdsManager.Instance.MenuInsterstitial();

        if (!_buttonsLocked)
        {
            _buttonsLocked = true;
            Invoke("UnlockButtons", 1f);

            // The first press may only initialise Facebook; OnInitComplete and LoginCallback
            // continue the chain toward ShareOnFeed.
            if (!FB.IsInitialized)
            {
                CallFBInit();
            }
            else if (FB.IsLoggedIn)
            {
                ShareOnFeed();
            }
            else
            {
                CallFBLogin();
            }
        }
    }

    public void Retry()
    {
        if (!_retryLocked)
        {
            UnityAnalytics.CustomEvent("Retry",
                new Dictionary<string, object>()
                {
                    { "val", 1 }
                }
            );

            // The level restarts before Close, and Close locks Retry again, so repeated taps are
            // ignored.
            LevelManager.Instance.StartLevel();
            Close();
        }
    }

    private void ShareOnFeed()
    {
        FB.ShareLink(
            new System.Uri(Global.ShareStoreUrl), 
            "Flydasher", 
            "I passed " + GameManager.Instance.Points + " obstacles in Flydasher. How far will you go ?", 
            new System.Uri(Global.SharePictureUrl), 
            FeedCallback
        );
    }

    private void FeedCallback(IShareResult result)
    {
        // A null or empty error counts as a successful share for analytics.
        if (result.Error == null || result.Error.Length == 0)
        {
            UnityAnalytics.CustomEvent("Share Facebook",
                new Dictionary<string, object>()
                {
                    { "val", 1 }
                }
            );
        }
    }

    private void UnlockButtons()
    {
        _buttonsLocked = false;
    }

    private void CallFBInit()
    {
        // OnHideUnity is given as the callback for when the Facebook UI covers or uncovers the
        // game.
        FB.Init(OnInitComplete, OnHideUnity);
    }

    void OnHideUnity(bool isGameShown)
    {
        // Time.timeScale 0 freezes everything that runs on scaled time.
        if (!isGameShown)
        {
            // Pause the game - we want to stop the game running in the background.
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again.
            Time.timeScale = 1;
        }
    }

    void OnInitComplete()
    {
        // If a session already exists after init, nothing is shared here; a later Share press goes
        // straight to ShareOnFeed.
        if (!FB.IsLoggedIn)
        {
            CallFBLogin();
        }
    }

    private void CallFBLogin()
    {
        // These read permissions are requested at every login attempt.
        var perms = new List<string>(){"public_profile", "email", "user_friends"};
        FB.LogInWithReadPermissions(perms, LoginCallback);
    }

    void LoginCallback(ILoginResult result)
    {
        // An error is checked first; a result without error while still logged out is treated as
        // the player cancelling.
        if (result.Error != null)
        {
            Utils.LogOnlyInDebug("Error Response:\n" + result.Error);
        }
        else if (!FB.IsLoggedIn)
        {
            Utils.LogOnlyInDebug("Login cancelled by Player");
        }
        else
        {
            Utils.LogOnlyInDebug("Login was successful!");
            ShareOnFeed();
        }
    }
}
