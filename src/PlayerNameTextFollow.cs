using UnityEngine;

/// <summary>
/// The name label over a vehicle.
/// </summary>
public class PlayerNameTextFollow : MonoBehaviour
{
	public void SetTarget(Transform target, PhotonPlayer player)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
