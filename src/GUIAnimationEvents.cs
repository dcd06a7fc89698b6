/*
 * Relays animation events to static events: OverlayShow and MenuFlying raise OverlayShowCompleted
 * and MenuFlyingCompleted, and do nothing when no handler is subscribed.
 */
using UnityEngine;

public class GUIAnimationEvents : MonoBehaviour
{
    public delegate void AnimationEvent();

    /// <summary>
    /// Static, so any instance raising it reaches every subscriber in the scene.
    /// </summary>
    public static event AnimationEvent OverlayShowCompleted;

    public static event AnimationEvent MenuFlyingCompleted;

    public void OverlayShow()
    {
        if (OverlayShowCompleted != null)
        {
            OverlayShowCompleted();
        }
    }

    public void MenuFlying()
    {
        if (MenuFlyingCompleted != null)
        {
            MenuFlyingCompleted();
        }
    }
}
