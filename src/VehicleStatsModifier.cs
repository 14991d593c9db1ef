using UnityEngine;

/// <summary>
/// A vehicle prefab's base stats as shown in the garage.
/// </summary>
public class VehicleStatsModifier : MonoBehaviour
{
	/// <summary>
	/// Below 3 light, below 6 medium, else heavy.
	/// </summary>
	public int baseVehicleMass;
	public float topspeed;
	public float acceleration;
	public float boost;
	public float handling;
}
