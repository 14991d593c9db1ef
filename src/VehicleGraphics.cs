using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tilts the visual model from weight transfer and syncs skid and boost effects. It also blinks the
/// tail lights, plays collision effects and tracks who last hit this vehicle.
/// </summary>
public class VehicleGraphics : Photon.MonoBehaviour {
	
	private VehiclePhysics player; // Cache components once at the beginning
	
	public GameObject boost;
	public GameObject skidding;
	public Transform vehicleModel;
	
	//Variables to remember previous velocities
	private float prevForwardVel;
	private float prevSideVel;
	
	//Cached state transitions
	private bool showSkidding;
	private bool showBoost;
	
	HingeJoint[] jointsInChildren;
	
	//Weight transfer
	public float forwardWeightTransfer = 80;
	public float sideWeightTransfer = 125;
	Vector3 weightRotation =  Vector3.zero;//Weight transfer rotation accumulation
	Vector3 modelRotation = Vector3.zero;//How much the model is rotated currently
	public float weightTransferFriction = 5; //Lose your accumulated rotation in time
	public float maxTilt = 10;
	public float maxRoll = 10;
	
	[System.NonSerialized] public bool toggleLights;//Toggle tail brake lights
	public Light light1; //First tail light (there may be a backup)
	public Light light2; //Backup tail light
	
	bool isAI; //If AI car, do no calculations that aren't always needed	
	
	[HideInInspector] public GameObject lastHitBy;//Last person who hit this car with a projectile
	[HideInInspector] public bool lastHitLongShot;//Last person's attack was a long shot
	[HideInInspector] public bool lastHitAirShot;//Last person's attack was in the air
	float lastHitByTime;

	void Awake(){
		List<Renderer> childRenderers = new List<Renderer>();
		Component [] rends = transform.GetComponentsInChildren(typeof(Renderer));
		foreach(Renderer render in rends){
			childRenderers.Add(render);
		}
		
		// On low-end devices and Android, every child renderer is passed to SetDiffuseRenderer.
		if(GameUtils.IsLowEndDevice() || Application.platform == RuntimePlatform.Android){
			PlatformQualitySettings.SetDiffuseRenderer(childRenderers.ToArray());
		}
	}
	
	// Use this for initialization
	void Start () {
		player = gameObject.GetComponent<VehiclePhysics>();
		jointsInChildren = gameObject.GetComponentsInChildren<HingeJoint>();
		
		isAI = gameObject.tag == "AI";
	}
	
	/// <summary>
	/// lastHitByTime is not cleared here; it is set to 0 whenever a new attacker is recorded.
	/// </summary>
	public void Reset(){
		lastHitBy = null;
		lastHitAirShot = false;
		lastHitLongShot = false;
	}
	
