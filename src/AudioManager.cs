using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's named sounds. One AudioManager, on a GameObject of its own, lives through
/// scene loads (a later scene's copy steps aside), and it follows the loads for
/// GameUtils.lastLevelLoaded.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager SP;

	/// <summary>
	/// The sound clips, found by name.
	/// </summary>
	public AudioClip[] clips;

	/// <summary>
	/// Blank clips standing in for names that clips lacks.
	/// </summary>
	Dictionary<string, AudioClip> blankClips = new Dictionary<string, AudioClip>();

	void Awake()
	{
		if (SP != null && SP != this)
		{
			Destroy(this);
			return;
		}
		SP = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The garages (2, 7) return to the last other scene loaded; the splash is never returned to.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (level > 0 && level != 2 && level != 7)
		{
			GameUtils.lastLevelLoaded = level;
		}
	}

	/// <summary>
	/// Plays the named clip on a new AudioSource (parented to parent when given) and returns it;
	/// destroying its GameObject stops it. Every caller passes autoDestroy = true: the source goes
	/// when the clip ends, a loop never. A loop is music (the event loops) and plays only with music
	/// on; the rest are sound effects and play only with SFX on. A silent source is still returned.
	/// </summary>
	public AudioSource PlaySound(string clip, Transform parent = null, bool loop = false, float volume = 1f, bool autoDestroy = true, float pitch = 1f)
	{
		GameObject go = new GameObject("Sound " + clip);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = GetClip(clip);
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;

		bool enabledByOptions = PlayerManager.SP == null || (loop ? PlayerManager.SP.enableMusic : PlayerManager.SP.enableSFX);
		if (enabledByOptions)
		{
			source.Play();
		}
		if (autoDestroy && !loop)
		{
			Destroy(go, source.clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));
		}
		return source;
	}

	AudioClip GetClip(string clipName)
	{
		foreach (AudioClip c in clips)
		{
			if (c != null && c.name == clipName)
			{
				return c;
			}
		}
		AudioClip blank;
		if (!blankClips.TryGetValue(clipName, out blank))
		{
			blank = new AudioClip();
			blank.name = clipName;
			blankClips[clipName] = blank;
		}
		return blank;
	}
}
