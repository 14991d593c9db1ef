using UnityEngine;

public class EffectsManager : MonoBehaviour
{
	public static EffectsManager SP;

	/// <summary>
	/// The effect prefabs, found by name.
	/// </summary>
	public GameObject[] effects;
	/// <summary>
	/// Seconds a spawned effect lives.
	/// </summary>
	public float effectLifetime = 3f;

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// Spawns the named effect ("VehicleCollision", "Coingrab", "BombExplosion") at pos and removes
	/// it after effectLifetime. A name with no prefab spawns a blank object of that name.
	/// </summary>
	public void SpawnEffect(string name, Vector3 pos)
	{
		GameObject prefab = null;
		foreach (GameObject e in effects)
		{
			if (e != null && e.name == name)
			{
				prefab = e;
			}
		}
		GameObject effect = prefab != null ? (GameObject)Instantiate(prefab, pos, Quaternion.identity) : new GameObject();
		effect.name = name;
		effect.transform.position = pos;
		effect.SetActive(true);
		Destroy(effect, effectLifetime);
	}
}
