using UnityEngine;

public class VehiclePhysics : MonoBehaviour {

	public VehicleInput input;
	public Chassis chassis;
	public Steering steering;
	public Stunting stunting;
	
	VehicleSound vehicleSound;
	
	//We don't need to serialize the wheels since their transform components
	//are already serialized in the prefab, and we can just assign them in awake.
	[System.NonSerialized]
	public Wheel[] wheels;
	
	//Cache the main camera's transform
	Transform camTrans;

	public float lowFUTDampOverride = 1f;

	void Awake(){
		//Get all wheels, calculate the wheel base, and cache the main camera
		wheels = GetComponentsInChildren<Wheel>();
		CalculateWheelBase();
		camTrans = Camera.main.transform;
		vehicleSound = GetComponent<VehicleSound>();
		
		//Position the center of mass
		Vector3 centerOfMass = rigidbody.centerOfMass;
		centerOfMass.y -= chassis.lowerCenterOfMass;
		centerOfMass.z += chassis.adjustCenterOfMassZ;
		rigidbody.centerOfMass = centerOfMass;
	}
	
	//Resets all movement properties of this vehicle
	public void Reset(){
		//Reset rigidbody velocities
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		//Reset chassis values
		chassis.angularVelocity = Vector3.zero;
		chassis.onGround = false;
		chassis.wasOnGround = false;
		chassis.gripFactor = 0.0f;
		chassis.skidding = false;
		chassis.wasSkidding = true;
		chassis.forwardVelocity = 0.0f;
		chassis.sideVelocity = 0.0f;
		chassis.groundNormal = Vector3.zero;
		
		//Reset steering values
		steering.turnSpeed = Vector3.zero;
		
		//Reset stunting values
		stunting.inAirSmoothMultiplier = 0.0f;
		stunting.predictedNormal = Vector3.zero;
		stunting.lastPredictedPos = Vector3.zero;
		stunting.lastPredictedVel = Vector3.zero;
		stunting.predicted = false;
		stunting.resetMode = false;
	}
	
	void FixedUpdate (){
		ApplyGravity();
		ApplyFriction();
		ApplySkidding();
		ApplySuspension();
		ApplyThrust();
		ApplyTurning();
		ApplyAngularMomentum();
		UpdateLandingPrediction();
	}
	
	void ApplyGravity(){
		rigidbody.velocity += Vector3.down * chassis.gravity * Time.fixedDeltaTime;
	}
	
