/*
 * Drives the credits screen, which starts hidden and ignoring input. Open and Close set the screen
 * and panel animator triggers and switch the canvas group's input on or off, and Close also asks
 * for a menu interstitial. When a hide animation finishes, CloseFinished deactivates the object,
 * reached either through the static MenuFlyingCompleted event or through
 * CreditsPanelAnimationEvents via Instance. The link methods log an analytics event and open a URL
 * from Global, and two of them also complete an achievement.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class CreditsHandler : MonoBehaviour
{
    /// <summary>
    /// Set on Open and cleared on Close; nothing in this class reads it.
    /// </summary>
    public bool CreditsLocked;
    public Animator panelAnimator;

    private CanvasGroup _canvasGroup;
    private Animator _creditsAnimator;

    public static CreditsHandler Instance { get; private set; }

    private void Awake()
    {
        // The last credits object to wake becomes the one reached through Instance.
        Instance = this;
        _creditsAnimator = this.GetComponent<Animator>();
        _canvasGroup = this.GetComponent<CanvasGroup>();
        // Until Open runs, the hidden screen neither catches clicks nor takes focus.
        _canvasGroup.blocksRaycasts = false;
        _canvasGroup.interactable = false;
    }

    private void Start()
    {
        // This subscribes to a static event, so it stays registered after the object deactivates
        // and must be removed in OnDestroy; any MenuFlying event, not only this panel's, will
        // deactivate the screen.
        GUIAnimationEvents.MenuFlyingCompleted += CloseFinished;
    }

    public void OnDestroy()
    {
        GUIAnimationEvents.MenuFlyingCompleted -= CloseFinished;
    }

    public void Open()
    {
        CreditsLocked = true;
        _creditsAnimator.SetTrigger("Show Half");
        panelAnimator.SetTrigger("Show");
        _canvasGroup.blocksRaycasts = true;
        _canvasGroup.interactable = true;
    }

    public void Close()
    {
        AdsManager.Instance.MenuInsterstitial();
        _creditsAnimator.SetTrigger("Hide");
        panelAnimator.SetTrigger("Hide");
        CreditsLocked = false;
        _canvasGroup.blocksRaycasts = false;
        _canvasGroup.interactable = false;
    }

    public void CloseFinished()
    {
        // Deactivating does not call OnDestroy, so the event handler stays attached while the
        // screen is hidden.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opening this link also unlocks an achievement; OpenSylelixWebsite does not.
    /// </summary>
    public void OpenZalvetiaWebsite()
    {
        AchievementManager.Instance.CompleteAchievement(AchievementManager.ZALVETIAFAN);

        // The payload is a constant counter; the event name alone tells the links apart.
        UnityAnalytics.CustomEvent(
            "Zalvetia Website",
            new Dictionary<string, object>
            {
                { "val", 1}
            }
        );

        Application.OpenURL(Global.ZalvetiaUrl);
    }

    /// <summary>
    /// Like the Zalvetia link, this completes an achievement before logging and opening the URL.
    /// </summary>
    public void OpenDimWebsite()
    {
        AchievementManager.Instance.CompleteAchievement(AchievementManager.DIMFAN);

        UnityAnalytics.CustomEvent(
            "Galtefen Website",
            new Dictionary<string, object>
            {
                { "val", 1}
            }
        );

        Application.OpenURL(Global.DimUrl);
    }

    public void OpenSylelixWebsite()
    {
        UnityAnalytics.CustomEvent(
            "Sylelix Website",
            new Dictionary<string, object>
            {
                { "val", 1}
            }
        );

        Application.OpenURL(Global.SylelixUrl);
    }
}
