using UnityEngine;

/// <summary>
/// Simple class you put on a thin
/// obstacle that will trigger an instakill
/// when colliding with that obstacle (need up contact from player).
/// </summary>
public class InstaKillFloor : MonoBehaviour
{
    public void OnTriggerEnter2D(Collider2D other)
    {
        // cache player component
        Player player = other.GetComponent<Player>();
        // if collide with player
        if (!player)
        {
            return;
        }


        // Same as InstaKill, plus a floor smoke at the player before the level ends.
        player.PlayFloorSmoke();
        
        Utils.ShakeCamera(0.3f, 0.1f);
        LevelManager.Instance.EndLevel();
    }
}
