using UnityEngine;

public class EffectsManager : MonoBehaviour
{
	public static EffectsManager SP;

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// Spawns the named effect ("VehicleCollision", "Coingrab", "BombExplosion") at pos.
	/// </summary>
	public void SpawnEffect(string name, Vector3 pos)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
