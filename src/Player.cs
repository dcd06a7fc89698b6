/*
 * Drives the runner each frame. While alive, it reads the first new touch, where a left-half tap
 * jumps and a right-half tap dashes. It also eases the controller's horizontal force toward the
 * current top speed, which changes only after the player passes an x set by UpdateSpeed. It feeds
 * the animator and handles death (Kill), the show and hide paths (Enable, EnableSprite, Disable),
 * and a pooled crown that is thrown loose on death and put back by Reset. Obstacles call its
 * smoke, burn and breakable-state helpers, while CharacterController2D does the actual movement.
 */
using UnityEngine;

/// <summary>
/// The Player class handles main movements
/// and custom kill/respawn logic.
/// Reads touch inputs to jump and dash.
/// </summary>
public class Player : MonoBehaviour
{
    public Transform CrownHotspot; // where the crown is attached
    
    // the components require below
    private CharacterController2D _controller;
    /// <summary>
    /// Set to 1 on each HandleInputs call and changed nowhere else here, so the target speed always
    /// points forward.
    /// </summary>
    private float _normalizedHorizontalSpeed; // used to set direction

    private Animator _animator;
    private SpriteRenderer _spriteRenderer;
    private TrailRenderer _trailRenderer;

    /// <summary>
    /// Speed change scheduling: UpdateSpeed stores a pending _newMaxSpeed and the x where it
    /// applies, and Update copies it into _currentMaxSpeed once the player reaches that x.
    /// </summary>
    private float _newMaxSpeed;
    private bool _checkSpeedUpdate;
    private float _updateSpeedPositionX;
    private float _currentMaxSpeed;



    // crown related stuff
    private Rigidbody2D _crown;
    private SpriteRenderer _crownRenderer;

    public bool IsDead { get; private set; }
    public bool IsBurned { get; private set; }
    public CharacterController2D Controller => _controller;
    public float BasicMaxSpeed = 8f; // pattern speed
    public float SpeedAccelerationInAir = 5f;

    private GameObject _thunderSmoke;
    
    private TouchState _touchState = TouchState.None;
    

    /// <summary>
    /// Returns the pending speed, which equals the current one before any UpdateSpeed call, after a
    /// scheduled change applies, and after Reset.
    /// </summary>
    public float GetNextSpeed()
    {
        return _newMaxSpeed;
    }

    // Use this for initialization.
    public void Awake()
    {
        _controller = GetComponent<CharacterController2D>();
        _animator = transform.GetComponentInChildren<Animator>();
        _spriteRenderer = transform.GetComponentInChildren<SpriteRenderer>();
        
        _currentMaxSpeed = BasicMaxSpeed;
        _newMaxSpeed = BasicMaxSpeed;
        _checkSpeedUpdate = false;
        
        _trailRenderer = GetComponentInChildren<TrailRenderer>();
        _trailRenderer.sortingLayerName = "Player";
        _trailRenderer.sortingOrder = -1;
    }


    // Update is called once per frame
    public void Update()
    {
       

        if (!IsDead) HandleInputs();

        // if we have finished transition
        if (_checkSpeedUpdate)
        {
            // Uses >= so that overshooting the x within one frame still triggers the change; the
            // flag is cleared at once so the switch and its effect happen once.
            if (_controller.transform.position.x >= _updateSpeedPositionX)
            {
                _checkSpeedUpdate = false;
                _currentMaxSpeed = _newMaxSpeed;
                PlaySpeedTransition();
            }
        }

        // Player stops when dead
        if (IsDead)
        {
            _controller.SetHorizontalForce(0);
        }
        else
        {
            // Eases toward the target by deltaTime times SpeedAccelerationInAir each frame.
            // Example: velocity 6, speed 8, dt 0.02 and acceleration 5 give t 0.1, so the force is
            // 6.2.
            _controller.SetHorizontalForce(Mathf.Lerp(_controller.Velocity.x, _normalizedHorizontalSpeed * _currentMaxSpeed,
                Time.deltaTime * SpeedAccelerationInAir));
        }

        _animator.SetBool("IsDashing", _controller.State.IsDashing);
        _animator.SetBool("IsBurned", IsBurned);
        _animator.SetBool("IsDead", IsDead);
        // FallSpeed is the vertical velocity in units of the controller's gravity value.
        _animator.SetFloat("FallSpeed", _controller.Velocity.y / _controller.Parameters.Gravity);
    }

