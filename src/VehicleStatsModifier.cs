using UnityEngine;

/// <summary>
/// A vehicle prefab's base stats as shown in the garage. At spawn they scale the prefab's tuned
/// VehiclePhysics values, and on the local player's car so do its upgrade levels (from CarInfo's XP
/// counters). While the local player drives, it counts the distance stats and, for a car, raises
/// those XP counters.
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

	// A base stat of 0..10 scales the tuned value by 0.75..1.25 (5 keeps it as tuned); upgrade
	// level 1..10 then multiplies it by 1..1.5.
	float worstFactor = 0.75f;
	float bestFactor = 1.25f;
	float maxUpgradeFactor = 1.5f;

	// XP per second of full use of a stat (doubled by an XP boost): level 2 takes 500.
	float xpPerSecond = 5;
	// Driving at this speed or faster earns full top speed XP.
	float xpTopSpeed = 50;

	VehiclePhysics physics;

	void Start()
	{
		physics = GetComponent<VehiclePhysics>();
		// Other vehicles and tanks have no upgrades: empty counters are level 1.
		CarInfo info = IsLocalPlayer() && !GameUtils.IsInTankMode() ? PlayerManager.SP.GetCarInfo() : new CarInfo();

		// Less rolling friction means a higher top speed.
		physics.chassis.forwardFriction /= GetFactor(topspeed, info.topSpeedCounter);
		physics.chassis.thrustForce *= GetFactor(acceleration, info.accelCounter);
		physics.chassis.boostForce *= GetFactor(boost, info.boostCounter);
		float handlingFactor = GetFactor(handling, info.handlingCounter);
		physics.chassis.sidewaysFriction *= handlingFactor;
		physics.steering.turnAccel *= handlingFactor;
	}

	float GetFactor(float stat, float xpCounter)
	{
		int level = GameUtils.GetLevelFromCounter(xpCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		return Mathf.Lerp(worstFactor, bestFactor, stat / 10) * Mathf.Lerp(1, maxUpgradeFactor, (level - 1) / 9f);
	}

	bool IsLocalPlayer()
	{
		return GameManager.SP != null && gameObject == GameManager.SP.GetPlayer();
	}

	void FixedUpdate()
	{
		// Only the local player's vehicle, while it drives on the ground.
		if (!physics.chassis.onGround || !IsLocalPlayer())
			return;

		float speed = rigidbody.velocity.magnitude;
		float metres = speed * Time.fixedDeltaTime;
		PlayerManager.SP.totalDistance += metres;
		LevelManager.SP.AddStatDistanceDriven(metres / 1000);

		if (GameUtils.IsInTankMode())
			return;

		// Speed trains top speed, throttle acceleration, cornering handling and boosting boost.
		float xp = xpPerSecond * Time.fixedDeltaTime * (M2HIAP.XPBoostHoursLeft() > 0 ? 2 : 1);
		float maxXP = GameUtils.GetXPForMaxLevel();
		CarInfo info = PlayerManager.SP.GetCarInfo();
		info.topSpeedCounter = Mathf.Min(maxXP, info.topSpeedCounter + xp * Mathf.Clamp01(speed / xpTopSpeed));
		info.accelCounter = Mathf.Min(maxXP, info.accelCounter + xp * Mathf.Clamp01(physics.input.thrustInput));
		info.handlingCounter = Mathf.Min(maxXP, info.handlingCounter + xp * Mathf.Clamp01(Mathf.Abs(physics.steering.turnSpeed.y) / physics.steering.maxTurnSpeed));
		if (physics.input.boostInput)
			info.boostCounter = Mathf.Min(maxXP, info.boostCounter + xp);
	}
}