	void ApplyFriction(){
		chassis.wasSkidding = chassis.skidding;
		
		//Add a bit of air resistance
		rigidbody.velocity -= rigidbody.velocity * chassis.airFriction * Time.fixedDeltaTime;
		
		if(rigidbody.velocity.magnitude != 0.0f && chassis.onGround){
			//Convert into local space
			Vector3 localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
			float movingSpeed = localVelocity.magnitude;
			
			//Retrieve side speed
			if(chassis.skidding){
				localVelocity.x -= localVelocity.x * chassis.sidewaysFrictionSkidding * Time.fixedDeltaTime * chassis.gripFactor;
			}else{
				localVelocity.x -= localVelocity.x * chassis.sidewaysFriction * Time.fixedDeltaTime * chassis.gripFactor;
			}
			
			float resultingSpeed = localVelocity.magnitude;
			float difference = movingSpeed - resultingSpeed;
			difference *= 1.0f - chassis.velocityLossInCorners;
			float newSpeed = resultingSpeed + difference;
			// Rescales the vector so only the share of speed allowed by velocityLossInCorners is
			// lost to side friction. With velocityLossInCorners 0 the magnitude returns to
			// movingSpeed, so grip only redirects the car; with 1 the full loss stays. Example:
			// movingSpeed 10, resultingSpeed 8, loss 0.25 gives difference 1.5 and newSpeed 9.5.
			// If friction brings resultingSpeed to exactly zero, this divides by zero.
			localVelocity *= newSpeed / resultingSpeed;
			
			//Retrieve forward(?) speed
			if(!input.handbrakeInput){
				localVelocity.z -= localVelocity.z * chassis.forwardFriction * Time.fixedDeltaTime * chassis.gripFactor;
			}else{
				localVelocity.z -= localVelocity.z * chassis.forwardFrictionHandbraking * Time.fixedDeltaTime * chassis.gripFactor;
			}
		
			//Investigation mod: add a hack to make drifting in first person view not so painful
			float baseSpeed = new Vector2(localVelocity.z, localVelocity.x).magnitude;
			if(baseSpeed < 25.0f && input.handbrakeInput){
				// Extra braking while handbraking below 25 units/s grows as the car slows: at
				// baseSpeed 8 the factor is 1 per second, at 4 it is 2. A baseSpeed of zero makes
				// the factor infinite.
				localVelocity.x -= localVelocity.x * (8.0f / baseSpeed) * Time.fixedDeltaTime * chassis.gripFactor;
				localVelocity.z -= localVelocity.z * (8.0f / baseSpeed) * Time.fixedDeltaTime * chassis.gripFactor;
			}
			
			// Below minSpeedToStop the car is snapped to rest horizontally; the local y component
			// is kept so gravity and suspension still act.
			if(baseSpeed < chassis.minSpeedToStop){
				if (!GetComponent<AIPlayer>())
					steering.turnSpeed = Vector3.zero; //"stop" turning the car - unless it's an AI bot.
				localVelocity.x = 0;
				localVelocity.z = 0;
			}
		
			Vector3 resultingVelocity = transform.TransformDirection(localVelocity);
			rigidbody.velocity = resultingVelocity;

			//Calculate the forward velocity of the vehicle
			chassis.forwardVelocity = localVelocity.z;

			//Calculate the acceleration of side velocity
			chassis.sideAccel = localVelocity.x - chassis.sideVelocity;
			// The first grounded step after landing would otherwise read the whole change from the
			// last airborne side velocity as acceleration and keep the car skidding.
			if(!chassis.wasOnGround){
				chassis.sideAccel = 0.0f;
			}
			chassis.sideVelocity = localVelocity.x;
		}else if(input.steeringInput == 0.0f){
			//Automatically keep the car skidding in a straight line if the player is stopped with no input
			chassis.forwardVelocity = Mathf.Abs(chassis.forwardVelocity);
		}
	}
	
	void ApplySkidding(){
		//Detection of skidding start or stop
		Vector3 localVelocity = new Vector3(chassis.sideVelocity, 0.0f, chassis.forwardVelocity);
		// The handbrake starts a skid only above the stop speed and on the ground; otherwise a
		// parked car would flag a skid.
		if(input.handbrakeInput && localVelocity.magnitude > chassis.minSpeedToStop && chassis.onGround){
			chassis.skidding = true;
		}
		
		//Absolute velocity value
		float absSideVel = Mathf.Abs(chassis.sideVelocity);
		
		//Absolute acceleration value
		float absSideAccel = Mathf.Abs(chassis.sideAccel);
		
		if(chassis.skidding){
			// A skid ends when sideways velocity and acceleration are both below their thresholds
			// with the handbrake released, or when the car is slow or airborne. Keep
			// sidewaysVelocityToStopSkid below sidewaysVelocityToSkid so the state does not flip
			// every step.
			if((absSideVel < chassis.sidewaysVelocityToStopSkid
				&& absSideAccel < chassis.sidewaysAccelToStopSkid
				&& !input.handbrakeInput)
				|| localVelocity.magnitude < chassis.minSpeedToStop
				|| !chassis.onGround
			){
				chassis.skidding = false;
			}
		}else{
			if(absSideVel > chassis.sidewaysVelocityToSkid && chassis.onGround){
				chassis.skidding = true;
			}
		}
	}
	