    public void HandleInputs()
    {
        DetectTouch();

        _normalizedHorizontalSpeed = 1;

        // Only one touch state is set per frame, so a jump and a dash never fire in the same
        // frame. A jump is counted only when the controller allows it.
        if (_touchState == TouchState.TapLeft && _controller.CanJump)
        {
            JumpForce();

            GameManager.Instance.AddJumps(1);
        }

        if (_touchState == TouchState.TapRight && _controller.CanDash) // dash
        {
            Dash();
        }
    }

    public void Dash()
    {
        _controller.Dash();

        SoundManager.Instance.PlayEffectRandomPitch("Dash Sound");
        
        // Tints the trail for the dash; EndBreakableState restores white.
        _trailRenderer.material.SetColor("_Color", new Color(1f, 0.75f, 0.75f, 1));
    }

    public void SetBurned(bool isBurned)
    {
        IsBurned = isBurned;
    }

    public bool IsDashing()
    {
        return _controller.State.IsDashing;
    }

    /// <summary>
    /// CollideBreakable reads this to choose between breaking the obstacle and ending the level.
    /// </summary>
    public bool CanBreakObstacles()
    {
        return _controller.State.CanBreakObstacles;
    }

    public void EndBreakableState()
    {
        _controller.EndBreakableState();
        _trailRenderer.material.SetColor("_Color", Color.white);
    }

    public void JumpForce()
    {
        _controller.Jump();
        SoundManager.Instance.PlayEffectRandomPitch("Jump Sound");

        _animator.SetTrigger("Jump");
    }

    /// <summary>
    /// Respawn player to spawn point.
    /// </summary>
    public void RespawnAt(Transform spawnPoint)
    {
        transform.position = spawnPoint.position;
    }

