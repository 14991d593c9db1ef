using UnityEngine;

/// <summary>
/// A tank gun (in the tank's children); TankStatsModifier sets its reload and firepower.
/// </summary>
public class Shooter : MonoBehaviour
{
	public float reloadTime;
	public float originalReloadTime;
	public float firepower;

	/// <summary>
	/// Seconds of rapid fire left (the crate sets 10).
	/// </summary>
	public float fastFirePowerupTime;

	// SKELETON: nothing fires yet.
}
