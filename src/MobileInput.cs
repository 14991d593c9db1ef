using UnityEngine;

/// <summary>
/// The touch controls' state, read by PlayerController.
/// </summary>
public class MobileInput : MonoBehaviour
{
	public static MobileInput SP;

	public float forward;
	public float side;
	public bool handbraking;
	public bool useBoost;

	void Awake()
	{
		SP = this;
	}

	// SKELETON: nothing in src sets these; the touch buttons' OnPress(bool) (MobileGUI) is meant to.
}
