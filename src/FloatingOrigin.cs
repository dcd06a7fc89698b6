using UnityEngine;

/// <summary>
/// Recentres the world when the player's x passes Threshold, so coordinates stay small enough for
/// float precision.
/// </summary>
[RequireComponent(typeof(Player))]
public class FloatingOrigin : MonoBehaviour
{
    private Transform _transform;
    public float Threshold = 10000.0f;

    // Use this for initialization
    public void Awake()
    {
        _transform = this.transform;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Checks only positive x. LateUpdate runs after this frame's movement.
        if(_transform.position.x > Threshold)
        {
            LevelManager.Instance.MoveWorldWithPlayerXToOrigin();
        }
    }
}
