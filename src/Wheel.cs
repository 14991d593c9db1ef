using UnityEngine;

/// <summary>
/// Drives the wheel visually with suspension offset, spin and steering turn; UpdateWheel is called
/// from outside.
/// </summary>
public class Wheel : MonoBehaviour {
	
	private VehiclePhysics parent;
	
	public float suspensionHeight = 1;        // height of the vehical off the ground
	public float suspensionStiffness = 70;    // stiffness spring force
    public float suspensionDamping = 1;       // dampness of the oscillation of the spring

	public float wheelRadius = .5f;          // radius of wheel as well as the detection for the ground
	public float wheelTurnAngle = 30;        // the maximum angle of the turning wheels
	public float wheelSpinFriction = .5f;       // friction effecting wheels
	public float wheelSpinAccelInAir = 2500;    //  acceleration of the wheel spinning in the air when accelerating
	private float textureOffsetSpeed = .002f;

	[System.NonSerialized]
	public Vector3 localStartPosition = Vector3.zero;  // vehicle's rest position of the wheel

	float suspensionStart;
	public float suspensionGangstaAmount;  //offsets suspensionHeight to make the car bounce
	public float suspensionGangstaSpeed;
	public bool dontGoAboveMaxHeight;
	public Renderer rendererToShiftTextureOffset;
	[System.NonSerialized]
	public float prevSuspensionPress = 0;
	[System.NonSerialized]
	public bool onGround;
	
	Vector3 wheelSpinAxis;  //the axis in which the wheel rotates

	float wheelSpinSpeed;
	float wheelTurn;
	
	float wheelHeightFromBottom = 0;
	float wheelFallingSpeed = 0; //the speed that the wheel is falling

	void Awake() {
        #region initilize suspension/wheels
		
		// The original height is kept because the bouncing effect overwrites suspensionHeight.
		suspensionStart = suspensionHeight;
		
		if (transform.parent.GetComponent<VehiclePhysics>() == false)
			Debug.LogError("Every wheel needs to have a parent with a VehiclePhysics component!");

		parent = transform.parent.GetComponent<VehiclePhysics>();
		localStartPosition = transform.localPosition;
        wheelSpinAxis = transform.InverseTransformDirection(parent.transform.right);

        // At coarse fixed timesteps of 0.04 or more, damping and stiffness are reduced to keep the
        // spring from going unstable.
        if (suspensionDamping > 1f && Time.fixedDeltaTime >= 0.04f)
		{
            suspensionDamping = parent.lowFUTDampOverride;
        }

        if (suspensionDamping > 0.3f && Time.fixedDeltaTime >= 0.06f)
        {
            suspensionDamping = 0.3f;
        }

        if (suspensionStiffness > 20 && Time.fixedDeltaTime >= 0.06f)
        {
            suspensionStiffness = 20;
        }

		#endregion
	}

	Vector3 GetStartPosition() {
		return parent.transform.TransformPoint(localStartPosition);
	}
	
	Vector3 GetUp() {
		return parent.transform.up;
	}
	
	//used for gangsta cars
    public void FixedUpdate()
    {
        if (suspensionGangstaAmount != 0 && suspensionGangstaSpeed != 0)
        {
            // The height moves between suspensionStart and suspensionStart plus
            // suspensionGangstaAmount, because the sine is mapped to 0 to 1.
            suspensionHeight = suspensionStart + (Mathf.Sin(Time.time * suspensionGangstaSpeed) + 1) / 2 * suspensionGangstaAmount;
        }
    }
	
	public void UpdateWheel() {
		//Calculating wheel height and falling speed like there is some sort of spring keeping the wheel on the ground
		float prevDistFromGround = prevSuspensionPress + wheelRadius;
		
		// The wheel snaps up to its contact point at once but falls back under gravity, so it
		// never sinks below the ground point.
		if (prevDistFromGround > wheelHeightFromBottom) {
			wheelHeightFromBottom = prevDistFromGround;
			wheelFallingSpeed = 0;
		}
		else {
			wheelHeightFromBottom -= wheelFallingSpeed * Time.fixedDeltaTime;
			wheelFallingSpeed += parent.chassis.gravity * Time.fixedDeltaTime;
			if (wheelHeightFromBottom < 0) {  //just a precaution, real fix below for max height speed cap
				wheelHeightFromBottom = 0; wheelFallingSpeed = 0;
			}

            if (wheelHeightFromBottom < prevDistFromGround)
            {
                wheelHeightFromBottom = prevDistFromGround; wheelFallingSpeed = 0;
            }
		}

        float currentSuspHeight = suspensionHeight - wheelHeightFromBottom; //calculate the height of the wheel
		if (currentSuspHeight < 0 && dontGoAboveMaxHeight)
			currentSuspHeight = 0;
		
		//move the wheel
		transform.position = GetStartPosition() - GetUp() * currentSuspHeight;
		
		//spin the wheel
		if(onGround) {
			float wheelCircumference = wheelRadius*2*Mathf.PI;
            // Rolling speed is in degrees per second: a radius of 0.5 is about 3.14 circumference,
            // so 10 m/s gives about 1146.
            wheelSpinSpeed = parent.chassis.forwardVelocity / wheelCircumference * 360;
		} else {
			wheelSpinSpeed += wheelSpinAccelInAir * Time.fixedDeltaTime * parent.input.thrustInput;
		}
		
		wheelSpinSpeed -= wheelSpinSpeed * wheelSpinFriction*Time.fixedDeltaTime; // wheel friction slows the wheel down

		if (parent.input.handbrakeInput) // forces wheels to be spinless
			wheelSpinSpeed = 0;

		float impact = wheelSpinSpeed * Time.fixedDeltaTime; //enact the wheel spin perframe
		// Spin is capped at 20 degrees per step to avoid strobing at high speed.
		if (Mathf.Abs(impact) > 20)
			impact = Mathf.Sign(impact) * 20;
		transform.Rotate(wheelSpinAxis,  impact);
		
		float targetWheelTurn = parent.steering.wheelTurnAmount * wheelTurnAngle;//the degree of the wheel turn
        // Only the change in steering since last step is applied, because Rotate adds to the
        // current rotation.
        transform.Rotate(GetUp(), targetWheelTurn - wheelTurn, Space.World);
		wheelTurn = targetWheelTurn;
		
		if (rendererToShiftTextureOffset)
		{
			// Material index 1 must exist on this renderer.
			Vector2 offset = rendererToShiftTextureOffset.materials[1].mainTextureOffset;
			offset.y -= textureOffsetSpeed * wheelSpinSpeed * Time.fixedDeltaTime;
			rendererToShiftTextureOffset.materials[1].mainTextureOffset = offset;
		}
	}
	
	void OnDrawGizmos() {
		if (transform.parent)
		{
			if (!Application.isPlaying)
			{
				Gizmos.DrawRay(transform.position, -transform.parent.up * suspensionHeight);
				Gizmos.DrawWireSphere(transform.position, wheelRadius);
				Gizmos.DrawWireSphere(transform.position - transform.parent.up * (suspensionHeight - wheelRadius), wheelRadius);
			}
			else
			{
				Gizmos.DrawRay(GetStartPosition(), -GetUp() * suspensionHeight);
				Gizmos.DrawWireSphere(transform.position, wheelRadius);
				Gizmos.DrawWireSphere(GetStartPosition() - GetUp() * (suspensionHeight - wheelRadius), wheelRadius);
			}
		}
	}
}
