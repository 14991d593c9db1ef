using UnityEngine;

/// <summary>
/// A tank gun (in the tank's children); TankStatsModifier sets its reload and firepower. A shot
/// flies along the gun's forward axis and bursts at the first solid thing it meets (or at the end of
/// its range); the blast pushes the tanks near it (VehicleGraphics.TriggerExplosion).
/// </summary>
public class Shooter : MonoBehaviour
{
	public float reloadTime = 2.15f;
	public float originalReloadTime = 2.15f;
	public float firepower = 1750;

	/// <summary>
	/// Seconds of rapid fire left (the crate sets 10).
	/// </summary>
	public float fastFirePowerupTime;

	public float range = 150;
	public float explosionRadius = 15;

	//Rapid fire reloads this much faster
	float fastFireReloadFactor = 0.25f;

	float reloadLeft;
	GameObject vehicle;

	void Awake()
	{
		vehicle = transform.root.gameObject;
	}

	/// <summary>
	/// Reloads; the local player's tank also fires on the "Fire1" button and shows the reload on the HUD.
	/// </summary>
	void Update()
	{
		if (fastFirePowerupTime > 0)
		{
			fastFirePowerupTime -= Time.deltaTime;
			reloadTime = originalReloadTime * fastFireReloadFactor;
		}
		else
		{
			reloadTime = originalReloadTime;
		}

		if (reloadLeft > 0)
			reloadLeft -= Time.deltaTime;

		if (GameManager.SP == null || vehicle != GameManager.SP.GetPlayer())
			return;

		if (Input.GetButton("Fire1") && !GameGUI.showingMenu && vehicle.GetComponent<PlayerController>().HasControl())
			Fire();

		// A negative value shows the gun as ready.
		GameGUI.SP.SetFirecooldown(reloadLeft > 0 ? reloadLeft / reloadTime : -1, fastFirePowerupTime > 0);
	}

	/// <summary>
	/// Fires if loaded (the local player's input or its AIPlayer asks); false while reloading.
	/// </summary>
	public bool Fire()
	{
		if (reloadLeft > 0)
			return false;
		reloadLeft = reloadTime;

		Vector3 direction = transform.forward;
		Vector3 origin = transform.position;
		Vector3 burstAt = origin + direction * range;
		float distanceLeft = range;
		RaycastHit hit;
		// Triggers and our own tank do not stop the shot.
		while (distanceLeft > 0 && Physics.Raycast(origin, direction, out hit, distanceLeft))
		{
			if (!hit.collider.isTrigger && !hit.collider.transform.IsChildOf(vehicle.transform))
			{
				burstAt = hit.point;
				break;
			}
			origin = hit.point + direction * 0.1f;
			distanceLeft -= hit.distance + 0.1f;
		}

		vehicle.GetComponent<VehicleGraphics>().TriggerExplosion(burstAt, explosionRadius, firepower, vehicle);

		if (vehicle == GameManager.SP.GetPlayer())
			PlayerManager.SP.totalShots++;
		return true;
	}
}
