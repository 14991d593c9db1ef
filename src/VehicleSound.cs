using UnityEngine;

/// <summary>
/// A vehicle's sounds on its own AudioSource: the looping engine (its clip, on the prefab), whose
/// pitch follows the speed, plus the horn and the suspension thump. Silent while sound effects are
/// off.
/// </summary>
public class VehicleSound : MonoBehaviour
{
	public AudioClip hornSound;
	public AudioClip suspensionSound;
	public float idlePitch = 0.6f;
	public float topPitch = 2f;
	public float topSpeed = 60; //Speed at which the engine reaches topPitch

	float lastSuspensionSound = -1;

	void Update()
	{
		audio.mute = !PlayerManager.SP.enableSFX;
		audio.pitch = Mathf.Lerp(idlePitch, topPitch, rigidbody.velocity.magnitude / topSpeed);
	}

	/// <summary>
	/// The touch screen's horn button (MobileGUI); counts towards the lifetime horn stat.
	/// </summary>
	public void DoHorn()
	{
		PlayerManager.SP.totalHorns++;
		if (PlayerManager.SP.enableSFX)
			audio.PlayOneShot(hornSound);
	}

	/// <summary>
	/// A hard suspension hit (VehiclePhysics asks per wheel, so a landing on all wheels thumps once).
	/// </summary>
	public void PlaySuspensionSound()
	{
		if (Time.time < lastSuspensionSound + 0.25f)
			return;
		lastSuspensionSound = Time.time;
		if (PlayerManager.SP.enableSFX)
			audio.PlayOneShot(suspensionSound);
	}
}
