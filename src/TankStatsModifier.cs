/*
 * Turns 0 to 10 ratings into shot power, reload time and mass, and writes them once at start into
 * every child Shooter and the rigidbody.
 */
using UnityEngine;

public class TankStatsModifier : MonoBehaviour {

	float minFirePower = 500;
	float maxFirePower = 3000;
	
	float bestReloadTime = 0.8f;
	float worstReloadTime = 3.5f;
	
	public int fireRate = 5;
	public int firePower = 5;
	public int tankMass = 5;
	
	// Use this for initialization
	void Start () {
		float shotPower = Mathf.Lerp(minFirePower, maxFirePower, ((float)firePower)/10);
		// A higher fireRate moves toward the shorter reload, so 5 gives 2.15 seconds, and a
		// firePower of 5 gives 1750.
		float reloadTime = Mathf.Lerp(worstReloadTime,bestReloadTime, ((float)fireRate)/10);
		Shooter [] shooters = GetComponentsInChildren<Shooter>();
		foreach(Shooter shooter in shooters){
			shooter.reloadTime = shooter.originalReloadTime = reloadTime;
			shooter.firepower = shotPower;
		}
		
		rigidbody.mass = tankMass * 100;
	}
}
