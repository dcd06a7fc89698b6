using UnityEngine;

/// <summary>
/// Simple class that links animator
/// events to player methods.
/// </summary>
public class SpriteLink : MonoBehaviour {
    private Player _player;
    
    /// <summary>
    /// Looks up the parent Player once. The calls below do nothing if none is found.
    /// </summary>
    public void Start()
    {
        _player = transform.GetComponentInParent<Player>();
    }

    public void EndBreakableState()
    {
        if(_player) _player.EndBreakableState();
    }

    public void DisableTrail()
    {
        if(_player) _player.DisableTrail();
    }
}
