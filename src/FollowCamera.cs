using UnityEngine;

/// <summary>
/// On the main camera: a chase camera that stays behind and above the player's vehicle. VehiclePhysics
/// skips suspension for cars far from this camera, so it must keep close to its target.
/// </summary>
public class FollowCamera : MonoBehaviour
{
	public float distance = 8;
	public float height = 3;
	public float lookAtHeight = 1;
	public float followSpeed = 5; //How fast the camera closes in on its place behind the target, per second

	Transform target;

	public void SetTarget(Transform target)
	{
		this.target = target;
		ResetCamera();
	}

	/// <summary>
	/// Jumps straight to the place behind the target (after a spawn or respawn).
	/// </summary>
	public void ResetCamera()
	{
		if (target == null)
			return;
		transform.position = GetWantedPosition();
		transform.LookAt(target.position + Vector3.up * lookAtHeight);
	}

	void LateUpdate()
	{
		if (target == null)
			return;
		transform.position = Vector3.Lerp(transform.position, GetWantedPosition(), followSpeed * Time.deltaTime);
		transform.LookAt(target.position + Vector3.up * lookAtHeight);
	}

	Vector3 GetWantedPosition()
	{
		// Behind the target's heading on the horizontal plane, so flips and rolls don't swing the camera.
		Vector3 back = -target.forward;
		back.y = 0;
		// Nose straight up or down gives no heading: keep the side the camera is on.
		if (back.magnitude < 0.1f)
		{
			back = transform.position - target.position;
			back.y = 0;
		}
		return target.position + back.normalized * distance + Vector3.up * height;
	}
}
