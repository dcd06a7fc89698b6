/*
 * Keeps a single NotificationManager that survives scene loads. The Instance getter creates one on
 * a new GameObject if none exists. Awake adopts the first component it sees and destroys the
 * GameObject of any later duplicate.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    private static NotificationManager _instance;

    public static NotificationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("NotificationManager").AddComponent<NotificationManager>();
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
            return;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }
}
