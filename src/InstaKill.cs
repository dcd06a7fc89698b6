/*
 * Ends the level with a short camera shake whenever a collider carrying a Player component enters
 * this trigger.
 */
using UnityEngine;

public class InstaKill : MonoBehaviour {
    public void OnTriggerEnter2D(Collider2D other)
    {

        // cache player component
        Player player = other.GetComponent<Player>();
        // if collide with player
        if (player == null)
        {
            return;
        }
        

        Utils.ShakeCamera(0.3f, 0.1f);
        LevelManager.Instance.EndLevel();
    }
}