    /// <summary>
    /// Full revival: clears death and burn, drops the thunder smoke reference, and turns rendering,
    /// this component, the controller and its collisions back on.
    /// </summary>
    public void Enable()
    {
        IsDead = false;
        IsBurned = false;
        _thunderSmoke = null;
        _spriteRenderer.enabled = true;
        enabled = true;
        _animator.speed = 1f;
        _controller.enabled = true;
        _controller.EnableCollisions();
        _trailRenderer.enabled = true;
        if (_crownRenderer)
        {
            _crownRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Shows the player without reviving it. Unlike Enable, it turns on no component or collision,
    /// and it freezes the animator at speed 0.
    /// </summary>
    public void EnableSprite()
    {
        _spriteRenderer.enabled = true;
        _trailRenderer.enabled = true;
        _animator.speed = 0;
        if (_crownRenderer)
        {
            _crownRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Hides and stops the player and cancels any pending speed change. A thunder smoke that
    /// ActivateThunderSmoke parented to the player is moved under EffectsParent so it no longer
    /// follows the player.
    /// </summary>
    public void Disable()
    {
        IsDead = true;
        IsBurned = false;
        _spriteRenderer.enabled = false;
        enabled = false;
        _controller.enabled = false;
        _controller.DisableCollisions();
        _checkSpeedUpdate = false;
        _trailRenderer.enabled = false;

        if (_thunderSmoke)
        {
            _thunderSmoke.transform.parent = LevelManager.Instance.EffectsParent.transform;
            _thunderSmoke = null;
        }
        
        if (_crownRenderer)
        {
            _crownRenderer.enabled = false;
        }
    }

    public void DisableTrail()
    {
        _trailRenderer.enabled = false;
    }

    /// <summary>
    /// Death sequence: hit sound, a fall achievement, crown drop, state reset, then an upward force
    /// of 7 with collisions off. The achievement compares the drop from the controller's Apex with
    /// the level height: apex 4, y -8 and level height 10 give 12 &gt; 10.
    /// </summary>
    public void Kill()
    {
        SoundManager.Instance.PlayEffectRandomPitch("Hit Sound");
        
        // Achievement for falling further than the level height
        if ((Controller.Apex - transform.position.y) > LevelManager.Instance.LevelTop.position.y - LevelManager.Instance.LevelBottom.position.y)
            AchievementManager.Instance.CompleteAchievement(AchievementManager.THEFALL);

        IsDead = true;
        if (_crown)
        {
            _crown.isKinematic = false;
            
            // The crown is tossed sideways -4..4 and upward 5..8, with its spin opposite in sign
            // to the sideways push, so positive x gives negative torque.
            var dropForce = new Vector2(Random.Range(-4f, 4f), Random.Range(5f, 8f));
            _crown.AddForce(dropForce, ForceMode2D.Impulse);
            _crown.AddTorque((Random.Range(10f, 25f) * ((dropForce.x > 0f) ? -1f : 1f)), ForceMode2D.Impulse);
        }

        // State is reset before collisions are disabled, so a dash in progress cannot keep its
        // breakable state or its trail tint after death.
        EndBreakableState();
        _controller.State.Reset();
        _controller.DisableCollisions();
        _controller.SetForce(new Vector2(0, 7f));


        _checkSpeedUpdate = false;
    }

    /// <summary>
    /// Restores base speed, clears a pending change and puts the crown back on its hotspot as a
    /// kinematic body with no velocity or spin.
    /// </summary>
    public void Reset()
    {
        _animator.SetBool("IsDead", false);
        _checkSpeedUpdate = false;
        _currentMaxSpeed = BasicMaxSpeed;
        _newMaxSpeed = BasicMaxSpeed;
        
        if (_crown)
        {
            _crown.isKinematic = true;
            _crown.velocity = Vector2.zero;
            _crown.angularVelocity = 0f;
            _crown.transform.localPosition = Vector3.zero;
            _crown.transform.rotation = Quaternion.identity;
        }
    }

    public enum TouchState
    {
        None, TapLeft, TapRight
    }

    public void DetectTouch()
    {
        _touchState = TouchState.None;
        
        if (Input.touches.Length > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                // Only the first touch that began this frame counts, and a touch exactly at
                // mid-screen counts as right.
                if (touch.phase == TouchPhase.Began)
                {
                    // Detection Touch Right
                    if (touch.position.x >= Screen.width / 2f)
                        _touchState = TouchState.TapRight;
                    else // Detection Touch Left
                        _touchState = TouchState.TapLeft;
                    break;
                }
            }
        }
    }
    
    public void PlayFloorSmoke()
    {
        var deathSmoke = ObjectPool.Instance.GetObjectForType("Death Smoke Object", false);
        if (!deathSmoke)
        {
            return;
        }

        deathSmoke.transform.parent = LevelManager.Instance.EffectsParent.transform;
        deathSmoke.transform.position = transform.position;
        deathSmoke.GetComponent<Effect>().StartEffect();
    }

    public void PlayWallSmoke()
    {
        var cloud = ObjectPool.Instance.GetObjectForType("Cloud Object", false);
        if (!cloud)
        {
            return;
        }

        cloud.transform.parent = LevelManager.Instance.EffectsParent.transform;
        cloud.transform.position = transform.position;
        cloud.GetComponent<Effect>().StartEffect();
    }

    public void ActivateThunderSmoke()
    {
        // The reference is kept so Disable can detach the smoke. The smoke is switched off while
        // it moves under the player, then back on before its effect starts.
        _thunderSmoke = ObjectPool.Instance.GetObjectForType("Thunder Death Smoke Object", false);
        if (!_thunderSmoke)
        {
            return;
        }
        _thunderSmoke.SetActive(false);
        _thunderSmoke.transform.parent = transform;
        _thunderSmoke.transform.position = transform.position;
        _thunderSmoke.SetActive(true);
        _thunderSmoke.GetComponent<Effect>().StartEffect();
    }

    public void Burn()
    {
        IsBurned = true;
        ActivateThunderSmoke();
    }

    public float SizeY()
    {
        return _controller.SizeY();
    }

    public float SizeX()
    {
        return _controller.SizeX();
    }

    public float DashDistance()
    {
        return _controller.Parameters.DashDistance;
    }

    /// <summary>
    /// Schedules a speed change instead of applying it. For example, UpdateSpeed(120, 10) keeps the
    /// old speed until x reaches 120, then switches to 10 and plays the transition; a second call
    /// before that replaces the pending one.
    /// </summary>
    public void UpdateSpeed(float speedUpdatePosition, float newMaxSpeed)
    {
        _checkSpeedUpdate = true;
        _updateSpeedPositionX = speedUpdatePosition;
        _newMaxSpeed = newMaxSpeed;
    }

    private void PlaySpeedTransition()
    {
        // The particles are centered on the main camera. If the pool or the camera is missing, the
        // wind sound is skipped as well.
        var speedParticles = ObjectPool.Instance.GetObjectForType("Speed Particles Object", false);
        if (!speedParticles) return;
        var mainCamera = Camera.main;
        if (!mainCamera) return;
        speedParticles.transform.parent = LevelManager.Instance.EffectsParent.transform;
        speedParticles.transform.position = mainCamera.transform.position; 
        
        SoundManager.Instance.PlayEffect("Wind Sound");
        
        speedParticles.GetComponent<Effect>().StartEffect();
    }

    public void MoveToOrigin(float x)
    {
        _controller.MoveToOrigin(x);
    }

    public enum CrownColor
    {
        None,
        Bronze,
        Silver,
        Gold,
        Platine,
        MasterBronze,
        MasterSilver,
        MasterGold,
        MasterPlatine
    }

    /// <summary>
    /// The current crown goes back to the pool first, so a new crown replaces the old one, and None
    /// leaves no crown. The new crown stays kinematic on the hotspot until Kill releases it.
    /// </summary>
    public void EnableCrown(CrownColor crownColor)
    {
        DisableCrown();
        var pool = ObjectPool.Instance;
        var poolKeyName = GetCrownColorString(crownColor);
        if(poolKeyName == null) return;
        var crownObject = pool.GetObjectForType(poolKeyName, true, true);
        crownObject.transform.parent = CrownHotspot;
        crownObject.SetActive(false); //crown does not keep the same values if we do not deactivate it
        crownObject.transform.localPosition = Vector3.zero;
        crownObject.SetActive(true);
        _crown = crownObject.GetComponent<Rigidbody2D>();
        _crown.isKinematic = true;
        _crownRenderer = crownObject.GetComponent<SpriteRenderer>();
    }

    public void DisableCrown()
    {
        // Only the hotspot's first child is returned to the pool.
        if (CrownHotspot.transform.childCount > 0)
        {
            ObjectPool.Instance.PoolObject(CrownHotspot.GetChild(0).gameObject);
        }

        _crown = null;
        _crownRenderer = null;
    }

    /// <summary>
    /// Maps a color to its pool key; None and any value outside the enum give null.
    /// </summary>
    public static string GetCrownColorString(CrownColor crownColor)
    {
        switch (crownColor)
        {
            default:
            case CrownColor.None:
                return null;
            case CrownColor.Bronze:
                return "Bronze Crown";
            case CrownColor.Silver:
                return "Silver Crown";
            case CrownColor.Gold:
                return "Gold Crown";
            case CrownColor.Platine:
                return "Platine Crown";
            case CrownColor.MasterBronze:
                return "Bronze Master Crown";
            case CrownColor.MasterSilver:
                return "Silver Master Crown";
            case CrownColor.MasterGold:
                return "Gold Master Crown";
            case CrownColor.MasterPlatine:
                return "Platine Master Crown";
        }
    }
}
