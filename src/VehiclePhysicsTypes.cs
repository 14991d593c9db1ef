using UnityEngine;
using System;

/// <summary>
/// Written each physics step by PlayerController and read by VehicleGraphics to sync the boost
/// effect.
/// </summary>
[Serializable]
public class VehicleInput {
	public float thrustInput;//How much the player/AI wants to go forward/backwards (analog controls clamped to -1..1)
	public float steeringInput; //How much the car wants to turn (-1..1)
	public float tiltInput; //While in the air, player can tilt the car on the forward axis (and back) to fix itself etc
	public bool boostInput; //Speed boost (increases friction)
	public bool handbrakeInput; //Handbrake - car is slow to accelerate/deaccelerate, but its very grippy, hard to turn around
}

/// <summary>
/// Tunable settings plus runtime state. NonSerialized fields are not saved with the object and
/// start at their initializers.
/// </summary>
[Serializable]
public class Chassis {
	public float adjustCenterOfMassZ; //Backwards from 0 is front (- increasing), forwards from 0 (+ increasing)
	
	/// <summary>
	/// VehicleGraphics tilts the model only when both this and wasOnGround are true.
	/// </summary>
	[NonSerialized] public bool onGround; //Is on ground
	[NonSerialized] public bool wasOnGround; //Was on ground on last update
	
	public float gravity = 20; //How much artificial gravity we have
	[NonSerialized] public float gripFactor; //How much grip while on ground
	
	public float thrustForce = 20; //How much force is exerted onto downward slope with maximum grip
	public float boostForce = 10; //Maximum boost power
	
	public float airFriction = 0.2f; //friction in air
	public float sidewaysFriction = 4; //How much grip the car tires have sideways
	public float forwardFriction = 0.15f; //How much the car loses speed while not accelerating or braking
	public float velocityLossInCorners = 0.25f; //How much velocity we lose on countersteering
	public float sidewaysVelocityToSkid = 15; //How much sideways velocity we should reach
	public float sidewaysVelocityToStopSkid = 5; //For how much more are we going to slow down the sideways velocity so we can stop the skidding
	public float sidewaysAccelToStopSkid = 0.75f; //In order to stop skid, we have to be not turning
	public float sidewaysFrictionSkidding = 2; //How much grip the tires have while skidding
	public float forwardFrictionHandbraking = 0.75f; //How much force is lost while hand braking
	public float minSpeedToStop = 0.1f; //How much speed we consider constant (when car is moving, it still does constant micro-friction)
	
	/// <summary>
	/// The skid effect shows only while this and onGround are both true.
	/// </summary>
	[NonSerialized] public bool skidding; //Skidding, needed for sparks and to not turn the car manually
	
	//Apply while flying
	public float lowerCenterOfMass = 1; //Lower the center of mass in order to not have tanks flip on their side while in the air (this way stunting was too hard)
	public bool manualAngularMomentum = true; //When flying, we need a different angular friction - we have to manually control it thus
	public float angularFrictionGrounded = 5; //How much angular friction is applied while on ground - no movement, just turning
	public float angularFrictionInAir = 0.5f; //How much angular friction is applied while in the air - no movement, only turning
	[NonSerialized] public Vector3 angularVelocity = Vector3.zero; //We keep track of the angular velocity when using manual control
	
	/// <summary>
	/// PlayerController turns the handbrake into reverse below 0.5, and touch handbrake into
	/// reverse at 0.1 or less on the ground.
	/// </summary>
	[NonSerialized] public float forwardVelocity; //How fast are we going forward (0) (- backwards, + forwards)?
	[NonSerialized] public float sideVelocity; //How fast are we going sideways (0) (- left, + right)
	[NonSerialized] public float sideAccel; //How fast the sideways velocity changes
	
	[NonSerialized] public bool wasSkidding = true;//Discrepency between previous skidding and now, signals future angular velocity adjustments
	
	[NonSerialized] public Vector3 groundNormal = Vector3.zero; //When turning while on ground, we need to keep track of our previous frame's ground normal (as soon as we're in the air, it becomes zero)
}

/// <summary>
/// Tunable steering settings plus runtime turn state that is not saved.
/// </summary>
[Serializable]
public class Steering {
	[NonSerialized] public float wheelBase; //Distance between front and rear wheels
	[NonSerialized] public float wheelTurnAmount; //How much wheels turn compared to actual steering - proper airplane steering (front wheels turn to the opposite direction that we're turning)
	public float turnAccel = 350; //How fast we reach maximum turn speed
	public float maxTurnSpeed = 100; //At maximum speed we can reach maximum turning
	public float minSpeedForFullSteering = 20; //Minimum speed to reach maximum steering
	public float speedToStartReducingMaxTurnSpeed = 30; //Different turning at different speeds - maximum turning - so its easier to control (steering doesn't increase with speed)
	public float speedForMaximumTurnSpeedReduction = 80; //After this speed we cant turn any more
	public float maxTurnSpeedAtFullSpeed = 50; //Max turning speed reached at end
	[NonSerialized] public Vector3 turnSpeed = Vector3.zero; //How fast the car is turning
}

/// <summary>
/// Tunable air and landing-correction settings plus runtime prediction state that is not saved.
/// </summary>
[Serializable]
public class Stunting {
	public float griplessTurnAccel = 250; //How much we can turn if we have NO grip at all - in the air
	public float turnFriction = 1.5f; //How fast angular motion decays (if no turning is left)
	[NonSerialized] public float inAirSmoothMultiplier; //Use an additional multiplier while in the air
	
	public int predictionFramesPerTrace = 20; //How many frames are predicted per trace
	public float correctionSpeed = 1; //How fast we're correcting (if 0, no correction)
	public float correctionAccel = 1; //How fast we reach maximum correction
	[NonSerialized] public Vector3 predictedNormal = Vector3.zero;//Predicted normal, for correction
	[NonSerialized] public bool predicted = false; //If we have predicted the ground normal
	public bool onlyTiltCorrection = true; //Tank always lands on its wheels etc (while the player controls left/right movement) - in rally the rotation lands parallel to the ground
	
	//Remember where we were last 2 frames
	[NonSerialized] public Vector3 lastPredictedPos = Vector3.zero;
	[NonSerialized] public Vector3 lastPredictedVel = Vector3.zero;
	
	[NonSerialized] public bool resetMode;
}
