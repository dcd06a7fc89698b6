/*
 * Static helpers that open preset dialogs through DialogManager and act on the player's answer in
 * a callback. Select dialogs pass a bool that is true when the player accepts, which leads to
 * social reauthentication, the premium purchase, or switching to low graphics and reloading the
 * scene. Submit dialogs only inform and their callbacks do nothing. OnTrainingDialogDismiss lets
 * other code react once the training premium dialog has been answered.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class DialogFactory
{
    public delegate void Unlock();
    /// <summary>
    /// A static event, so subscribers stay attached until they remove themselves.
    /// </summary>
    public static event Unlock OnTrainingDialogDismiss;

    public static void SocialConnectivity()
    {
        // The service name is only inserted into the message text.
        var serviceName = "Google Play Games";

        DialogManager.Instance.ShowSelectDialog(
            "Social feature",
            "You need to be connected to "+serviceName+" to use this feature. Try to reconnect ?", 
            (result) => {
                if (result)
                {
                    // Accepting only starts authentication again; the feature that needed it is
                    // not retried here.
                    GameManager.Instance.SocialAuthenticate();
                }
            }
        );
    }

    public static void OnlineConnectivity()
    {
        DialogManager.Instance.ShowSubmitDialog(
            "Online feature",
            "You need to be connected to the Internet to use this feature", 
            (result) => {
            }
        );
    }

    public static void SupportPremium()
    {
        DialogManager.Instance.ShowSelectDialog(
            "Support us",
            "If you like our game, please consider buying the premium version (ads free with access to the training mode), it will help us make another one. Go to the store ?", 
            (result) => {
                if (result)
                {
                    UnityAnalytics.CustomEvent("Premium Ad", new Dictionary<string, object>()
                    {
                        { "val", 1 }
                    });

                    // Both premium prompts buy the same product id.
                    PurchasesManager.Instance.PurchaseItem("premium_version");
                }
            }
        );
    }

    public static void TrainingPremium()
    {
        DialogManager.Instance.ShowSelectDialog(
            "Premium Feature",
            "Training mode is a premium feature, you can buy the game in its premium version if you want to remove ads and have access to the training mode. Go to the store ?", 
            (result) => {
                if (result)
                {
                    UnityAnalytics.CustomEvent("Training Premium", new Dictionary<string, object>()
                    {
                        { "val", 1 }
                    });

                    PurchasesManager.Instance.PurchaseItem("premium_version");
                }

                // Raised after either answer, and after the purchase call when the player
                // accepted.
                if (OnTrainingDialogDismiss != null)
                {
                    OnTrainingDialogDismiss();
                }
            }
        );
    }

    public static void QualitySettings()
    {
        DialogManager.Instance.ShowSelectDialog(
            "Quality settings",
            "It seems like the game is running slow. Would you like to set the graphics on low settings ?", 
            (result) => {
                // Written whichever the answer, so a refusal is recorded too.
                PlayerPrefs.SetInt("LowQualityDialogShown", 1);
                if (result)
                {
                    UnityAnalytics.CustomEvent("Toggle Quality", new Dictionary<string, object>()
                    {
                        { "high", 0 }
                    });

                    // The low setting is stored first, then the current mode's scene is reloaded
                    // with the legacy LoadLevel call; modes other than GAME and TRAINING store the
                    // setting without a reload.
                    PlayerPrefs.SetInt("HighSettings", 0);

                    if (GameManager.Instance.GameMode == GameManager.GameType.GAME)
                    {
                        Application.LoadLevel("Game");
                    }
                    else if (GameManager.Instance.GameMode == GameManager.GameType.TRAINING)
                    {
                        Application.LoadLevel("Training");
                    }
                }
            }
        );
    }

    public static void PurchaseError(string errorMessage)
    {
        // The raw error text is sent to analytics and also shown as the dialog body.
        UnityAnalytics.CustomEvent("Purchase Error", new Dictionary<string, object>()
        {
            { "message", errorMessage }
        });

        DialogManager.Instance.ShowSubmitDialog(
            "Purchase failed",
            errorMessage,
            (result) => {
            }
        );
    }
}
