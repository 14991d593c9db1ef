/*
 * Start point that sets up and runs the dealer race and keeps its per-level progress in
 * PlayerPrefs. Start waits for player data, then either removes the whole setup or spawns the
 * level's dealer car, strips its player components and gives it a ShadyDealer and a NavMeshAgent.
 * Entering the trigger opens a popup whose choice reaches ShadyButtonClicked; StartRace
 * disconnects from Photon, shows the route, respawns the player beside the car and counts down
 * before ShadyDealer.Go. RaceFinished reconnects and either unlocks the car or may charge the
 * player and respawns the dealer.
 */
using UnityEngine;
using System.Collections;

public class ShadyDealerStart : MonoBehaviour {

    /// <summary>
    /// Finish triggers: element 0 is the one activated and used to aim the start, while the dealer
    /// drives to a random element.
    /// </summary>
    public ShadyDealerEnd[] nextCheckpoint;

    public static bool nowRacing;

    Transform shadyTransform;
    /// <summary>
    /// True only during the SpawnVehicle call in SetupShady.
    /// </summary>
    public static bool spawningShadyDealerCar;
    /// <summary>
    /// Set from the loaded scene index in Awake; -1 on any other scene.
    /// </summary>
    int carID = -1;

	public static ShadyDealerStart SP = null;

    void Awake()
    {
		SP = this;
		if (Application.loadedLevel == 3) { carID = 25; }
		else if(Application.loadedLevel == 4) { carID = 26; }
		else if(Application.loadedLevel == 5) { carID = 27; }
		else if(Application.loadedLevel == 6) { carID = 28; }
    }

    public void ShadyButtonClicked(bool wantIAP)
    {
        Debug.Log("ShadyButtonClicked wantIAP=" + wantIAP);
        if (wantIAP == true)
        {
			// StartRace runs right after BuyPack, and ResetTimeScale then holds the game paused
			// for five real seconds.
			M2HIAP.BuyPack(13);
            StartRace();
            StartCoroutine(ResetTimeScale());
        }
        else
        {
            StartRace();
        }
    }

