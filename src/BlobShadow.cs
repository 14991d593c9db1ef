using UnityEngine;

/// <summary>
/// The mobile blob shadow: lies on the ground right below its car, turned with the car, and is
/// hidden when there is no ground within maxHeight. PlayerController makes one per spawned car, so
/// it goes when its car goes.
/// </summary>
public class BlobShadow : MonoBehaviour
{
	[HideInInspector] public Transform targetParent; //Set at runtime by PlayerController
	public float maxHeight = 20;
	public float lift = 0.05f; //Above the ground so it doesn't sink into it

	void LateUpdate()
	{
		if (targetParent == null)
		{
			Destroy(gameObject);
			return;
		}

		RaycastHit hit;
		// Skips layers 2 and 8 like VehiclePhysics' landing prediction; the ray starts inside the
		// car's own collider, which it therefore doesn't hit.
		bool overGround = Physics.Raycast(targetParent.position, Vector3.down, out hit, maxHeight, ~((1<<2) | (1<<8)));
		renderer.enabled = overGround;
		if (overGround)
		{
			transform.position = hit.point + hit.normal * lift;
			transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * Quaternion.Euler(0, targetParent.eulerAngles.y, 0);
		}
	}
}
