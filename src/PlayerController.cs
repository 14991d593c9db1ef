using UnityEngine;

/// <summary>
/// Turns local keyboard, gamepad and touch input into VehicleInput each physics step. It also runs
/// the boost meter and respawns a vehicle that is rocking in place.
/// </summary>
public class PlayerController : Photon.MonoBehaviour {

	private VehiclePhysics player; // Cache components once at the beginning

	private bool inControl; // IF there's a racecam anim or something - control can't be taken in until the cam is switched to follow the vehicle

	private bool canTilt;//When flying in the air, removes force from cases there's no input

	[System.NonSerialized] public bool disableBoost;
	[System.NonSerialized] public float boostLeft = 100;//Amount of boost the player has
	[System.NonSerialized] public float maxBoost = 100;//Max amount of boost player can have
	
	private float boostNotUsedTime; //Since using boost was last time
	float boostRefillRate = 0.3f; //Percentage of max boost restored every physics step

	private float resetCounter;
	private float maxVelocityThisSecond;
	private float forwardInputThisSecond;
	private float backwardInputThisSecond;

	public bool isAI;

	void Awake(){
		player = gameObject.GetComponent<VehiclePhysics>();

		inControl = false;

		if(GameUtils.IsMobile() && !GameUtils.IsLowEndDevice() && GameUtils.AreWeInGame ()){
			//Create shadow blob below the player
			if((GameUtils.IsLocalPlayer(photonView,false) || Application.platform != RuntimePlatform.Android)){
				GameObject newBlobShadow = (GameObject) Instantiate(Resources.Load("BlobShadow"));
				newBlobShadow.GetComponent<BlobShadow>().targetParent = transform;
			}
		}
	}

	// Use this for initialization
	void Start () {
		if(!GameUtils.IsLocalPlayer(photonView, false)){
			GameObject textObj = (GameObject) Instantiate(Resources.Load("PlayerNameText"));
			
			AIPlayer ai = photonView.gameObject.GetComponent<AIPlayer>();
			if((ai)){
				textObj.GetComponentInChildren<UILabel>().text = GameManager.SP.GetName(ai.player);
			}else{
				textObj.GetComponentInChildren<UILabel>().text = GameManager.SP.GetName(photonView.owner);
			}
			textObj.transform.parent = GameGUI.SP.playerNamesContainer.transform;
			textObj.transform.localPosition = Vector3.zero;
			textObj.transform.localRotation = Quaternion.identity;
			
			if(!photonView.gameObject.GetComponent<AIPlayer>()){
				textObj.GetComponent<PlayerNameTextFollow>().SetTarget (transform,photonView.owner);
			}else{
				textObj.GetComponent<PlayerNameTextFollow>().SetTarget (transform,ai.player);
			}
		}
	}
	
