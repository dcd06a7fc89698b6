/*
 * Forwards a credits panel animation event to CreditsHandler.Instance.CloseFinished.
 */
using UnityEngine;

public class CreditsPanelAnimationEvents : MonoBehaviour
{
    public void MenuFlyingCompleted()
    {
        CreditsHandler.Instance.CloseFinished();
    }
}