	public void ApplySuspension(){
		//Performance boost - check whether we're too far away or not
		bool tooFar = (Vector3.Distance(camTrans.position, transform.position) > (GameUtils.IsMobile() ? 75 : 200));
		// Distant vehicles return before any state is cleared, so onGround, gripFactor and the
		// wheel values stay as they were last set. Friction, thrust and turning then keep using
		// those values.
		if(tooFar){
			return;
		}
		
		chassis.wasOnGround = chassis.onGround;
		chassis.onGround = false;
		chassis.gripFactor = 0.0f;
		// Starts as a tiny up vector, not zero, so Normalize still gives up when no wheel hits
		// anything.
		chassis.groundNormal = Vector3.up * 0.001f;
		
		const float hoverAbove = 0.1f;
		
		foreach(Wheel wheel in wheels){
			//Raycast from the start of the spring along its axis
			RaycastHit hitInfo;
			// The ray starts hoverAbove higher than the spring so a wheel resting exactly at its
			// start point still registers a hit. The offset is subtracted back out when
			// compression is computed.
			Vector3 startPos = transform.TransformPoint(wheel.localStartPosition) + transform.up * hoverAbove;
			Vector3 direction = -transform.up;
			
			// Only the first hit counts, so a trigger directly below a wheel means no ground is
			// found for that wheel, even if solid ground lies beyond it.
			if(Physics.Raycast(startPos, direction, out hitInfo) && !hitInfo.collider.isTrigger){
				//If the raycast found something set the suspension upwards accordingly
				float compression = hitInfo.distance - hoverAbove;
				if(compression < wheel.suspensionHeight){
					//In single player track perks
					if (GameManager.SP && gameObject == GameManager.SP.GetPlayer())
						GameManager.SP.SendMessage("OnObjectHit", hitInfo.transform, SendMessageOptions.DontRequireReceiver);
					
					chassis.onGround = true;
					wheel.onGround = true;
					
					//Calculate the suspension
					float grip = 1.0f;
					if(hitInfo.transform.name == "Ice"){
						grip = 0.1f;
					}
					// Grip is averaged over all wheels, so with four wheels and only two on
					// ice-named ground gripFactor is 0.55. Airborne wheels add nothing, so partial
					// contact lowers friction.
					chassis.gripFactor += grip / wheels.Length;
					chassis.groundNormal += hitInfo.normal;
					
					
					//The vehicle is back on solid ground, so disable stunting corrections
					stunting.resetMode = false;
					
					//Press is the amount of suspension that gets pushed up
					float suspensionPress = wheel.suspensionHeight - compression;
					
					//Velprop is the velocity propagation value of the suspension
					//i.e. how fast the suspension gets pushed up in Unity units/second
					float suspensionVelProp = (suspensionPress - wheel.prevSuspensionPress) / Time.fixedDeltaTime;
					
					//Press is multiplied by stiffness, and velprop is multiplied by damping
					//to calculate the resulting push back into the chassis
					float suspensionForce = suspensionPress * wheel.suspensionStiffness;
					// The damping term also works on rebound. A negative velocity lowers the push
					// and can turn the total force downward.
					suspensionForce += suspensionVelProp * wheel.suspensionDamping;
					
					//Could add only once since force is additional to overall force
					if (enabled)
						AddForceAtPosition(transform.up * suspensionForce, hitInfo.point);
					
					//Play a suspension thump noise on hard impacts
					if(suspensionVelProp > 20.0f && vehicleSound != null){
						vehicleSound.PlaySuspensionSound();
					}
					//Debug drawing of suspension force
					Debug.DrawRay(startPos, suspensionVelProp * -transform.up, Color.red);
					Debug.DrawRay(startPos, transform.up * suspensionForce * 0.25f, Color.green);
					
					//Set prevSuspensionPress value of the wheel
					wheel.prevSuspensionPress = suspensionPress;
				}else{
					wheel.prevSuspensionPress = 0.0f;
					wheel.onGround = false;
				}
			}else{
				wheel.prevSuspensionPress = 0.0f;
				wheel.onGround = false;
			}
			wheel.UpdateWheel();
		}
		
		//Normalize ground normal
		chassis.groundNormal.Normalize();
	}
	
	void ApplyAngularMomentum(){
		if(chassis.manualAngularMomentum){
			//Apply friction to angular momentum
			//manualAngularMomentum must be enabled for the angular velocity to be changed in the airFric and groundFric
			//It should always be off to allow terrain and other sources to modify the angular velocity though
			float angularFriction = chassis.angularFrictionInAir;
			if(chassis.onGround){angularFriction = chassis.angularFrictionGrounded;}
			chassis.angularVelocity -= chassis.angularVelocity * angularFriction * Time.fixedDeltaTime;
			
			//Rotate the vehicle around its angular velocity
			transform.rotation = transform.rotation * Quaternion.AngleAxis(chassis.angularVelocity.magnitude * Time.fixedDeltaTime, chassis.angularVelocity.normalized);
			rigidbody.freezeRotation = true;
		}else{
			//Apply Unity's own angular momentum dampening - this almost ends up with the same result but fewer features
			rigidbody.angularDrag = chassis.angularFrictionInAir;
			if(chassis.onGround){rigidbody.angularDrag = chassis.angularFrictionGrounded;}
			rigidbody.freezeRotation = false;
		}
	}
	