	void FixedUpdate () {
		if(GameUtils.IsLocalPlayer(photonView, false)){
			// With the menu open, all input is neutral with the handbrake held. The early return
			// also skips boost refill and the stuck check for those steps.
			if(GameGUI.showingMenu){
				player.input.thrustInput = 0;
				player.input.steeringInput = 0;
				player.input.handbrakeInput = true;
				player.input.boostInput = false;
				return;
			}


			//If boosting button pressed
			bool isPressingBoostButton = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftApple) 
				|| Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.RightApple)
					|| Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)
						|| Input.GetButton("Speedboost")
						|| Input.GetAxis("Speedboost") > 0
						|| MobileInput.SP.useBoost;

			if(inControl)
			{
				bool handbrakeState = Input.GetAxis("Handbrake") > 0;
				bool movingBackwards=false;
				// A held handbrake axis below 0.5 forward speed reverses instead of braking.
				if(handbrakeState && player.chassis.forwardVelocity < 0.5f)
				{
					handbrakeState = false;
					movingBackwards = true;
				}

				float steering = Input.GetAxisRaw ("Horizontal");
				float throttle = Input.GetAxisRaw ("Vertical");
				if (Input.GetJoystickNames ().Length>0) {
					throttle = Mathf.Max(throttle, Input.GetAxis("JoystickVertical"));
					// When a joystick is connected, holding boost also forces full throttle.
					if(isPressingBoostButton) throttle = 1f;
				
				}
				//Input from keyboard, gamepad, iOS input and touch screen gestures
				player.input.thrustInput = Mathf.Clamp(throttle + MobileInput.SP.forward
						+ (Input.GetKey(KeyCode.JoystickButton9) ? 1:0) //joystick button 9 Forward
						- (Input.GetKey(KeyCode.JoystickButton8) ? 1:0) //joystick button 8 Backwards
						+ (movingBackwards?-1:0) //handbrake while slow to reverse
						,-1,1);
				player.input.steeringInput = steering + MobileInput.SP.side;

				player.input.handbrakeInput = Input.GetButton ("Handbrake") 
									|| Input.GetKey(KeyCode.Space) //Handbrake via touch screen or space key
									|| (MobileInput.SP.handbraking) 
									|| handbrakeState;
				// Touch handbrake at a near standstill on the ground reverses: thrust becomes -1
				// and the handbrake is released.
				if(MobileInput.SP.handbraking && player.chassis.forwardVelocity <= 0.1f && player.chassis.onGround) {
					player.input.thrustInput = -1f;
					player.input.handbrakeInput = false;
				}

				if(!player.chassis.onGround){
					// In the air, tilt turns on once thrust is zero or opposes the direction of
					// travel. It then stays on until the vehicle lands. Mathf.Sign(0) is 1, so a
					// forward velocity of zero counts as forwards.
					if(Mathf.Sign(player.chassis.forwardVelocity) != Mathf.Sign(player.input.thrustInput) || player.input.thrustInput==0)
						canTilt  = true;

					if(canTilt)
						player.input.tiltInput = Input.GetAxisRaw ("Vertical")+ -MobileInput.SP.forward;
				}
				else{
					canTilt = false;
					player.input.tiltInput = 0;
				}
				
				if(Input.GetKey(KeyCode.Return) || Input.GetButton ("Horn"))
					EventManager.SP.SkipEvent();
				
				// Boost drains 0.5 per physics step, so a full 100 lasts 200 steps.
				if( isPressingBoostButton && boostLeft > 0 && !disableBoost) {
					boostLeft -= 0.5f;
					if(boostLeft <0){
						boostLeft = 0;
					}
		
					boostNotUsedTime = 0;
					player.input.boostInput = true;
				}else{
					player.input.boostInput = false;
				}
				
				//Player has disabled boost (shield/magnet)
				if(disableBoost){
					boostLeft = 0;
				}
			}


			// Refill also runs while control is removed, even with the boost button held.
			if(!isPressingBoostButton || !inControl) {
				boostNotUsedTime += Time.fixedDeltaTime;
				
				// Refill waits 0.1 s after boost stops. Each step then adds boostRefillRate
				// percent of maxBoost, so 0.3 * 100 * 0.01 = 0.3.
				if (boostNotUsedTime > 0.1f) {
					boostLeft += boostRefillRate * maxBoost*0.01f;
				}
			}

			//Clamp max
			boostLeft = Mathf.Clamp(boostLeft, 0, maxBoost);			
			
			GameGUI.SP.SetBoostBar((boostLeft / maxBoost));

			//Reset car if it's stuck
			resetCounter += Time.fixedDeltaTime;
			if(rigidbody.velocity.magnitude > maxVelocityThisSecond){
				maxVelocityThisSecond = rigidbody.velocity.magnitude;
			}
			if(player.input.thrustInput > 0.5f){
				forwardInputThisSecond += Time.fixedDeltaTime;
			}
			if(player.input.thrustInput < -0.5f){
				backwardInputThisSecond += Time.fixedDeltaTime;
			}
			// Checked in 3 s windows. Subtracting instead of zeroing keeps the overshoot for the
			// next window. Respawn needs top speed under 4, forward and backward each held over
			// 0.5 s, and more than 1.5 s combined.
			if(resetCounter >= 3f){ //Reset counter threshold, reset to where we came from before
				resetCounter -= 3f;
				if(maxVelocityThisSecond < 4 && forwardInputThisSecond > 0.5f
					&& backwardInputThisSecond > 0.5f && (forwardInputThisSecond+backwardInputThisSecond) > 1.5f){
					GameManager.SP.Rerespawnvehicle(null);
				}
				maxVelocityThisSecond=0;
				forwardInputThisSecond=0;
				backwardInputThisSecond=0;
			}
		}
	}

	public void AllowControl()
	{
		inControl = true;
	}

	/// <summary>
	/// Leaves the handbrake on and every other input neutral.
	/// </summary>
	public void RemoveControl()
	{
		inControl = false;
		player.input.thrustInput = 0;
		player.input.steeringInput = 0;
		player.input.boostInput = false;
		player.input.handbrakeInput = true;
		player.input.tiltInput = 0;
	}

	public bool HasControl()
	{
		return inControl;
	}
}
