/*
 * Acts as an invisible scoring gate at an obstacle's x. When a collider on a layer in
 * CollisionMask leaves it, one point is added, the score HUD refreshes and a pass sound plays.
 */
using UnityEngine;

public class PatternCheck : MonoBehaviour
{
    public LayerMask CollisionMask;

    private Transform _transform;
    private BoxCollider2D _boxCollider;

    public void Awake()
    {
        _transform = transform;
        _boxCollider = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Stretches the box to the full level height and centers it on LevelCenter at the obstacle's
    /// x, so any path past the obstacle crosses it.
    /// </summary>
    public void SetPositionAndCollider(Vector3 obstaclePosition)
    {
        // Set collider center and height
        Vector2 boxSize = _boxCollider.size;
        boxSize.y = LevelManager.Instance.LevelTop.position.y - LevelManager.Instance.LevelBottom.position.y;
        _boxCollider.size = boxSize;

        // Set Position
        Vector3 checkPosition = obstaclePosition;
        checkPosition.y = LevelManager.Instance.LevelCenter;
        _transform.position = checkPosition;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Check if it collides with player
        if ((CollisionMask.value & 1<<other.gameObject.layer) == 0)
            return;
			
        GameManager.Instance.AddPoints(1);
        InGameGUIHandler.Instance.UpdateScoreHUD();

        // play sound
        SoundManager.Instance.PlayEffect("Pass Sound");
    }
}