    /// <summary>
    /// Uses realtimeSinceStartup because scaled time stops while timeScale is 0; yield return 0
    /// waits one frame.
    /// </summary>
    IEnumerator ResetTimeScale()
    {
        Time.timeScale = 0f;
        float realtime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < realtime + 5f)
        {
            yield return 0;
        }
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Returns the scene to its idle state: finish hidden, start plane shown, route renderers off
    /// and nowRacing cleared.
    /// </summary>
    void CleanupEvent()
    {
        nextCheckpoint[0].gameObject.SetActive(false);
        nowRacing = false;
        transform.Find("Plane").gameObject.SetActive(true);
        EventGUI.SP.SetEventText(string.Empty);

        foreach (Renderer r in transform.parent.Find("path").GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
    }

    void Start()
    {
        CleanupEvent();
        StartCoroutine(SetupShady());
    }

    IEnumerator SetupShady()
    {
		// Polls each frame until saved player info is loaded, since the car's unlock state comes
		// from it.
		while (!PlayerManager.SP.hasLoadedInfo)
		{
			yield return 0;
		}
		// The setup is removed on web builds, when the car is already purchasable, or on any
		// platform other than mobile, macOS standalone or Steam.
		if (GameUtils.IsWeb() || PlayerManager.SP.cars[carID].canBePurchased == true || (GameUtils.IsMobile() == false && Application.platform != RuntimePlatform.OSXPlayer && !GameUtils.IsSteam()))
		{
            Destroy(transform.parent.gameObject);
            yield break;
        }

        spawningShadyDealerCar = true;
        GameObject go = GameUtils.SpawnVehicle(carID, transform);
        spawningShadyDealerCar = false;
        // Cleared here; ShadyDealer.Awake, run by AddComponent below, then tags the car AI for the
        // finish trigger.
        go.tag = string.Empty;
        Transform tr = shadyTransform = go.transform;
        // Player control, sound, network sync, stunts and stat modifiers go and physics is
        // disabled, so only the agent moves the car; ShadyDealer.Awake also makes its rigidbody
        // kinematic.
        Destroy(tr.GetComponent<PlayerController>());
        Destroy(tr.GetComponent<VehicleSound>());
        Destroy(tr.GetComponent<NetworkRigidbody>());
        Destroy(tr.GetComponent<VehicleStunting>());
        Destroy(tr.GetComponent<VehicleStatsModifier>());
        tr.GetComponent<VehiclePhysics>().enabled = false;

        go.AddComponent<ShadyDealer>();

        // Parented to this start so SetInitialPosRot can zero its local position and ShadyDealer
        // finds the agent under its parent.
        tr.parent = transform;

        NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
        agent.speed = 55;
        agent.acceleration = 40;
        agent.radius = 1f;
        agent.angularSpeed = 120;
        agent.baseOffset = 0.4f;
        SetInitialPosRot();
    }

    void SetInitialPosRot()
    {
        shadyTransform.localPosition = Vector3.zero;
        Transform firstCheckpoint = nextCheckpoint[0].transform;
        // Only the height difference is kept, so the start turns level: car at (0,1,0) and
        // checkpoint at (10,5,20) give diff (0,4,0) and target (10,1,20).
        Vector3 diff = firstCheckpoint.position - shadyTransform.position;
        diff.x = diff.z = 0f;
        transform.LookAt(firstCheckpoint.position - diff);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        if (GetComponent<BoxCollider>())
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // Ignored while a race runs; the popup opens one frame later.
        if (!nowRacing && collider.gameObject == GameManager.SP.GetPlayer())
        {
            StartCoroutine(DelayOpenShadyPopup());
        }
    }

    IEnumerator DelayOpenShadyPopup()
    {
        yield return 0;
        GameGUI.SP.SetShadyDealerPopup(true);
    }

    public void StartRace()
    {
        // Any running event is stopped and Photon disconnected, so the race runs offline until
        // RaceFinished reconnects.
        EventManager.SP.ForceEventStop();

        nowRacing = true;
        SetInitialPosRot();
        nextCheckpoint[0].gameObject.SetActive(true);
        transform.Find("Plane").gameObject.SetActive(false);

        foreach (Renderer r in transform.parent.Find("path").GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }

        PhotonNetwork.Disconnect();

        EventGUI.SP.SetEventAnnouncement(string.Empty, -1f);
        EventGUI.SP.SetEventText(Language.Get("SHADY_EVENT_TEXT", "Game"));
        // The player is placed just left of the start in its local space, facing the same way as
        // the dealer.
        EventManager.SP.RespawnVehicleRace(transform.TransformPoint(new Vector3(-0.4f, 0, 0)), ShadyDealer.SP.transform.rotation);
        StartCoroutine(StartCountdown());
    }

    IEnumerator StartCountdown()
    {
        // Shows 3, 2, 1 a second apart, then clears the text, gives the player control and sends
        // the dealer off.
        int i = 3;
        while (i > 0)
        {
            EventGUI.SP.SetEventAnnouncement(i + string.Empty, -1f);
            yield return new WaitForSeconds(1f);
            --i;
        }
        EventGUI.SP.SetEventAnnouncement(string.Empty, -1f);
        GameManager.SP.GetPlayer().GetComponent<PlayerController>().AllowControl();

        ShadyDealer.SP.Go(nextCheckpoint[Random.Range(0, nextCheckpoint.Length)].transform.position);
    }

    public void RaceFinished(bool playerWon)
    {
        CleanupEvent();
        GameUtils.PUNConnect();
        if (playerWon)
        {
            AudioManager.SP.PlaySound("eventwon");
            GUIUtils.SP.ShowPopup(Language.Get("SHADY_WON_TITLE", "Game"), Language.Get("SHADY_WON_TEXT", "Game"), Language.Get("CONTINUE", "Game"));
            UnlockSpecialCar();
            Destroy(transform.parent.gameObject);
        }
        else
        {
            AudioManager.SP.PlaySound("event-done");

            // Stored per level; it feeds the willWin roll in ShadyDealer.Awake.
            lostShadyDealer++;

            // A loss costs 1000 only when the player holds at least that much; otherwise nothing
            // is taken.
            if (PlayerManager.SP.GetCash() >= 1000)
            {
                PlayerManager.SP.GiveCash(-1000);
            }
            GUIUtils.SP.ShowPopup(Language.Get("SHADY_LOST_TITLE", "Game"), Language.Get("SHADY_LOST_TEXT", "Game"), Language.Get("CONTINUE", "Game"));

            // The old car goes, taking its ShadyGraphics with it via OnDestroy, and SetupShady
            // spawns a fresh one for the next try.
            Destroy(shadyTransform.gameObject);
            StartCoroutine(SetupShady());
        }
    }

	public static int lostShadyDealer
	{
		get
		{
			// Keyed by scene index, so each level keeps its own count.
			return PlayerPrefs.GetInt("LoseShady" + Application.loadedLevel, 0);
		}
		set
		{
			PlayerPrefs.SetInt("LoseShady" + Application.loadedLevel, value);
		}
	}

	public static bool shouldWinShadyDealer
	{
		get
		{
			// On Steam builds this is always true and the stored value is ignored.
			if (GameUtils.IsSteam())
				return true;
			return PlayerPrefs.GetInt("ShouldWinShady" + Application.loadedLevel, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("ShouldWinShady" + Application.loadedLevel, value ? 1 : 0);
		}
	}

    void UnlockSpecialCar()
    {
        CarInfo info = PlayerManager.SP.cars[carID];
        info.canBePurchased = true;
		info.wasJustUnlocked = true;

        PlayerManager.SP.SaveInfo();

		// Only logs when the car's unlock type is not the dealer type; the unlock has already been
		// saved by then.
		if (info.specialUnlockType != CarSpecialUnlockType.shadydealer)
		{
			Debug.LogError("ERROR NOT UNLOCKING SHADYDEALERCAR");
		}

		//Show feedback about unlocking:
		string text = Language.Get("CAR_UNLOCKED", "Game") + " ";
        // The trailing comma and space added here are cut off by the next line.
        text += "[39ea21]" + GameUtils.GetVehicleName(carID) + ", ";
        text = text.Remove(text.Length - 2);
        EventGUI.SP.ShowFeedback(text, Color.white, 5f);

        GameGUI.SP.ShowGarageButton(1);
	}
}
