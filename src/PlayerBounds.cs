using UnityEngine;

/// <summary>
/// Each frame while the player is alive, it checks the player's box against the world bounds of the
/// Bounds collider on all four sides and applies that side's setting. Kill ends the level, and
/// Constrain moves the player back so its edge lies on the bound. Leaving through the top also
/// burns the player, flashes the screen, plays thunder and completes an achievement. Vertical sides
/// are checked before horizontal ones, and each side is handled on its own.
/// </summary>
public class PlayerBounds : MonoBehaviour
{
    public enum BoundsBehaviour{
        Nothing = 0,
        Constrain,
        Kill
    };

    public BoxCollider2D Bounds;
    public BoundsBehaviour Above;
    public BoundsBehaviour Below;
    public BoundsBehaviour Left;
    public BoundsBehaviour Right;

    private Player _player;
    private BoxCollider2D _boxCollider;
    
    public void Start()
    {
        _player = GetComponent<Player>();
        _boxCollider = GetComponent<BoxCollider2D>();
    }

    public void Update()
    {
        if(_player.IsDead) return;
        
        // Half extents in world units. Scale is taken as absolute so a mirrored player still gets
        // positive sizes, e.g. size 1x2 with scale -1,1 gives 0.5,1.
        Vector2 halfBoxSize = new Vector2(
            _boxCollider.size.x * Mathf.Abs(transform.localScale.x),
            _boxCollider.size.y * Mathf.Abs(transform.localScale.y)
        ) / 2.0f;

        if (Above != BoundsBehaviour.Nothing) {
            if(transform.position.y + halfBoxSize.y > Bounds.bounds.max.y)
            {
                _player.Burn();
                Utils.Flash(0.2f, 1, 0.01f);
                SoundManager.Instance.PlayEffectRandomPitch("Thunder Sound");
                ApplyBoundsBehaviour(Above, new Vector2(transform.position.x, Bounds.bounds.max.y-halfBoxSize.y));
                AchievementManager.Instance.CompleteAchievement(AchievementManager.ICARUS);
            }
        }
        
        if (Below != BoundsBehaviour.Nothing) {
            if (transform.position.y - halfBoxSize.y < Bounds.bounds.min.y) {
                ApplyBoundsBehaviour(Below, new Vector2(transform.position.x, Bounds.bounds.min.y + halfBoxSize.y));
            }
        }

        if (Right != BoundsBehaviour.Nothing) {
            if(transform.position.x + halfBoxSize.x > Bounds.bounds.max.x) {
                ApplyBoundsBehaviour(Right, new Vector2(Bounds.bounds.max.x - halfBoxSize.x, transform.position.y));
            }
        }

        if (Left != BoundsBehaviour.Nothing) {
            if(transform.position.x - halfBoxSize.x < Bounds.bounds.min.x) {
                ApplyBoundsBehaviour(Left, new Vector2(Bounds.bounds.min.x + halfBoxSize.x, transform.position.y));
            }
        }
    }

    /// <summary>
    /// Callers skip Nothing, so any value other than Kill that reaches here is Constrain and snaps
    /// the position.
    /// </summary>
    private void ApplyBoundsBehaviour(BoundsBehaviour behaviour, Vector2 constrainedPosition) {
        if(behaviour == BoundsBehaviour.Kill) { // Kill the player
            LevelManager.Instance.EndLevel();
        } else { // Move the player in these bounds
            transform.position = constrainedPosition;
        }
    }
}
