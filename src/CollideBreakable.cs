/*
 * Handles a player entering this obstacle's trigger. A player who cannot break obstacles right now
 * gets wall smoke and a camera shake, and the level ends. Otherwise the obstacle returns itself to
 * the object pool. A bark or rock particle burst and its matching break sound play, the camera
 * shakes and the break count rises by one. TrunkEffect chooses bark particles with "Break Sound 2"
 * over rocks with "Break Sound".
 */
using UnityEngine;

public class CollideBreakable : MonoBehaviour
{
    public bool TrunkEffect = false;
    public void OnTriggerEnter2D(Collider2D other)
    { 
        // cache player component
        var player = other.GetComponent<Player>();
        // if collide with player
        if (!player) return;
        
        if (!player.CanBreakObstacles())
        {
            player.PlayWallSmoke();

            Utils.ShakeCamera(0.3f, 0.1f);
            LevelManager.Instance.EndLevel();
        }
        else
        {
            // object to pool
            ObjectPool.Instance.PoolObject(transform.gameObject);

            GameObject obstacleDropParticles;
            if (TrunkEffect)
                // get particles
                obstacleDropParticles = ObjectPool.Instance.GetObjectForType("Barks Particles Burst Object", false);
            else
                // get particles
                obstacleDropParticles = ObjectPool.Instance.GetObjectForType("Rocks Particles Burst Object", false);
            // if no particles, return
            if (!obstacleDropParticles) return;

            // set particle parent
            obstacleDropParticles.transform.parent = LevelManager.Instance.EffectsParent.transform;
            // set particle position
            var playerTransform = player.transform;
            // The burst sits at the player's height but at this obstacle's x. If the pool had no
            // burst, the return above has already skipped the sound, shake and break count.
            var oPosition = playerTransform.position;
            oPosition.x = transform.position.x;
            obstacleDropParticles.transform.position = oPosition;
            if (TrunkEffect)
                // play sound
                SoundManager.Instance.PlayEffectRandomPitch("Break Sound 2");
            else
                // play sound
                SoundManager.Instance.PlayEffectRandomPitch("Break Sound");
            // play particle
            obstacleDropParticles.GetComponent<Effect>().StartEffect();
        
            Utils.ShakeCamera(0.3f, 0.1f);

            GameManager.Instance.AddBreaks(1);
        }
    }
}
