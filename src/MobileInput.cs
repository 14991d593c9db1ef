using UnityEngine;

/// <summary>
/// The touch controls' state, read by PlayerController. One sits on each of MobileGUI's driving
/// buttons (left, right, gas, reverse, boost), which MobileGUI presses and releases with
/// OnPress(bool); each writes what its button does into the shared state on SP.
/// </summary>
public class MobileInput : MonoBehaviour
{
	public static MobileInput SP;

	public float forward;
	public float side;
	public bool handbraking;
	public bool useBoost;

	/// <summary>
	/// This button's part: "left", "right", "gas", "reverse" (the handbrake, which PlayerController
	/// turns into reverse at a standstill) or "boost".
	/// </summary>
	public string button = "";

	bool pressed;

	void Awake()
	{
		// Every button writes into the same instance: the first one awake serves them all. GameGUI
		// hides the buttons on desktop, so one without a part also sits on an always active object.
		if (SP == null)
			SP = this;
	}

	void OnPress(bool isDown)
	{
		// MobileGUI.OnDisable releases buttons that were never pressed.
		if (isDown == pressed)
			return;
		pressed = isDown;

		float change = isDown ? 1 : -1;
		switch (button)
		{
		case "left": SP.side -= change; break;
		case "right": SP.side += change; break;
		case "gas": SP.forward += change; break;
		case "reverse": SP.handbraking = isDown; break;
		case "boost": SP.useBoost = isDown; break;
		}
	}
}