	void ApplyThrust(){
		//Only when grounded
		if(chassis.onGround){
			//Replacement to accommodate turning
			if(!input.handbrakeInput){
				rigidbody.AddForce(transform.forward * chassis.thrustForce * input.thrustInput, ForceMode.Acceleration);
			}
			
			//Substitute boost phys
			if(input.boostInput){
  				rigidbody.AddForce(transform.forward * chassis.boostForce, ForceMode.Acceleration);
  			}
		}
	}
	
	void ApplyTurning(){
		//Calculate turn speed
		float speedPerc = Mathf.InverseLerp(0.0f, steering.minSpeedForFullSteering, rigidbody.velocity.magnitude);
		
		//The adjusted turn speed according to what's needed for the speed of the vehicle
		float adjustedMaxTurnSpeed = 1.0f;
		
		//The only time we aren't driving backwards is when we're driving forwards.
		float driveDirection = Mathf.Sign(chassis.forwardVelocity);
		
		//If we're grounded (and also not skidding since that's not been implemented properly yet), do a normal turn.
		if(chassis.onGround && !chassis.skidding){
			if(rigidbody.velocity.magnitude > steering.speedToStartReducingMaxTurnSpeed){
				//Take the percentage of the way that this velocity is between the start and end reduction speeds.
				float maxReductionSpeedPerc = Mathf.InverseLerp(steering.speedToStartReducingMaxTurnSpeed, steering.speedForMaximumTurnSpeedReduction, rigidbody.velocity.magnitude);
				
				//This gets the percentage of the full turn speed.
				float fullMaxTurnSpeed = steering.maxTurnSpeedAtFullSpeed / steering.maxTurnSpeed;
				adjustedMaxTurnSpeed = Mathf.Lerp(1.0f, fullMaxTurnSpeed, maxReductionSpeedPerc);
			}
			
			//Now multiply it by both these percentage values to find the adjusted max turn speed multiplier
			float maxTurnSpeed = steering.maxTurnSpeed * speedPerc * adjustedMaxTurnSpeed;
			
			//Also do it for the max acceleration speed
			float maxAccelDelta = steering.turnAccel * adjustedMaxTurnSpeed * speedPerc * Time.fixedDeltaTime;
			
			//this is the target speed, its how fast we want to go
			float targetSpeed = maxTurnSpeed * driveDirection * input.steeringInput;
			
			//the turn speed delta is the difference between the target speed and the current speed. we need to go at that
      		float turnSpeedDelta = targetSpeed - steering.turnSpeed.y;
      		
      		//If the speed of the turn will go over what is the target speed and what is allowed, make it equal to the target
			if(Mathf.Abs(turnSpeedDelta) < maxAccelDelta){
				steering.turnSpeed.y = targetSpeed;
			}else{
			//Else just allow the maximum speed of acceleration to be hit
				steering.turnSpeed.y += Mathf.Sign(turnSpeedDelta) * maxAccelDelta;
			}
		}else{
			if(!chassis.onGround){
				//Vehicle completely disables turn speed per second limiting when in air
				speedPerc = 1.0f;
				
				//Tilt
				if(!stunting.resetMode){
					steering.turnSpeed.x += stunting.griplessTurnAccel * Time.fixedDeltaTime * input.tiltInput;
				}
			}
			
			//Calculate turn speed depending on stunting model
			steering.turnSpeed.y += stunting.griplessTurnAccel * speedPerc * driveDirection * Time.fixedDeltaTime * input.steeringInput;
			// In the air or while skidding, yaw comes from acceleration with friction, so turning
			// keeps momentum instead of snapping to a target.
			steering.turnSpeed.y -= steering.turnSpeed.y * stunting.turnFriction * Time.fixedDeltaTime;
		}
		
		//Turn speed friction exists always
		steering.turnSpeed.x -= steering.turnSpeed.x * stunting.turnFriction * Time.fixedDeltaTime;
		steering.turnSpeed.z -= steering.turnSpeed.z * stunting.turnFriction * Time.fixedDeltaTime;
		
		//Apply turn speed to the vehicle
		transform.Rotate(steering.turnSpeed * Time.fixedDeltaTime);

		//Calculate how much the wheels will turn
		float wheelAccelDelta = (steering.turnAccel * Time.fixedDeltaTime) / steering.maxTurnSpeed;
		float wheelTargetSpeed = input.steeringInput;
		float wheelSpeedDelta = wheelTargetSpeed - steering.wheelTurnAmount;
		if(Mathf.Abs(wheelSpeedDelta) < wheelAccelDelta){
			steering.wheelTurnAmount = wheelTargetSpeed;
		}else{
			steering.wheelTurnAmount += Mathf.Sign(wheelSpeedDelta) * wheelAccelDelta;
		}
	}
	