	//Set vehicle rotation according to how much we accelerate and how fast we are moving sideways
	//Particles to emit when boosting and when skidding. We cache it to booleans in order to reduce 
	//bandwidth requirements. Boost/Skidding RPC calls will be sent only as needed - when we need to switch boosting on/off for ourself.
	//others will adapt to us, instead of sending constant RPC calls every frame.
	void FixedUpdate(){
		if(isAI){	
			//No chassis model to tilt for AI vehicles, skip this
			return;
		}	
		
		
		
		//Only tilt the model if it exists and we're not on a low end device
		
		if(vehicleModel && !GameUtils.IsLowEndDevice() && Application.platform != RuntimePlatform.Android){
			//Temporary reset model before pitch and roll calculation
			vehicleModel.localEulerAngles = Vector3.zero;
			
			//Calculate roll and pitch based on velocity
			//Latest change in vehicle model pitch/roll
			Vector3 targetModelRotation = modelRotation;
			
			float forwardChange = player.chassis.forwardVelocity - prevForwardVel;
			float sideChange = player.chassis.sideVelocity - prevSideVel;
			
			// Speeding up pitches the model back. For example, a change of 1 at dt 0.02 with a
			// factor of 80 adds -1.6 degrees.
			weightRotation.x -= forwardChange * Time.fixedDeltaTime * forwardWeightTransfer;
			weightRotation.z -= sideChange * Time.fixedDeltaTime * sideWeightTransfer;
			
			// Removes weightTransferFriction * dt of the rotation each step: 5 * 0.02 = 10%.
			weightRotation -= weightRotation* weightTransferFriction * Time.fixedDeltaTime;
			
			//Limit our tilt and roll
			if(Mathf.Abs(weightRotation.z) > maxRoll){
				// Scaling keeps the sign while capping the size at maxRoll.
				weightRotation.z *= maxRoll / Mathf.Abs(weightRotation.z);
			}

			if(Mathf.Abs(weightRotation.x) > maxTilt){
				weightRotation.x *= maxTilt / Mathf.Abs(weightRotation.x);
			}
			
			// Weight transfer only applies when grounded this step and last step. In the air the
			// model eases back to level.
			if(player.chassis.onGround && player.chassis.wasOnGround){
				targetModelRotation = weightRotation;
			}else{
				targetModelRotation = Vector3.zero;
			}
			
			// Closes 10% of the remaining gap to the target each step.
			modelRotation -= (modelRotation - targetModelRotation) * 0.1f;
			
			vehicleModel.Rotate(modelRotation,Space.Self);
			
			//Cache previous velocities for next frame comparison
			prevForwardVel = player.chassis.forwardVelocity;
			prevSideVel = player.chassis.sideVelocity;
			
			//Position the chassis in the correct position
			vehicleModel.transform.position = player.transform.position;
			
			//Re-orient the wheels toward the chassis
			foreach(HingeJoint joint in jointsInChildren){
				// Wheel visuals follow the tilted chassis by being placed through the model's
				// transform.
				Vector3 wheelPosition = vehicleModel.TransformPoint(joint.transform.localPosition);
				joint.transform.GetChild(0).position = wheelPosition;
				joint.transform.GetChild(0).localRotation = Quaternion.Euler(modelRotation);
			}
		}
		
		if((bool)photonView && GameUtils.IsLocalPlayer(photonView,false)){
			//Calculate if we should enable skidding particles
			bool shouldSkid = player.chassis.skidding && player.chassis.onGround;
			// Sends an RPC only when the state changes. Every receiver, the sender included,
			// stores the flag through SetSkidding. Offline or disconnected, the flag is set
			// directly.
			if(shouldSkid != showSkidding){
				//Send skidding/not skidding message to everyone so they see skid particles like we do (unless we're offline)
				if(photonView.owner != null && (!PhotonNetwork.offlineMode && PhotonNetwork.connected)){
					photonView.RPC("SetSkidding",PhotonTargets.All,shouldSkid);
				}else{
					SetSkidding(shouldSkid);
				}
			}

			
			bool shouldBoost = player.input.boostInput;
			if(shouldBoost != showBoost){
				//Send boost/boost off message to everyone so they see boost particles like we do (unless we're offline)
				if(photonView.owner != null && (!PhotonNetwork.offlineMode && PhotonNetwork.connected)){
					photonView.RPC("SetBoost",PhotonTargets.All,shouldBoost);
				}else{
					SetBoost(shouldBoost);
				}
			}
		}
		
	}
	
	/// <summary>
	/// RPC receivers only store the flag; Update drives the particles from it.
	/// </summary>
	[RPC] public void SetSkidding(bool skid){
		showSkidding = skid;
	}
	
	[RPC] public void SetBoost(bool boost){
		showBoost = boost;
	}
	

