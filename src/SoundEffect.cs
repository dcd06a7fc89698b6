/*
 * Plays a random clip from SoundClips on SoundSource. Every play first stops current playback and
 * cancels any pending Invoke. The single-shot methods then schedule ResetEffect, which pools or
 * destroys the object, for the clip's length plus a 0.1 second margin; PlayMusic schedules nothing
 * and keeps the object until StopSoundEffect.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
    public AudioSource SoundSource;
    public AudioClip[] SoundClips;

    public float LowPitchRange = 0.95f;
    public float HighPitchRange = 1.05f;
    public bool PoolAfterComplete = true;

    private bool _invoking;
    private float _soundLength;
    private float _lengthMargin = 0.1f;

    public void ResetEffect()
    {
        if(PoolAfterComplete)
        {
            ObjectPool.Instance.PoolObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void PrepareEffect()
    {
        StopToRestartSoundEffect();
        // The integer Random.Range excludes its upper bound, so any index from 0 to the last clip
        // can be chosen.
        var sound = SoundClips[Random.Range(0, SoundClips.Length)];
        _soundLength = sound.length;
        SoundSource.clip = sound;
    }

    public void PlaySingleRandomPitch()
    {
        PrepareEffect();
        // The float Random.Range includes both ends, so pitch lies between 0.95 and 1.05 by
        // default.
        var randomPitch = Random.Range(LowPitchRange, HighPitchRange);

        SoundSource.pitch = randomPitch;
        SoundSource.Play();
        _invoking = true;
        // Example: a 2 second clip resets the object 2.1 seconds after it starts.
        Invoke("ResetEffect", _soundLength + _lengthMargin);
    }

    public void PlaySingle()
    {
        PrepareEffect();      
        SoundSource.Play();
        _invoking = true;
        Invoke("ResetEffect", _soundLength + _lengthMargin);    
    }

    public void PlayMusic()
    {
        PrepareEffect();      
        SoundSource.Play();
    }

    public void StopSoundEffect()
    {
        if(_invoking)
        {
            // CancelInvoke without arguments cancels every pending Invoke on this component,
            // including the scheduled ResetEffect.
            CancelInvoke();
        }
        SoundSource.Stop();
        // The object is always released here, even after PlayMusic.
        ResetEffect();
    }

    public void StopToRestartSoundEffect()
    {
        if(_invoking)
        {
            CancelInvoke();
        }

        if(SoundSource.isPlaying)
        {
            SoundSource.Stop();
        }
    }
} 