	void CalculateWheelBase(){
		//Calculate the wheel base
		float minZ = 1000.0f;
		float maxZ = -1000.0f;
		foreach(Wheel wheel in wheels){
			float z = Vector3.Dot(wheel.transform.position - transform.position, transform.forward);
			minZ = Mathf.Min(minZ, z);
			maxZ = Mathf.Max(maxZ, z);
		}
		steering.wheelBase = maxZ - minZ;
	}
	
	void AddForceAtPosition(Vector3 force, Vector3 position){
		if(chassis.manualAngularMomentum){
			//Calculate angular velocity
			Vector3 distanceToPoint = position - rigidbody.worldCenterOfMass;
			
			//First take the cross product of the two vectors to find the perpendicular
			Vector3 perp = Vector3.Cross(distanceToPoint, force);
			
			//Now divide by the moment of inertia of the vehicle to find the angular velocity that it causes
			float radius = collider.bounds.extents.magnitude;
			float moi = 0.4f * rigidbody.mass * (radius * radius);
			Vector3 newAngularVel = perp / moi;
			
			//Convert to local angular velocity
			newAngularVel = transform.InverseTransformDirection(newAngularVel);
			
			//The angular velocity that the vehicle is gaining at that point, is added to the existing angular velocity
			chassis.angularVelocity += newAngularVel;
			
			//Add the force and velocity change
			rigidbody.AddForce(force, ForceMode.Acceleration);
		}else{
			//Make Unity handle it if we're just using its own angular momentum, since it doesn't cause weird stuff, whereas this does
			rigidbody.AddForceAtPosition(force, position, ForceMode.Acceleration);
		}
	}
	
