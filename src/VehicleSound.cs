using UnityEngine;

public class VehicleSound : MonoBehaviour
{
	public void DoHorn()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void PlaySuspensionSound()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
