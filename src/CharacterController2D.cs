/*
 * Moves a 2D body by integrating its own velocity each frame: Update counts down the jump and dash
 * cooldowns, ends a dash that has gone far enough, applies gravity, translates the transform and
 * then caps velocity. Tuning values come from DefaultParameters unless a trigger carrying
 * ControllerPhysicsVolume2D has set an override. Jump and Dash set the cooldowns and the state
 * flags that Update and CanJump/CanDash read.
 */
using UnityEngine;

public class CharacterController2D : MonoBehaviour
{
	public LayerMask CollisionMask;
	public ControllerParameters2D DefaultParameters;

	private Vector2 _velocity;
	private Transform _transform;
	private BoxCollider2D _boxCollider;

	private ControllerParameters2D _overrideParameters;

	private float _jumpCooldown;
	private float _dashCooldown;
	private float _dashStartPositionX;

	public Vector2 Velocity { get { return _velocity; } }
	/// <summary>
	/// A non-null override wins; leaving a volume sets it back to null, restoring the defaults.
	/// </summary>
	public ControllerParameters2D Parameters { get { return _overrideParameters ?? DefaultParameters; } }
	public ControllerState2D State { get; private set; }
	public float Apex { get; private set; }

	public bool CanJump
	{
		// The cooldown only counts down in Update, so a JumpFrequency of 0.5 blocks jumping for
		// about half a second.
		get { return Parameters.JumpRestrictions == ControllerParameters2D.JumpBehaviour.CanJumpAnywhere && _jumpCooldown <= 0f; }
	}

	public bool CanDash
	{
		get { return Parameters.DashRestrictions == ControllerParameters2D.DashBehaviour.CanDashAnywhere && _dashCooldown <= 0f && !State.IsDashing ; }
	}

	public void Awake()
	{
		_transform = transform;
		_boxCollider = GetComponent<BoxCollider2D>();

		State = new ControllerState2D();
	}

	public void AddForce(Vector2 force)
	{
		_velocity += force;
	}

	public void SetForce(Vector2 force)
	{
		_velocity = force;
	}

	public void SetHorizontalForce(float x)
	{
		_velocity.x = x;
	}

	public void SetVerticalForce(float y)
	{
		_velocity.y = y;
	}

	public void Jump()
	{
		SetVerticalForce(Parameters.JumpMagnitude);
		_jumpCooldown = Parameters.JumpFrequency;
		// Clearing the dash lets gravity act again on the next Update.
		State.IsDashing = false;
		State.CanBreakObstacles = false;
	}

	public void Dash()
	{
		// Dash adds to the current velocity and only along +x.
		AddForce(Vector2.right * Parameters.DashMagnitude);
		State.IsDashing = true;
		State.CanBreakObstacles = true;
		_dashStartPositionX = _transform.position.x;
		_dashCooldown = Parameters.DashFrequency;
	}

	public void EndBreakableState()
	{
		State.CanBreakObstacles = false;
	}

	public void Update()
	{
		if (_jumpCooldown > 0f) _jumpCooldown -= Time.deltaTime;
		if (_dashCooldown > 0f) _dashCooldown -= Time.deltaTime;

		if (State.IsDashing) {
			// With a start x of 2 and a DashDistance of 5, the dash ends once x passes 7 or drops
			// below -3.
			if (Mathf.Abs (_transform.position.x - _dashStartPositionX) > Parameters.DashDistance) {
				State.IsDashing = false;
			}
		}

		// Gravity is added first, so during a dash vertical velocity is reset to zero every frame.
		_velocity.y += Parameters.Gravity * Time.deltaTime;
		if(State.IsDashing) {
			_velocity.y = 0f;
		}

		Move(Velocity);
	}

	private void Move(Vector2 velocity)
	{
		var deltaMovement = velocity * Time.deltaTime;

		_transform.Translate(deltaMovement, Space.World);

		// Apex is the latest height reached on a rising frame.
		if (deltaMovement.y > 0f)
			Apex = _transform.position.y;

		// Only upper bounds are applied, after the move, so they affect the next frame; negative
		// speeds are not limited.
		_velocity.x = Mathf.Min(_velocity.x, Parameters.MaxVelocity.x);
		_velocity.y = Mathf.Min(_velocity.y, Parameters.MaxVelocity.y);
	}

	public void EnableCollisions()
	{
		_boxCollider.enabled = true;
	}

	public void DisableCollisions()
	{
		_boxCollider.enabled = false;
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		var physicsVolume = other.gameObject.GetComponent<ControllerPhysicsVolume2D>();
		
		if (physicsVolume == null)
			return;

		_overrideParameters = physicsVolume.Parameters;
	}

	public void OnTriggerExit2D(Collider2D other)
	{
		var physicsVolume = other.gameObject.GetComponent<ControllerPhysicsVolume2D>();

		if (physicsVolume == null)
			return;

		// Leaving any volume clears the override, even if another volume still overlaps.
		_overrideParameters = null;
	}

	private bool IsInLayerMask(GameObject obj, LayerMask layerMask)
	{
		// A layer of 3 tests bit value 8 of the mask.
		int layerInt = 1 << obj.layer;
		if ((layerMask.value & layerInt) > 0)
			return true;
		return false;
	}

	public float SizeY()
	{
		return _boxCollider.size.y;
	}

	public float SizeX()
	{
		return _boxCollider.size.x;
	}

	public void MoveToOrigin(float x)
	{
		_dashStartPositionX -= x;
	}

}
