// Stand-in for Steamworks.NET's SteamManager example script: the one persistent behaviour that starts the Steam API and runs its callbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager s_instance;
	[System.NonSerialized] bool m_bInitialized;

	/// <summary>The live SteamManager; the first access without one makes it on a new GameObject.</summary>
	static SteamManager Instance
	{
		get
		{
			if (s_instance == null) s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
			return s_instance;
		}
	}

	/// <summary>False when SteamAPI.Init failed, as it does without the Steam client.</summary>
	public static bool Initialized
	{
		get { return Instance.m_bInitialized; }
	}

	void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(this);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized)
			Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed: the Steam client is not running.");
	}

	void OnDestroy()
	{
		if (s_instance != this) return;
		s_instance = null;
		if (m_bInitialized) SteamAPI.Shutdown();
	}

	void Update()
	{
		if (m_bInitialized) SteamAPI.RunCallbacks();
	}
}
