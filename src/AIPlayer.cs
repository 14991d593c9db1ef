using UnityEngine;

/// <summary>
/// A single-player tank bot (added by Event_TankBattle) with its battle score. It drives at the
/// nearest other tank, or at whoever shot it last, and fires its Shooter when aimed.
/// </summary>
public class AIPlayer : MonoBehaviour
{
	/// <summary>
	/// The bot's own PhotonPlayer (name, score for the ranking).
	/// </summary>
	public PhotonPlayer player;
	public float score;
	public int kills;
	public int deaths;
	public int killStreak;
	public int deathStreak;
	public int multiKill;
	public float lastKillTime;
	public GameObject lastKilledBy;

	VehiclePhysics physics;
	Shooter shooter;
	GameObject target;
	float retargetTime;

	float aimAngle = 5;
	float fullSteeringAngle = 30;
	float timeBetweenRetargets = 3;

	/// <summary>
	/// The bot's PhotonPlayer takes the car's view ID (-2, -3, ...) as its ID, so it is told apart from real players.
	/// </summary>
	void Awake()
	{
		physics = GetComponent<VehiclePhysics>();
		shooter = GetComponentInChildren<Shooter>();

		int viewID = GetComponent<PhotonView>().viewID;
		player = new PhotonPlayer(false, viewID, "Bot " + (-1 - viewID));
		UpdatePlayerProperties();
	}

	/// <summary>
	/// Called on respawn (GameManager): the score stays, the bot looks for a new target.
	/// </summary>
	public void Reset()
	{
		target = null;
	}

	void Update()
	{
		UpdatePlayerProperties();
	}

	//The ranking and the scoreboards read these like a real player's properties
	void UpdatePlayerProperties()
	{
		player.customProperties["score"] = score;
		player.customProperties["kills"] = kills;
		player.customProperties["deaths"] = deaths;
		player.customProperties["totalwins"] = 0f;
	}

	void FixedUpdate()
	{
		if (target == null || !target.activeInHierarchy || Time.time > retargetTime)
		{
			target = FindNearestVehicle();
			retargetTime = Time.time + timeBetweenRetargets;
		}

		physics.input.handbrakeInput = false;
		physics.input.boostInput = false;
		physics.input.tiltInput = 0;

		if (target == null)
		{
			physics.input.thrustInput = 0;
			physics.input.steeringInput = 0;
			return;
		}

		Vector3 localTarget = transform.InverseTransformPoint(target.transform.position);
		float angle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
		physics.input.steeringInput = Mathf.Clamp(angle / fullSteeringAngle, -1, 1);
		physics.input.thrustInput = 1;

		if (shooter != null)
		{
			//Aimed by heading: the bot turns its tank towards the target
			Vector3 toTarget = target.transform.position - shooter.transform.position;
			Vector3 gunHeading = shooter.transform.forward;
			toTarget.y = 0;
			gunHeading.y = 0;
			if (toTarget.magnitude < shooter.range && Vector3.Angle(gunHeading, toTarget) < aimAngle)
			{
				shooter.Fire();
			}
		}
	}

	GameObject FindNearestVehicle()
	{
		GameObject[] vehicles = GameManager.SP.GetAllPlayers();
		if (vehicles == null)
			return null;

		return GameUtils.NearestObject(gameObject, vehicles);
	}

	/// <summary>
	/// Sent by VehicleGraphics.TriggerExplosion when a blast hits this tank: the bot turns on the shooter.
	/// </summary>
	void TankExplosion(GameObject whoShot)
	{
		if (whoShot != null && whoShot != gameObject)
		{
			target = whoShot;
			retargetTime = Time.time + timeBetweenRetargets;
		}
	}
}
