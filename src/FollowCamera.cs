using UnityEngine;

/// <summary>
/// On the main camera: follows the player's vehicle.
/// </summary>
public class FollowCamera : MonoBehaviour
{
	public void SetTarget(Transform target)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void ResetCamera()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
