using UnityEngine;

/// <summary>
/// A vehicle's sounds on its own AudioSource: the horn and the suspension thump. Silent while sound
/// effects are off.
/// </summary>
public class VehicleSound : MonoBehaviour
{
	public AudioClip hornSound;
	public AudioClip suspensionSound;

	float lastSuspensionSound = -1;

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