	void Update(){
		//If we recently got hit by something, decay our last hit time
		//The time decays only when we're on the ground.
		
		if(lastHitBy != null){
			// The attacker is forgotten after 5 s spent on the ground. Airborne time does not
			// count, so credit survives a jump.
			if(player.chassis.onGround){
				lastHitByTime += Time.deltaTime;
				if(lastHitByTime >= 5f){
					lastHitBy = null;
				}
			}
			
		}
		
		//Enable/disable the skidding particle effect
		if(showSkidding){
			ParticleEmitter [] emitters = skidding.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emitter in emitters){
				emitter.emit = true;
				// Emission scales with speed: 10 units/s gives 200–250.
				emitter.minEmission = GetComponent<Rigidbody>().velocity.magnitude*20;
				emitter.maxEmission = GetComponent<Rigidbody>().velocity.magnitude*25;		
			}
		}else{
			ParticleEmitter [] emitters = skidding.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emitter in emitters){
				emitter.emit = false;
			}
		}
		
		//Enable/disable the booster particle effect
		if(showBoost){
			ParticleEmitter [] emitters = boost.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emitter in emitters){
				emitter.emit = true;
			}
			
			ParticleSystem[] systems = boost.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem system in systems){
				if(!system.isPlaying){
					system.Play();	
				}
			}
		}else{
			ParticleEmitter [] emitters = boost.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emitter in emitters){
				emitter.emit = false;
			}

			ParticleSystem[] systems = boost.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem system in systems){
				if(!system.isStopped){
					system.Stop();	
				}
			}
		}
		
		//Blink the lights in turns
		if(toggleLights){
			float lightInterval = 0.35f;
			// Lights swap every 0.35 s within a 0.7 s cycle. light1 is on during the second half.
			if(Mathf.Repeat(Time.time, lightInterval*2) > lightInterval){
				if(light1)	light1.enabled = true;
				if(light2)	light2.enabled = false;
			}else{
				if(light1)	light1.enabled = false;
				if(light2)	light2.enabled = true;
			}
		}else{
			if(light1)	light1.enabled = false;
			if(light2)	light2.enabled = false;
		}
	}
	
	void OnCollisionEnter (Collision collision) {

		//Only send to game scripts if we're human
		if(GameManager.SP && gameObject == GameManager.SP.GetPlayer()){
			//Notify game-manager about collision
			GameManager.SP.SendMessage("OnObjectHit", collision.transform, SendMessageOptions.DontRequireReceiver);
			
			// Closing speed along the contact normal, compared with this vehicle's own speed. The
			// effect plays above 10 and above 1.2 times own speed; a vehicle hit plays it below, once a pair.
			float frontalspeed = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);
			//Direction compare 0..1
			float directionComparison = frontalspeed/ GetComponent<Rigidbody>().velocity.magnitude;
			
			if(frontalspeed > 10 && directionComparison > 1.2f && GameUtils.AreWeInGame() && !collision.gameObject.GetComponent<VehiclePhysics>()){
				EffectsManager.SP.SpawnEffect("VehicleCollision", collision.contacts[0].point + Vector3.up * 0.75f);
				AudioManager.SP.PlaySound("car-colission-0"+Random.Range(1,4),null,false,Random.Range(0.4f,0.8f),true,Random.Range(0.9f,1.1f)).transform.position = collision.contacts[0].point;
			}		 
		}
		
		//Countering double collision sound on player-player (since there's smooth networking, local and remote player will collide at some point)
		//avoid triggering collision audio twice
		if(collision.gameObject.GetComponent<VehiclePhysics>()){
			// Between two vehicles only the one with the larger instance ID plays the effect, so
			// each pair produces one.
			if(gameObject.GetInstanceID() > collision.gameObject.GetInstanceID()){
				EffectsManager.SP.SpawnEffect("VehicleCollision", collision.contacts[0].point + Vector3.up * 0.75f);
				AudioManager.SP.PlaySound("car-colission-0"+Random.Range(1,4),null,false,Random.Range(0.4f,0.8f),true,Random.Range(0.9f,1.1f)).transform.position = collision.contacts[0].point;			
			}
		
			SendMessage ("VehicleCollision", collision.gameObject,SendMessageOptions.DontRequireReceiver);
					

			
			if(GameManager.SP && gameObject == GameManager.SP.GetPlayer()){
				GameManager.SP.SendMessage ("VehicleCollision", collision.gameObject,SendMessageOptions.DontRequireReceiver);
				
				PlayerManager.SP.totalCrashes++;
			}
			
			//Remember attack if we're the owner of the vehicle
			if(GameUtils.IsLocalPlayer(gameObject.GetPhotonView(),true)){
				lastHitBy = collision.gameObject;
				lastHitByTime = 0;
				lastHitAirShot = false;
				lastHitLongShot = false;
			}
		}
	}

	/// <summary>
	/// Pushes and marks every vehicle except this one within 80% of radius. The local vehicle then
	/// forwards the blast to others, who replay it with their copy of this vehicle as the shooter.
	/// </summary>
	public void TriggerExplosion(Vector3 explosionPos, float radius, float firepower, GameObject whoShot){
		EffectsManager.SP.SpawnEffect("BombExplosion", explosionPos);
		AudioManager.SP.PlaySound ("bomb-explode",null,false,1,true,1).transform.position = explosionPos;
		
		bool hitAnyone = false;
		
		//Damage nearby ground vehicles
		foreach (GameObject gameObj in GameManager.SP.GetAllPlayers()){
			if(gameObject != gameObj && Vector3.Distance(explosionPos,gameObj.transform.position) < radius*0.8f){
				hitAnyone = true;
				
				//Whoever tanks, get last hit by this person
				gameObj.GetComponent<VehicleGraphics>().lastHitBy = whoShot;
				gameObj.GetComponent<VehicleGraphics>().lastHitByTime = 0;
				
				// A long shot is more than 75 units from the shooter. An air shot is one fired
				// while the shooter was off the ground.
				if(Vector3.Distance(gameObj.transform.position,whoShot.transform.position) > 75){
					gameObj.GetComponent<VehicleGraphics>().lastHitLongShot = true;
				}else{
					gameObj.GetComponent<VehicleGraphics>().lastHitLongShot = false;
				}
				
				if(!whoShot.GetComponent<VehiclePhysics>().chassis.onGround){
					gameObj.GetComponent<VehicleGraphics>().lastHitAirShot = true;
				}else{
					gameObj.GetComponent<VehicleGraphics>().lastHitAirShot = false;
				}
				
				gameObj.SendMessage("TankExplosion",whoShot, SendMessageOptions.DontRequireReceiver);
				
				if(GameUtils.IsLocalPlayer(photonView,false)){
					Achievements.SP.CheckAchievement(Achievement.SHOT_PLAYER, true);
				}
				
				//heavier tank gets pushed less, lighter tank gets pushed more
				float firePowerModifier = 1;
				if(gameObj.GetComponent<TankStatsModifier>()){
					// The push multiplier runs from 1.3 at tankMass 0 to 0.5 at tankMass 10;
					// tankMass 5 gives 0.9.
					firePowerModifier = Mathf.Lerp(1.3f,0.5f,gameObj.GetComponent<TankStatsModifier>().tankMass/10.0f);
				}
				
				// ForceMode.Acceleration ignores rigidbody mass, so weight only acts through the
				// multiplier. The upward modifier is 2.
				gameObj.GetComponent<Rigidbody>().AddExplosionForce (firepower*firePowerModifier, explosionPos, radius, 2.0f, ForceMode.Acceleration);
			}
		}
		
		if(GameUtils.IsLocalPlayer(photonView, false)){
			photonView.RPC("NetworkedExplosion", PhotonTargets.Others, explosionPos, radius, firepower);
			
			// Counts once per explosion, however many vehicles were hit.
			if(hitAnyone && GameUtils.IsInTankMode()){
				PlayerManager.SP.totalHits++;
			}
		}
	}
	
	[RPC] public void NetworkedExplosion(Vector3 explosionPos, float radius, float firepower, PhotonMessageInfo info){
		// whoShot is this vehicle's copy, so hit credit on the receiving side goes to the shooter.
		TriggerExplosion(explosionPos,radius,firepower,this.gameObject);
	}
}
