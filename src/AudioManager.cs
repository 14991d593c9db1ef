using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public static AudioManager SP;

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// Plays the named clip on a new AudioSource (parented to parent when given) and returns it;
	/// destroying its GameObject stops it. Every caller passes autoDestroy = true.
	/// </summary>
	public AudioSource PlaySound(string clip, Transform parent = null, bool loop = false, float volume = 1f, bool autoDestroy = true, float pitch = 1f)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
