/*
 * Runs one level scene. Awake resets the GameManager counters and fixes the vertical midpoint, and
 * Start collects the tagged scenery panels, places the player disabled and starts the GUI
 * countdown. StartLevel begins a run with fresh counters, music, world population, a first jump
 * and FPS sampling. EndLevel stops the run, records the best score and achievement data, and kills
 * the player through a coroutine that waits, respawns the player and shifts the whole world so the
 * player's x returns to zero. Player and Camera are only found in Start, so every method that uses
 * them must run after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to whichever LevelManager woke last; nothing checks for duplicates.
    /// </summary>
    public static LevelManager Instance { get; private set; }
    public Player Player { get; private set; }
    public CameraController Camera { get; private set; }

    public Transform Spawn;

    public Transform LevelTop;
    public Transform LevelBottom;

    public float DestroyObstacleTimer = 1.0f;
    public float SpawnPlayerTimer = 0.5f;
    public float PlayerAttentionTimer = 3.0f;

    public GameObject PatternsParent;
    public GameObject EffectsParent;

    public GameObject[] HighSettings;
    public GameObject[] LowSettings;

    /// <summary>
    /// Measured from _started, which Start sets and StartLevel sets again, so during a run it is
    /// the time since that run began.
    /// </summary>
    public TimeSpan RunningTime { get { return DateTime.UtcNow - _started; } }
    /// <summary>
    /// Midpoint of the two marker heights, computed once in Awake. For example, bottom at -4 and
    /// top at 6 give 1.
    /// </summary>
    public float LevelCenter { get; private set; }

    private DateTime _started;
    
    /// <summary>
    /// Scenery panels are deactivated around each recentring move, while the effects list is moved
    /// without toggling.
    /// </summary>
    private List<GameObject> _activeObjectsToMove;
    private List<GameObject> _activeEffectsObjectsToMove;

    private bool _isRunning = false;
    /// <summary>
    /// _fps counts frames in the current one-second window and _elapsedTime adds up its deltaTime.
    /// _runFpsAverage holds the sum of finished window counts until StopFpsCount divides it by
    /// _fpsSum, the number of finished windows.
    /// </summary>
    private int _fps = 0;
    private float _elapsedTime = 0.0f;
    private float _runFpsAverage = 0.0f;
    private int _fpsSum = 0;

    public void Awake()
    {
        Instance = this;

        GameManager.Instance.ResetPoints();
        GameManager.Instance.ResetJumps();
        GameManager.Instance.ResetBreaks();
        LevelCenter = ((LevelBottom.position.y + LevelTop.position.y) / 2);

        // With vSyncCount at 1, frames are paced by the display's refresh rather than by
        // targetFrameRate.
        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 1;
        
        if (GameManager.Instance.GameMode == GameManager.GameType.GAME)
        {
            GameManager.Instance.InitBestScore();
        }

        _activeObjectsToMove = new List<GameObject>();
        _activeEffectsObjectsToMove = new List<GameObject>();

        InitLevelInstances();
    }

    private void InitLevelInstances()
    {
        AdsManager adsManager = AdsManager.Instance;
        AchievementManager achievementManager = AchievementManager.Instance;
    }

    public void Start()
    {
        UpdateGraphicsSettings();

        // Only objects active at this point are found by tag. Tree and Floor panels go into the
        // toggled list, and Firefly panels go into the effects list.
        GameObject[] allTreePanels = GameObject.FindGameObjectsWithTag("Tree Panel");
        foreach (GameObject panel in allTreePanels) _activeObjectsToMove.Add(panel);

        GameObject[] allFireflyPanels = GameObject.FindGameObjectsWithTag("Firefly Panel");
        foreach (GameObject panel in allFireflyPanels) _activeEffectsObjectsToMove.Add(panel);

        GameObject[] allFloorPanels = GameObject.FindGameObjectsWithTag("Floor");
        foreach (GameObject panel in allFloorPanels) _activeObjectsToMove.Add(panel);
        
        WorldPop.Instance.gameObject.SetActive(false);
        Player = FindObjectOfType<Player>();
        Camera = FindObjectOfType<CameraController>();

        _started = DateTime.UtcNow;

        // SpawnPlayer turns smoothing on, so it is switched off right after to keep the camera
        // snapping before the run starts.
        SpawnPlayer();
        Camera.IsSmoothing = false;

        // The player stays visible but disabled until the countdown leads to StartLevel, which
        // enables it.
        Player.Disable();
        Player.EnableSprite();

        InGameGUIHandler.Instance.StartCountdown();
    }

    public void Update()
    {
        if (_isRunning)
        {
            _fps++;
            _elapsedTime += Time.deltaTime;

            // At 60 frames of 1/60 s each, the window closes on about the 60th frame and adds 60.
            // Time past 1.0 s is dropped, and a partial window at stop is never added.
            if (_elapsedTime >= 1.0f)
            {
                _runFpsAverage += _fps;
                _fpsSum++;

                _fps = 0;
                _elapsedTime = 0.0f;
            }
        }
    }

    public void UpdateGraphicsSettings()
    {
        // The stored int is treated as high when it is nonzero, and it defaults to 1 when unset.
        // StartFpsCount and StopFpsCount test for exactly 1.
        bool highSettings = Convert.ToBoolean(PlayerPrefs.GetInt("HighSettings", 1));

        foreach (GameObject obj in HighSettings)
        {
            obj.SetActive(highSettings);
        }

        foreach (GameObject obj in LowSettings)
        {
            obj.SetActive(!highSettings);
        }
    }

    public void StartLevel()
    {
        // Reseeds Unity's random generator from the local clock ticks, cast to int, so each run
        // gets a different sequence.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

        AdsManager.Instance.RestartGameOverTimer();

        GameManager.Instance.UnPause();

        _started = DateTime.UtcNow;

        GameManager.Instance.ResetPoints();
        GameManager.Instance.ResetJumps();
        GameManager.Instance.ResetBreaks();

        InGameGUIHandler.Instance.UpdateScoreHUD();

        WorldPop.Instance.Reset();
        WorldPop.Instance.gameObject.SetActive(true);

        SoundManager.Instance.PlayMusic("Theme Music");

        Camera.IsSmoothing = false;

        EnablePlayer();
        Player.JumpForce();

        StartFpsCount();
    }

    public void StartFpsCount()
    {
        // FPS is sampled only on high settings, since the quality dialog only concerns lowering
        // them.
        if (PlayerPrefs.GetInt("HighSettings", 1) == 1)
        {
            _isRunning = true;
            _fps = 0;
            _elapsedTime = 0.0f;
            _runFpsAverage = 0.0f;
            _fpsSum = 0;
        }
    }

    public void StopFpsCount()
    {
        if (PlayerPrefs.GetInt("HighSettings", 1) == 1)
        {
            _isRunning = false;
            // The average is the mean per-second frame count. For example, windows of 30, 40 and
            // 32 give 102 / 3 = 34, which is below 35.
            _runFpsAverage /= _fpsSum;

            if (_runFpsAverage < 35.0)
            {
                // The dialog appears only when the run lasted at least 6 seconds and the stored
                // shown flag is still 0.
                if (RunningTime.TotalSeconds >= 6.0 && PlayerPrefs.GetInt("LowQualityDialogShown", 0) == 0)
                {
                    DialogFactory.QualitySettings();
                }
            }
        }
    }

    public void EnablePlayer()
    {
        Player.Enable();
    }

    public void DisablePlayer()
    {
        Player.Disable();
    }

    public void EndLevel()
    {
        // Sampling stops first, so the average covers only the run and not the death sequence.
        StopFpsCount();

        SoundManager.Instance.StopMusic();

        SoundManager.Instance.PlayEffect("Game Over Sound");

        GameManager.Instance.Pause();

        WorldPop.Instance.gameObject.SetActive(false);

        // The best score changes only on a strictly higher score.
        if (GameManager.Instance.Points > GameManager.Instance.BestScore)
        {
            GameManager.Instance.SetBestScore(GameManager.Instance.Points);
        }

        KillPlayer();

        AchievementManager.Instance.UpdateData(GameManager.Instance.Points,
            GameManager.Instance.Jumps, GameManager.Instance.Breaks, 1);
    }

    public void KillPlayer()
    {
        StartCoroutine(KillPlayerCo());
    }

    public void SpawnPlayer()
    {
        Camera.IsFollowing = true;
        Camera.IsSmoothing = true;

        Player.RespawnAt(Spawn);
        Player.EnableCrown(AchievementManager.Instance.CrownType);
    }

    /// <summary>
    /// Kills the player, stops the camera from following, waits DestroyObstacleTimer, then disables
    /// and resets the player. It then waits SpawnPlayerTimer, recentres the world, respawns the
    /// player and tells the GUI the run finished.
    /// </summary>
    private IEnumerator KillPlayerCo()
    {
        Player.Kill();

        Camera.IsFollowing = false;

        yield return new WaitForSeconds(DestroyObstacleTimer);

        DisablePlayer();
        Player.Reset();

        yield return new WaitForSeconds(SpawnPlayerTimer);

        MoveWorldWithPlayerXToOrigin();

        SpawnPlayer();

        InGameGUIHandler.Instance.RunFinished();
    }

    public void DepopPatternObstacles()
    {
        Transform parent = PatternsParent.transform;

        // This loop relies on PoolObject reparenting each child into the pool container, which
        // lowers childCount each pass.
        while (parent.childCount != 0)
        {
            ObjectPool.Instance.PoolObject(parent.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Subtracts the player's x from the player, camera, parallax, looper, popper and every tracked
    /// panel, so coordinates stay near zero while relative positions hold. For example, with the
    /// player at 250 and the camera at 256, the camera moves to 6 and a panel at 240 moves to -10.
    /// </summary>
    public void MoveWorldWithPlayerXToOrigin()
    {
        Vector3 pos = Player.transform.position;
        float fixPoint = pos.x;

        pos.x = 0;
        Player.transform.position = pos;
        Player.MoveToOrigin(fixPoint);

        CameraController cam = FindObjectOfType<CameraController>();
        pos = cam.transform.position;
        pos.x -= fixPoint;
        cam.transform.position = pos;

        Parallax[] plx = cam.GetComponents<Parallax>();

        foreach (Parallax p in plx)
        {
            // Each Parallax component's stored LastPosition moves by the same amount, keeping it
            // consistent with the shifted camera.
            pos = p.LastPosition;
            pos.x -= fixPoint;
            p.LastPosition = pos;
        }

        // The looper and popper snap to the new camera x. The popper's remembered previous pop
        // position is shifted by the same fixPoint.
        WorldLooper.Instance.SetPositionToCamera();

        WorldPop.Instance.SetPositionToCamera();
        WorldPop.Instance.SubPreviousPopPosition(fixPoint);

        foreach (GameObject activeObject in _activeObjectsToMove)
        {
            activeObject.SetActive(false);

            Transform tr = activeObject.transform;
            pos = tr.position;
            pos.x -= fixPoint;
            tr.position = pos;

            activeObject.SetActive(true);
        }

        foreach (GameObject activeObject in _activeEffectsObjectsToMove)
        {
            Transform tr = activeObject.transform;
            pos = tr.position;
            pos.x -= fixPoint;
            tr.position = pos;
        }

        // Only the direct children of PatternsParent are moved, and their own children follow with
        // them.
        foreach (Transform patternPanel in PatternsParent.transform)
        {
            patternPanel.gameObject.SetActive(false);

            pos = patternPanel.position;
            pos.x -= fixPoint;
            patternPanel.position = pos;

            patternPanel.gameObject.SetActive(true);
        }

        foreach (Transform effectPanel in EffectsParent.transform)
        {
            pos = effectPanel.position;
            pos.x -= fixPoint;
            effectPanel.position = pos;
        }
    }
}
