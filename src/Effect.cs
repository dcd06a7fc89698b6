/*
 * Plays every emitter in Emitters, waits EffectLength seconds in a coroutine, then clears them and
 * either returns the object to ObjectPool or destroys it.
 */
using UnityEngine;
using System.Collections;

public class Effect : MonoBehaviour
{
    public ParticleSystem[] Emitters;
    public float EffectLength = 1f;
    public bool PoolAfterComplete = true;

    public void ResetEffect()
    {
        foreach(var emitter in Emitters)
        {
            emitter.Clear();
        }

        // PoolAfterComplete defaults to true, so by default the object is kept for reuse instead
        // of destroyed.
        if(PoolAfterComplete)
        {
            ObjectPool.Instance.PoolObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void StartEffect()
    {
        foreach(var emitter in Emitters)
        {
            emitter.Play();
        }

        StartCoroutine(WaitForCompletion());
    }

    public IEnumerator WaitForCompletion()
    {
        yield return new WaitForSeconds(EffectLength);
        ResetEffect();
    }
}