	void UpdateLandingPrediction(){
		//No need to predict if we're grounded or accelerating
		if(input.tiltInput != 0.0f && !stunting.resetMode){
			stunting.inAirSmoothMultiplier = 0.0f;
		}
		if(input.steeringInput != 0.0f && !stunting.onlyTiltCorrection){
			stunting.inAirSmoothMultiplier = 0.0f;
		}
		
		// While grounded or boosting, the trace is re-anchored on the current state each step.
		// Boosting adds thrust the prediction cannot model.
		if(chassis.onGround || input.boostInput){
			stunting.predicted = false;
			stunting.lastPredictedPos = transform.position;
			stunting.lastPredictedVel = rigidbody.velocity;
			
			if(chassis.onGround){
				//Reset normal smoothing value
				stunting.inAirSmoothMultiplier = 0.0f;
				
				//Clear predicted normal
				stunting.predictedNormal = Vector3.zero;
			}
		}else if(!stunting.predicted){
			//Predict where we will be
			Vector3 predictedPos = stunting.lastPredictedPos;
			Vector3 predictedVel = stunting.lastPredictedVel;
			float deltaTime = Time.fixedDeltaTime;
			// Each FixedUpdate extends the trace by predictionFramesPerTrace steps from where the
			// last trace ended. The ground ahead is found piece by piece until a hit sets
			// predicted.
			for(int i=0; i<stunting.predictionFramesPerTrace; i++){
				//Apply forces which are expected to act on the vehicle (we can't factor in thrust because we don't know the input value in advance)
				predictedVel += Vector3.down * chassis.gravity * deltaTime;
				// The order matches ApplyGravity then ApplyFriction, so the path follows the live
				// integration.
				predictedVel -= predictedVel * chassis.airFriction * deltaTime;
				
				//Predict velocity
				Vector3 futurePos = predictedPos + predictedVel * deltaTime;
				
				//Draw a debug line to help visualise it
				Debug.DrawLine(predictedPos, futurePos, Color.red, 3.0f);
				predictedPos = futurePos;
			}
			
			//Now we have a predicted position, set the predicted value to the point where a raycast passes through to ground
			Vector3 direction = predictedPos - stunting.lastPredictedPos;
			Ray ray = new Ray(stunting.lastPredictedPos, direction);
			RaycastHit hitInfo;
			// Skips layers 2 and 8 so the trace does not hit them.
			int layerMask = ~((1<<2) | (1<<8));
			if(Physics.Raycast(ray, out hitInfo, direction.magnitude, layerMask)){
                if (!hitInfo.collider.isTrigger)
                {
                    Debug.DrawRay(hitInfo.point, hitInfo.normal, Color.green, 3.0f);
                    stunting.predictedNormal = hitInfo.normal;
                    stunting.predicted = true;
                }
			}
			
			//Update last predicted values
			stunting.lastPredictedPos = predictedPos;
			stunting.lastPredictedVel = predictedVel;
		}
		
		if(!chassis.onGround){
			//If it's predicted something, rotate to correct position in air
			if(stunting.predictedNormal != Vector3.zero){
				// Eases the multiplier toward 1 exponentially. Example: correctionAccel 2 at 0.02
				// s steps moves it 4% of the remaining gap each step.
				stunting.inAirSmoothMultiplier -= (stunting.inAirSmoothMultiplier - 1.0f) * stunting.correctionAccel * Time.fixedDeltaTime;
				float mult = stunting.inAirSmoothMultiplier;
				// Reset mode corrects ten times harder so a respawned car settles quickly.
				if(stunting.resetMode){mult *= 10.0f;}
				
				if(stunting.onlyTiltCorrection){
					//If we're in tilt correction mode, only calculate tilt correction using RotateAround
					Vector3 cross = Vector3.Cross(transform.up, stunting.predictedNormal);
					// Vector3.Angle returns degrees, so the correction turns faster the more the
					// car is off, and slows as it lines up.
					float angle = Vector3.Angle(transform.up, stunting.predictedNormal);
					float speed = angle * stunting.correctionSpeed * mult * Time.fixedDeltaTime;
					transform.Rotate(cross, speed, Space.World);
				}else{
					//If we're in velocity mode, point in the velocity direction and a bit in the normal direction
					Vector3 cross = Vector3.Cross(rigidbody.velocity, stunting.predictedNormal);
					
					//Check if it's actually a useful cross
					Vector3 horizontalVel = rigidbody.velocity;
					horizontalVel.y = 0.0f;
					// With little horizontal speed the velocity-normal cross is unreliable, so the
					// car's own forward is used instead.
					if(horizontalVel.magnitude < 1.0f){
						cross = Vector3.Cross(transform.forward, stunting.predictedNormal);
					}
					
					//We should currently have a vector who's up is the normal and who's forward is somewhat towards the direction of velocity
					Vector3 ideal = Vector3.Cross(stunting.predictedNormal, cross);
					Quaternion idealLook = Quaternion.LookRotation(ideal, stunting.predictedNormal);
					transform.rotation = Quaternion.Slerp(transform.rotation, idealLook, stunting.correctionSpeed * mult * Time.fixedDeltaTime);
				}
			}
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		
		if(!Application.isPlaying){
			// Outside play mode the Awake offset has not been applied yet, so it is added here to
			// preview where the centre of mass will be.
			Gizmos.DrawSphere(rigidbody.worldCenterOfMass + Vector3.down * chassis.lowerCenterOfMass + Vector3.forward * chassis.adjustCenterOfMassZ, 0.1f);
		}else{
			Gizmos.DrawSphere(rigidbody.worldCenterOfMass, 0.1f);
		}
	}
}
