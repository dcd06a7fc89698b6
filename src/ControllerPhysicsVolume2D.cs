using UnityEngine;

/// <summary>
/// Attaches a parameter set to a region of the scene.
/// </summary>
public class ControllerPhysicsVolume2D : MonoBehaviour 
{	
	/// <summary>
	/// The defined environmental properties that effects the character.
	/// </summary>
	public ControllerParameters2D Parameters;	   
}
