using UnityEngine;

/// <summary>
/// class to remove bomb rotation in game and in Particle effects in shop
/// </summary>
public class BombRotationHolder : MonoBehaviour
{
	/// <summary>
	/// Resets world rotation every frame so the bomb stays upright whatever its parent does.
	/// </summary>
	void Update ()
	{
		transform.rotation = Quaternion.identity;
	}
}
