/*
 * Serializable tuning values for a 2D character controller: jump and dash permissions, a velocity
 * cap that defaults to float.MaxValue on both axes so it never limits anything, plus gravity and
 * jump and dash timing and strength.
 */
using UnityEngine;

[System.Serializable]
public class ControllerParameters2D
{
	public enum JumpBehaviour
	{
		CanJumpAnywhere,
		CantJump
	}

	public enum DashBehaviour
	{
		CanDashAnywhere,
		CantDash
	}
	
	public JumpBehaviour JumpRestrictions = JumpBehaviour.CanJumpAnywhere;
	public DashBehaviour DashRestrictions = DashBehaviour.CanDashAnywhere;
	
	public Vector2 MaxVelocity = new Vector2(float.MaxValue, float.MaxValue);
	public float Gravity = -25f;
	public float JumpFrequency = 0.25f;
	public float JumpMagnitude = 16f;
	public float DashFrequency = 0.1f;
	public float DashMagnitude = 8;
	public float DashDistance = 1;
}
