using UnityEngine;

/// <summary>
/// Per-character movement flags for jumping, dashing and breaking obstacles.
/// </summary>
public class ControllerState2D 
{


	/// <summary>
	/// A Boolean indicating whether the character is in the process of Jumping.
	/// </summary>
	public bool IsJumping { get; set; }

	/// <summary>
	/// A Boolean indicating whether the character is in the process of Dashing.
	/// </summary>
	public bool IsDashing { get; set; }
    
    public bool CanBreakObstacles { get; set; }
    
    
	/// <summary>
	/// Clears every flag at once, for example before the next movement update or a fresh start.
	/// </summary>
	public void Reset()
    {
        IsJumping = IsDashing = CanBreakObstacles = false;
	}
}
