/*
 * In-game HUD for the score, best score, mute toggle and the start countdown. Awake sets the
 * singleton; Start caches components, restores the mute icon from PlayerPrefs, shows the best
 * score and hides the overlay. StartCountdown runs a 3-2-1 coroutine ending in
 * LevelManager.StartLevel in GAME mode, and opens the training panel in any other mode.
 * RunFinished refreshes the best score and, in GAME mode, reports the score when signed in, opens
 * the game over screen and asks for an interstitial; other modes open the training panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class InGameGUIHandler : MonoBehaviour
{
    public static InGameGUIHandler Instance { get; private set; }
    public Animator OverlayAnimator;
    public GameObject Countdown;
    public Text ScoreText;
    public Text BestText;
    public Button MuteButton;
    public Sprite MuteSprite;
    public Sprite UnmuteSprite;

    private Image _muteImageComponent;
    private Text _countdownText;

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        _muteImageComponent = MuteButton.GetComponent<Image>();

        if (GameManager.Instance.GameMode == GameManager.GameType.GAME)
        {
            // The countdown text is only fetched in GAME mode; CountdownAnimation fetches it
            // lazily otherwise.
            _countdownText = Countdown.GetComponent<Text>();
        }

        // A missing key reads as 0, so audio starts unmuted; the muted state shows UnmuteSprite.
        if (PlayerPrefs.GetInt("AudioIsMuted") == 1)
        {
            _muteImageComponent.overrideSprite = UnmuteSprite;
        }

        UpdateBestHUD();
        OverlayAnimator.SetTrigger("Hide");
    }

    public void RunFinished()
    {
        UpdateBestHUD();

        if (GameManager.Instance.GameMode == GameManager.GameType.GAME)
        {
            if (Social.localUser != null && Social.localUser.authenticated)
            {
                // Reporting is asynchronous and its callback only logs, so the game over screen
                // opens without waiting for it.
                Social.ReportScore(
                    GameManager.Instance.Points,
                    Global.LeaderboardId,
                    (bool success) =>
                    {
                        Utils.LogOnlyInDebug("Post Score status : " + success.ToString());
                    }
                );
            }
            GameOverHandler.Instance.Open();
            AdsManager.Instance.GameOverInsterstitial();
        }
        else
        {
            TrainingHandler.Instance.Open();
        }
    }

    public void UpdateBestHUD()
    {
        BestText.text = "" + GameManager.Instance.BestScore;
    }

    public void UpdateScoreHUD()
    {
        ScoreText.text = "" + GameManager.Instance.Points;
    }

    public void ToggleSound()
    {
        // A missing key reads as 0, so the first toggle mutes.
        if (PlayerPrefs.GetInt("AudioIsMuted") == 0)
        {
            PlayerPrefs.SetInt("AudioIsMuted", 1);
            // Both pausing and zero volume are set, and both are undone on unmute.
            AudioListener.pause = true;
            AudioListener.volume = 0.0F;
            _muteImageComponent.overrideSprite = UnmuteSprite; 
        }
        else
        {
            PlayerPrefs.SetInt("AudioIsMuted", 0);
            AudioListener.pause = false;
            AudioListener.volume = 1.0F;
            // The beep plays after audio is resumed, so it is audible as confirmation.
            SoundManager.Instance.PlayEffectRandomPitch("Bip Sound");
            _muteImageComponent.overrideSprite = MuteSprite;
        }

        // The flag is read back after it is written, so the event reports the new state.
        UnityAnalytics.CustomEvent("Toggle Sound", new Dictionary<string, object>()
        {
            { "muted", PlayerPrefs.GetInt("AudioIsMuted") == 1 }
        });
    }

    public void StartCountdown() {
        if (GameManager.Instance.GameMode == GameManager.GameType.GAME)
        {
            StartCoroutine(CountdownAnimation());
        }
        else
        {
            TrainingHandler.Instance.Open();
        }
    }

    private IEnumerator CountdownAnimation()
    {
        // Unity objects test false when unassigned, so the text is fetched here if Start skipped
        // it.
        if (!_countdownText)
        {
            _countdownText = Countdown.GetComponent<Text>();
        }

        _countdownText.text = "3";

        Countdown.SetActive(true);
        // The "3" shrinks from its current scale to 0 over one second.
        iTween.ScaleTo(Countdown, iTween.Hash(
            "x", 0.0f, 
            "y", 0.0f, 
            "z", 1f, 
            "time", 1.0f, 
            "easetype", "easeInCubic"
        ));

        yield return new WaitForSeconds(1.0f);

        _countdownText.text = "2";
        // ScaleFrom jumps to scale 1 and eases back to the current scale, which is 0 after the
        // first tween, so each digit pops up full size and shrinks away.
        iTween.ScaleFrom(Countdown, iTween.Hash(
            "x", 1f, 
            "y", 1f, 
            "z", 1f, 
            "time", 1.0f, 
            "easetype", "easeInCubic"
        ));

        yield return new WaitForSeconds(1.0f);

        _countdownText.text = "1";
        iTween.ScaleFrom(Countdown, iTween.Hash(
            "x", 1f, 
            "y", 1f, 
            "z", 1f, 
            "time", 1.0f, 
            "easetype", "easeInCubic"
        ));

        yield return new WaitForSeconds(1.0f);

        // After the three one-second steps the countdown hides and the level starts.
        Countdown.SetActive(false);
        LevelManager.Instance.StartLevel();
    }
}
