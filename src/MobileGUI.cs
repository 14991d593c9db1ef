/*
 * Turns raw touches into press and release messages for six on-screen 3D button objects. Start
 * projects each button collider's bounds through the GUI camera into a screen rectangle once.
 * Update tests every touch against those rectangles, sending OnPress true on the first frame a
 * button is covered and OnPress false on the first frame nothing covers it. The pressed flags
 * carry state between frames, and OnDisable clears them so no button stays held.
 */
using UnityEngine;

public class MobileGUI : MonoBehaviour {
	public static MobileGUI SP;
	
	public Camera guiCam;
	public GameObject shootButton;
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject gasButton;
	public GameObject reverseButton;
	public GameObject boostButton;
	
	/// <summary>
	/// Filled only in Start; until then all are zero-sized, and the strict comparisons in
	/// PositionInsideRect reject every touch.
	/// </summary>
	private static Rect buttonShoot = new Rect(0,0,0,0);
	private static Rect buttonLeft = new Rect(0,0,0,0);
	private static Rect buttonRight = new Rect(0,0,0,0);
	private static Rect buttonGas = new Rect(0,0,0,0);
	private static Rect buttonReverse = new Rect(0,0,0,0);
	private static Rect buttonBoost = new Rect(0,0,0,0);
	
	private bool leftPressed;
	private bool rightPressed;
	private bool gasPressed;
	private bool reversePressed;
	private bool boostPressed;
	private bool shootPressed;
	
	void Awake() {
		SP = this;
	}
	
	void Start () {
		buttonLeft = BoundsToScreenRect(guiCam, leftButton.collider.bounds);
		buttonRight = BoundsToScreenRect(guiCam, rightButton.collider.bounds);
		buttonGas = BoundsToScreenRect(guiCam, gasButton.collider.bounds);
		buttonReverse = BoundsToScreenRect(guiCam, reverseButton.collider.bounds);
		buttonBoost = BoundsToScreenRect(guiCam, boostButton.collider.bounds);
		buttonShoot = BoundsToScreenRect(guiCam, shootButton.collider.bounds);
		
		// Rectangles are still computed before disabling; the resulting OnDisable call does
		// nothing on non-mobile platforms.
		if (!GameUtils.IsMobile()) {
			this.enabled = false;	
		}
	}
	
	/// <summary>
	/// Sends release messages so that a button held when input turns off does not stay pressed.
	/// </summary>
	public void OnDisable() {
		if (GameUtils.IsMobile()) {
	       	leftPressed = false;
			rightPressed = false;
			gasPressed = false;
			reversePressed = false;
			boostPressed = false;
			shootPressed = false;
			
			leftButton.SendMessage("OnPress", false);
			rightButton.SendMessage("OnPress", false);
			gasButton.SendMessage("OnPress", false);
			reverseButton.SendMessage("OnPress", false);	
			boostButton.SendMessage("OnPress", false);	
			shootButton.SendMessage("OnPress", false);
		}
    }
	
	void Update () {
		bool pressedLeft = false;
		bool pressedRight = false;
		bool pressedGas = false;
		bool pressedReverse = false;
		bool pressedBoost = false;
		bool pressedShoot = false;
		
		// One touch inside overlapping rectangles presses all of them; two touches on one button
		// press it only once.
		for (int i = 0; i < Input.touches.Length; i++) {
			var t = Input.touches[i];
			
			if (PositionInsideRect(t.position, buttonLeft)) {
				pressedLeft = true;
				
				if (!leftPressed) {
					leftPressed = true;
					leftButton.SendMessage("OnPress", true);
				}
			}
			
			if (PositionInsideRect(t.position, buttonRight)) {
				pressedRight = true;
				
				if (!rightPressed) {
					rightPressed = true;
					rightButton.SendMessage("OnPress", true);
				}
			}
			
			if (PositionInsideRect(t.position, buttonGas)) {
				pressedGas = true;
				
				if (!gasPressed) {
					gasPressed = true;
					gasButton.SendMessage("OnPress", true);
				}
			}
			
			if (PositionInsideRect(t.position, buttonReverse)) {
				pressedReverse = true;
				
				if (!reversePressed) {
					reversePressed = true;
					reverseButton.SendMessage("OnPress", true);
				}
			}
			
			if (PositionInsideRect(t.position, buttonBoost)) {
				pressedBoost = true;
				
				if (!boostPressed) {
					boostPressed = true;
					boostButton.SendMessage("OnPress", true);
				}
			}
			
			if (PositionInsideRect(t.position, buttonShoot)) {
				pressedShoot = true;
				
				if (!shootPressed) {
					shootPressed = true;
					shootButton.SendMessage("OnPress", true);
				}
			}
		}
		
		// Release is sent only on the transition: a finger lifted this frame gives one OnPress
		// false and none after.
		if (leftPressed && !pressedLeft) {
			leftPressed = false;
			leftButton.SendMessage("OnPress", false);
		}
		
		if (rightPressed && !pressedRight) {
			rightPressed = false;
			rightButton.SendMessage("OnPress", false);
		}
		
		if (gasPressed && !pressedGas) {
			gasPressed = false;
			gasButton.SendMessage("OnPress", false);
		}
		
		if (reversePressed && !pressedReverse) {
			reversePressed = false;
			reverseButton.SendMessage("OnPress", false);
		}
		
		if (boostPressed && !pressedBoost) {
			boostPressed = false;
			boostButton.SendMessage("OnPress", false);
		}
		
		if (shootPressed && !pressedShoot) {
			shootPressed = false;
			shootButton.SendMessage("OnPress", false);
		}
	}
	
	static Rect BoundsToScreenRect(Camera cam, Bounds bounds) {
		// Projects the box's opposite corners; screen y grows upward, so bottomLeft gives the Rect
		// origin. E.g. corners at (100,50) and (200,90) give x 100, y 50, width 100, height 40.
		Vector3 topRight = bounds.center + bounds.extents;
		Vector3 bottomLeft = bounds.center - bounds.extents;
		
		// Transform world space for 3D mesh to screen space for 2D GUI
		topRight = cam.WorldToScreenPoint(topRight);
		bottomLeft = cam.WorldToScreenPoint(bottomLeft);
		return new Rect(bottomLeft.x, bottomLeft.y, topRight.x-bottomLeft.x, topRight.y-bottomLeft.y);
	}
	
	bool PositionInsideRect(Vector3 pos, Rect rec) {
		// Strict comparisons mean a touch exactly on an edge counts as outside.
		return (pos.x > rec.xMin && pos.x < rec.xMax && pos.y > rec.yMin && pos.y < rec.yMax);
	}
	
	void OnPress_HornButton() {
		if (GameManager.SP && GameManager.SP.GetPlayer()) {
			GameManager.SP.GetPlayer().GetComponent<VehicleSound>().DoHorn();
		}
	}
}
