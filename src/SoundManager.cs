/*
 * Plays named sounds as a single persistent manager. It pulls sound objects from ObjectPool
 * without ever instantiating, takes over the oldest playing copy when none are idle, and parents
 * each one under itself. The music object is remembered so StopMusic can stop it.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;
    private SoundEffect _musicSoundEffect;

	public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Audio").AddComponent<SoundManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            
            return _instance;
        }
	}

    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    private SoundEffect GetSoundEffect(string soundEffectName)
    {
        // With onlyPooled and reuseObjects set, a busy sound type restarts its oldest active copy
        // instead of creating another.
        GameObject soundEffect = ObjectPool.Instance.GetObjectForType(soundEffectName, true, true);
        soundEffect.transform.parent = this.transform;

        return soundEffect.GetComponent<SoundEffect>();
    }

    public void PlayEffect(string soundEffectName)
    {
        SoundEffect soundEffect = GetSoundEffect(soundEffectName);
        soundEffect.PlaySingle();
    }

    public void PlayEffectRandomPitch(string soundEffectName)
    {
        SoundEffect soundEffect = GetSoundEffect(soundEffectName);
        soundEffect.PlaySingleRandomPitch();
    }

    public void PlayMusic(string musicName)
    {
        // The reference is replaced without stopping any music already playing.
        _musicSoundEffect = GetSoundEffect(musicName);
        _musicSoundEffect.PlayMusic();
    }

    public void StopMusic()
    {
        // Clearing the reference makes a second StopMusic do nothing.
        if (_musicSoundEffect != null)
        {
            _musicSoundEffect.StopSoundEffect();
            _musicSoundEffect = null;
        }
    }
}
