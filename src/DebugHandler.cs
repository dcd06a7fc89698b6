/*
 * Shows a debug overlay only when GameManager is in debug mode. It counts frames over windows of
 * about one second to show FPS, and refreshes the current level difficulty every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugHandler : MonoBehaviour
{
    public Text DifficultyText;
    public Text FPSText;

    private int _fps;
    private float _elapsedTime;

    public void Start()
    {
        _elapsedTime = 0f;
        
        if (!GameManager.Instance.DebugMode)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void Update()
    {
        _fps++;
        _elapsedTime += Time.deltaTime;

        // The window closes on the first frame at or past one second, so the count shown is the
        // frames in that window, e.g. 58 frames over 1.01 s shows 58.
        if (_elapsedTime >= 1f)
        {
            FPSText.text = "FPS : " + _fps.ToString();
            _fps = 0;
            _elapsedTime = 0f;
        }

        DifficultyText.text = "Difficulty : " + WorldPop.Instance.CurrentLevelDifficulty.ToString();
    }
}
