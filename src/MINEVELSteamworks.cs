/*
 * Connects the game to Steam: Start checks that Steam is initialized (otherwise it schedules a
 * quit), requests the "Player XP" leaderboard handle and stats, and requests an auth ticket that
 * later becomes the hex string steamHexUTF. A Steam lobby mirrors the current Photon room, with
 * the room name stored under the "room" key. Joining a room creates the lobby and leaving the room
 * leaves it. A friend's lobby join request is turned back into a Photon JoinRoom from the main
 * menu scene (level 1), switching scenes first if needed. The static helpers store values as key +
 * ".dat" files in Steam Remote Storage and unlock achievements, all through the SP instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Steamworks;
using UnityEngine;

public class MINEVELSteamworks : Photon.MonoBehaviour
{
    // Steam app id of the game (placeholder)
    private const ulong SteamAppId = 0ul;

    /// <summary>
    /// Set only in Start once Steam is initialized; the static Set helpers call through it, so
    /// Start must have succeeded first.
    /// </summary>
    public static MINEVELSteamworks SP;
    /// <summary>
    /// Lowercase hex of the auth ticket bytes; stays empty until OnGetAuthSessionTicketResponse
    /// runs.
    /// </summary>
    public string steamHexUTF = string.Empty;
    private string status;

    private string achievementStatus;

    /// <summary>
    /// Steam lobby tied to the current Photon room; id 0 means none. Set by OnLobbyCreated and both
    /// OnLobbyEnter overloads, and reset to 0 on leave.
    /// </summary>
    public CSteamID lobby = new CSteamID(0);

    private string steamIDcache = string.Empty;

    /// <summary>
    /// Stays 0 until OnLeaderboardFindResult finds the board; UploadPersonalXPToLeaderboard refuses
    /// to upload while it is 0.
    /// </summary>
    private SteamLeaderboard_t m_SteamLeaderboard = new SteamLeaderboard_t(0);

    /// <summary>
    /// Callbacks fire for any matching Steam event, while CallResults fire only for the API call
    /// later bound to them with Set. All are created in OnEnable.
    /// </summary>
    private CallResult<LeaderboardFindResult_t> LeaderboardFindResult;
    protected Callback<LobbyEnter_t> m_LobbyEnter;
    private CallResult<LobbyEnter_t> OnLobbyEnterCallResult;
    private CallResult<LobbyCreated_t> OnLobbyCreatedCallResult;
    protected Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequestedResult;
    protected Callback<GetAuthSessionTicketResponse_t> m_GetAuthSessionTicketResponse;
    /// <summary>
    /// Start is public and may be called again; this keeps its setup to a single run.
    /// </summary>
    private bool started = false;
    /// <summary>
    /// Decimal lobby id waiting to be joined, taken from the command line or saved before a scene
    /// switch. OnLevelWasLoaded or OnConnectedToPhoton picks it up and then clears it.
    /// </summary>
    private string joinLobbyIDAtStart = string.Empty;

    private byte[] m_Ticket;
    /// <summary>
    /// Number of ticket bytes GetAuthSessionTicket actually wrote into m_Ticket.
    /// </summary>
    private uint m_pcbTicket;
    private HAuthTicket m_HAuthTicket;

    /// <summary>
    /// Realtime of the last Photon join started from a Steam lobby; read by JustTriedFriendJoin.
    /// </summary>
    private float steamFriendJoinTime = 0;


    /// <summary>
    /// Registers the Steam handlers only on Steam builds, so none of the callbacks exist elsewhere.
    /// </summary>
    void OnEnable()
    {
        if (!GameUtils.IsSteam())
        {
            return;
        }
        m_LobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEnter);

        OnLobbyEnterCallResult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
        OnLobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);


        LeaderboardFindResult = CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        gameLobbyJoinRequestedResult = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);


        m_GetAuthSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);

    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + 1102 + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " +
               pCallback.m_steamIDUser);
    }

    /// <summary>
    /// Invoked by name with a 5-second delay, which leaves time for the startup error to be shown.
    /// </summary>
    void QuitDelay()
    {
        MainMenu.RealQuit();
    }

    /// <summary>
    /// Acts only when the main menu scene (index 1) has loaded: it quits without Steam, or resumes
    /// a pending lobby join once Photon is connected.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (!GameUtils.IsSteam()) return;

        if (Application.loadedLevel == 1)
        {
            if (!SteamManager.Initialized)
            {
                Debug.Log("ERROR: User did not start Game via Steam. Quitting game.");
                Invoke("QuitDelay", 5f);
                MainMenu.SP.SteamStartupError();

            }
            else
            {
                // lobby join request may have been accepted before loading this level
                if (joinLobbyIDAtStart != string.Empty && PhotonNetwork.connected)
                {
                    // The saved id is parsed as a decimal ulong and cleared, so the join starts
                    // only once.
                    StartCoroutine(FindGUIDFromSteamLobbyID(new CSteamID(ulong.Parse(joinLobbyIDAtStart))));
                    joinLobbyIDAtStart = string.Empty;
                }
            }
        }
    }

    public void Start()
    {
        if (started) return;
        if (!GameUtils.IsSteam())
        {
            // Removes only this component on non-Steam builds; the GameObject stays.
            Destroy(this);
            return;
        }
        started = true;
        Debug.Log("Start steam...");
        if (SteamManager.Initialized)
        {
            // Keeps the component across scene loads, so the lobby state and the registered
            // callbacks survive FindGUIDFromSteamLobbyID's scene switch.
            DontDestroyOnLoad(this);
            SP = this;
            Debug.Log("Steamworks initialized and ready to use.  IsCloudEnabledForAccount=" + Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount() + "  IsCloudEnabledForApp=" + Steamworks.SteamRemoteStorage.IsCloudEnabledForApp()
                + "   fileC=" + Steamworks.SteamRemoteStorage.GetFileCount()
                    );

        }
        else
        {
            Debug.LogError("Steamworks failed.");
            // On failure SteamManager is removed; the quit is scheduled only when a main menu
            // exists to show the error.
            Destroy(GetComponent<SteamManager>());
            if (MainMenu.SP != null)
            {
                Debug.Log("ERROR: User did not start Game via Steam. Quitting game.");
                Invoke("QuitDelay", 5f);
                MainMenu.SP.SteamStartupError();
            }
            return;
        }

        // The lookup is asynchronous; the handle arrives in OnLeaderboardFindResult.
        Steamworks.SteamAPICall_t cara = Steamworks.SteamUserStats.FindLeaderboard("Player XP");
        LeaderboardFindResult.Set(cara, null);


        Steamworks.SteamUserStats.RequestCurrentStats();



        // A name the player chose is kept; only the default is replaced by the Steam persona name.
        if (PlayerManager.SP.isUsingDefaultName)
        {
            PlayerManager.SP.playerName = Steamworks.SteamFriends.GetPersonaName();
        }

        // The argument after any one containing "connect_lobby" is taken as the lobby id. For
        // example, "+connect_lobby 1234" stores "1234".
        string[] args = System.Environment.GetCommandLineArgs();
        int l = 0;
        foreach (var item in args)
        {
            if (item.Contains("connect_lobby"))
            {
                joinLobbyIDAtStart = args[l + 1];
            }
            l++;
        }
        Debug.Log("GetCommandLineArgs: " + String.Join(", ", args));

        CSteamID myID = SteamUser.GetSteamID();
        FriendGameInfo_t friendInfo = new FriendGameInfo_t();
        // If Steam still reports this user in a lobby, that lobby is left so the next
        // JoinSteamLobby starts without one.
        if (SteamFriends.GetFriendGamePlayed(myID, out friendInfo) && friendInfo.m_steamIDLobby.m_SteamID != 0)
        {
            Debug.LogWarning("Player was still in steamlobby " + friendInfo.m_steamIDLobby + ". We force-leave this lobby");
            SteamMatchmaking.LeaveLobby(friendInfo.m_steamIDLobby);
        }




        // Fixed 1024-byte buffer; the response callback later copies out only the first
        // m_pcbTicket bytes.
        m_Ticket = new byte[1024];
        m_HAuthTicket = SteamUser.GetAuthSessionTicket(m_Ticket, 1024, out m_pcbTicket);




    }


    /// <summary>
    /// Writes two lowercase hex digits per byte, e.g. {0x0A, 0xFF} becomes "0aff".
    /// </summary>
    public static string ByteArrayToString(byte[] ba)
    {
        StringBuilder hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba)
            hex.AppendFormat("{0:x2}", b);
        return hex.ToString();
    }

    /// <summary>
    /// If GetSteamID throws, this returns the last cached id, or an empty string if none was ever
    /// read.
    /// </summary>
    public string GetMySteamID()
    {

        try
        {
            steamIDcache = SteamUser.GetSteamID().ToString();
        }
        catch (System.Exception ex)
        {
            Debug.Log("CRIT ERROR GetSteamID ROBIN ERROR Exce " + ex);
        }
        return steamIDcache;
    }

    /// <summary>
    /// Parses a decimal Steam id; text that does not parse leaves the value 0, giving CSteamID(0).
    /// </summary>
    public static CSteamID GetSteamID(string guid)
    {
        ulong playerIDL = 0;

        if (ulong.TryParse(guid, out playerIDL))
        {

        }
        CSteamID playerSteamID = new CSteamID(playerIDL);
        return playerSteamID;
    }

    /// <summary>
    /// True only when Steam reports the friend in a game whose id equals SteamAppId.
    /// </summary>
    public bool FriendIsPlayingThisGame(string guid)
    {
        CSteamID friendID = GetSteamID(guid);
        FriendGameInfo_t friendInfo = new FriendGameInfo_t();
        bool inGame = SteamFriends.GetFriendGamePlayed(friendID, out friendInfo);
        if (inGame && friendInfo.m_gameID.m_GameID == SteamAppId)
        {
            return true;
        }

        return false;

    }


    /// <summary>
    /// As FriendIsPlayingThisGame, but the friend must also be in a lobby (nonzero lobby id).
    /// </summary>
    public bool FriendIsPlayingThisGameLobby(string guid)
    {
        CSteamID friendID = GetSteamID(guid);
        FriendGameInfo_t friendInfo = new FriendGameInfo_t();
        bool inGame = SteamFriends.GetFriendGamePlayed(friendID, out friendInfo);
        if (inGame && friendInfo.m_gameID.m_GameID == SteamAppId && friendInfo.m_steamIDLobby.m_SteamID > 0)
        {
            return true;
        }

        return false;

    }



    public void UploadPersonalXPToLeaderboard()
    {
        if (m_SteamLeaderboard.m_SteamLeaderboard == 0)
        {
            Debug.LogError("UploadPersonalXPToLeaderboard but no LeaderboardHandle available");
            return;
        }
        // Level times 100, truncated: level 12.345 uploads 1234.
        int Score = (int)(PlayerManager.SP.GetPlayerLevelFloat() * 100);


        // Above 50000, i.e. level 500, it sets the "cheatingscore" pref and skips the upload.
        if (Score > 50000)
        {
            PlayerPrefs.SetInt("cheatingscore", 1);
            Debug.Log("Cheater");
            return;
        }

        // ForceUpdate replaces the stored score even if the new one is lower; the score is also
        // sent as a single detail value.
        Steamworks.SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, Score, new int[] { Score }, 1);
    }




    void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound);


        // A nonzero found flag means the board exists; otherwise the handle stays 0.
        if (pCallback.m_bLeaderboardFound != 0)
        {
            m_SteamLeaderboard = pCallback.m_hSteamLeaderboard;
        }
    }



    /// <summary>
    /// Photon room callbacks: the Steam lobby lives exactly as long as the room.
    /// </summary>
    void OnJoinedRoom()
    {
        JoinSteamLobby();

    }

    void OnLeftRoom()
    {
        LeaveSteamLobby();
    }

    /// <summary>
    /// Runs as a coroutine. It waits a second after connecting before starting a join that was
    /// requested on the command line.
    /// </summary>
    IEnumerator OnConnectedToPhoton()
    {
        if (joinLobbyIDAtStart != string.Empty)
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("OnConnectedToPhoton, joinLobbyIDAtStart=" + joinLobbyIDAtStart);
            StartCoroutine(FindGUIDFromSteamLobbyID(new CSteamID(ulong.Parse(joinLobbyIDAtStart))));
            joinLobbyIDAtStart = string.Empty;
        }



    }


    /// <summary>
    /// Creates a public lobby for up to 10 members when none is held; the id arrives later in
    /// OnLobbyCreated. It does nothing outside a Photon room.
    /// </summary>
    public void JoinSteamLobby()
    {
        if (PhotonNetwork.room == null) return;
        Debug.Log("JoinSteamLobby " + lobby);


        if (lobby.m_SteamID == 0)
        {
            SteamAPICall_t createCall = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 10);
            OnLobbyCreatedCallResult.Set(createCall, null);
        }
        else
        {
            Debug.LogError("called joinsteamlobby but we alreadty have a lobbyNR!");
        }
    }

    void LeaveSteamLobby()
    {
        Debug.Log("LeaveSteamLobby " + lobby);
        // Resetting to 0 lets the next JoinSteamLobby create a fresh lobby.
        if (lobby.m_SteamID != 0)
        {
            SteamMatchmaking.LeaveLobby(lobby);
            lobby = new CSteamID(0);
        }


    }

    void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure)
    {
        // A failed creation gives no lobby (id 0).
        if (bIOFailure || pCallback.m_ulSteamIDLobby == 0) { return; }
        lobby = new CSteamID(pCallback.m_ulSteamIDLobby);
        // The room was left before the lobby came: it is left too.
        if (PhotonNetwork.room == null) { LeaveSteamLobby(); return; }
        // FindGUIDFromSteamLobbyID reads this "room" key to learn which Photon room to join.
        SteamMatchmaking.SetLobbyData(lobby, "room", PhotonNetwork.room.name);
    }

    /// <summary>
    /// Callback form; the overload below is the CallResult bound to JoinLobby in
    /// FindGUIDFromSteamLobbyID. Both just record the entered lobby.
    /// </summary>
    void OnLobbyEnter(LobbyEnter_t pCallback)
    {
        Debug.Log("[" + 504 + " - LobbyEnter] - " + pCallback.m_ulSteamIDLobby + " -- " + pCallback.m_rgfChatPermissions + " -- " + pCallback.m_bLocked + " -- " + pCallback.m_EChatRoomEnterResponse);
        lobby = new CSteamID(pCallback.m_ulSteamIDLobby);
    }


    void OnLobbyEnter(LobbyEnter_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + 504 + " - LobbyEnter] - " + pCallback.m_ulSteamIDLobby + " -- " + pCallback.m_rgfChatPermissions + " -- " + pCallback.m_bLocked + " -- " + pCallback.m_EChatRoomEnterResponse);
        lobby = new CSteamID(pCallback.m_ulSteamIDLobby);
    }

    /// <summary>
    /// Raised when the user accepts a lobby join through Steam; the lobby is resolved to a Photon
    /// room in the coroutine.
    /// </summary>
    void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t res)
    {
        CSteamID id = res.m_steamIDLobby;
        Debug.Log("OnGameLobbyJoinRequested " + id);
        StartCoroutine(FindGUIDFromSteamLobbyID(id));
    }

    /// <summary>
    /// True for 5 seconds of real time after a join attempt: an attempt at 100s gives true until
    /// 105s.
    /// </summary>
    public bool JustTriedFriendJoin()
    {
        if (steamFriendJoinTime > Time.realtimeSinceStartup - 5f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Polls each second until Photon connects, then waits one more second. Outside scene 1 it
    /// leaves any room, saves the id and loads scene 1, and OnLevelWasLoaded restarts this
    /// coroutine. In scene 1 it reads the lobby's "room" value and joins that Photon room.
    /// </summary>
    IEnumerator FindGUIDFromSteamLobbyID(CSteamID lobbyID)
    {
        Debug.Log("Try to joinn steamID =" + lobbyID + "  waiting for connection...");
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(1f);
        Debug.Log("Connected, checking friend join.....");
        if (Application.loadedLevel != 1)
        {
            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.LeaveRoom();
                yield return new WaitForSeconds(1f);
            }
            Debug.Log("Quit to mainmenu and connect from there");
            joinLobbyIDAtStart = lobbyID.ToString();
            Application.LoadLevel(1);
            yield break;
        }
        string roomID = SteamMatchmaking.GetLobbyData(lobbyID, "room");
        Debug.Log("SteamMatchmaking.GetLobbyData room=" + roomID + " for id=" + lobbyID);
        if (roomID != string.Empty)
        {
            if (Application.loadedLevel <= 1)
            {
                // Scene syncing is turned off before joining from the menu.
                PhotonNetwork.automaticallySyncScene = false;
            }
            steamFriendJoinTime = Time.realtimeSinceStartup;
            PhotonNetwork.JoinRoom(roomID);
        }
        else
        {
            // If the room value is not known yet, the lobby is joined briefly so its data can be
            // read after a fixed 2-second wait.
            SteamAPICall_t joinCall = Steamworks.SteamMatchmaking.JoinLobby(lobbyID);
            OnLobbyEnterCallResult.Set(joinCall, null);
            yield return new WaitForSeconds(2f);

            roomID = SteamMatchmaking.GetLobbyData(lobbyID, "room");
            // The lobby is left and lobby reset to 0, because OnLobbyEnter set it; otherwise the
            // later OnJoinedRoom would find a lobby already held and create none.
            SteamMatchmaking.LeaveLobby(lobbyID);
            lobby = new CSteamID(0);
            Debug.Log("SteamMatchmaking JOINED GetLobbyData room=" + roomID + " for id=" + lobbyID);
            if (roomID != string.Empty)
            {
                if (Application.loadedLevel <= 1)
                {
                    PhotonNetwork.automaticallySyncScene = false;
                }
                steamFriendJoinTime = Time.realtimeSinceStartup;
                PhotonNetwork.JoinRoom(roomID);
            }
            else
            {
                Debug.LogError("Error, no playerGUID for steamjoin found.");
            }
        }
    }



    /// <summary>
    /// Goes from the last index down, so deleting a file does not shift the indices still to be
    /// visited; each file is forgotten, then deleted.
    /// </summary>
    public void WipeSteamCloud()
    {
        for (int i = Steamworks.SteamRemoteStorage.GetFileCount() - 1; i >= 0; --i)
        {
            int size = 0;
            string pszFileName = Steamworks.SteamRemoteStorage.GetFileNameAndSize(i, out size);
            Steamworks.SteamRemoteStorage.FileForget(pszFileName);
            Steamworks.SteamRemoteStorage.FileDelete(pszFileName);
            Debug.Log("Wipe steam cloud data: " + pszFileName);
        }
        Debug.Log("Wipe steam cloud data");
    }

    public void SaveToCloud(string key, byte[] info)
    {
        // Each key maps to its own file, key + ".dat"; writing again overwrites it.
        string fileName = key + ".dat";
        Steamworks.SteamRemoteStorage.FileWrite(fileName, info, info.Length);
    }

    /// <summary>
    /// Returns null when HasKey fails; otherwise it reads the whole file at its stored size.
    /// </summary>
    public byte[] GetFromCloud(string key)
    {
        if (!HasKey(key))
        {
            return null;

        }
        string fileName = key + ".dat";
        int fileSize = Steamworks.SteamRemoteStorage.GetFileSize(fileName);
        byte[] data = new byte[fileSize];
        Steamworks.SteamRemoteStorage.FileRead(fileName, data, fileSize);
        return data;
    }

    /// <summary>
    /// False when Steam is not initialized, the file is missing, or it is empty, so every Get
    /// helper falls back to its default.
    /// </summary>
    public static bool HasKey(string key)
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogError("CRIT ERROR! haskey called, steam not active " + Application.loadedLevelName + "  timSince=" + Time.timeSinceLevelLoad);
            return false;
        }
        return Steamworks.SteamRemoteStorage.FileExists(key + ".dat") && Steamworks.SteamRemoteStorage.GetFileSize(key + ".dat") > 0;
    }

    public static void SetBool(string key, bool value)
    {
        // BitConverter uses the machine's byte order: a bool takes 1 byte, an int and a float 4
        // bytes each.
        SP.SaveToCloud(key, System.BitConverter.GetBytes(value));
    }

    public static void SetInt(string key, int value)
    {
        // Values above 80,000,000 are only logged; they are still saved.
        if (value > 80000000)
        {
            Debug.LogError("CRIT CLOUD SAVE ERROR saving over 80mill to steam");
        }
        SP.SaveToCloud(key, System.BitConverter.GetBytes(value));
    }

    public static void SetFloat(string key, float value)
    {
        SP.SaveToCloud(key, System.BitConverter.GetBytes(value));
    }

    public static void SetString(string key, string value)
    {
        SP.SaveToCloud(key, System.Text.Encoding.UTF8.GetBytes(value));
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        if (!HasKey(key)) return defaultValue;
        byte[] data = SP.GetFromCloud(key);
        // Reads only the first bytes the type needs.
        return System.BitConverter.ToBoolean(data, 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        if (!HasKey(key)) return defaultValue;
        byte[] data = SP.GetFromCloud(key);
        int value = System.BitConverter.ToInt32(data, 0);
        // Only logged; the value is still returned.
        if (value > 80000000)
        {
            Debug.LogError("CRIT CLOUD SAVE ERROR Reading out steam cloud value of over 80M");
        }
        return value;
    }

    public static float GetFloat(string key, float defaultValue)
    {
        if (!HasKey(key)) return defaultValue;
        byte[] data = SP.GetFromCloud(key);
        float value = System.BitConverter.ToSingle(data, 0);
        return value;
    }

    public static string GetString(string key, string defaultValue)
    {
        if (!HasKey(key)) return defaultValue;
        byte[] data = SP.GetFromCloud(key);
        // Mirrors SetString: the whole file is decoded as UTF-8.
        string value = System.Text.Encoding.UTF8.GetString(data);
        return value;
    }

    public static void SetStringArray(string key, string[] stringArray)
    {
        // Arrays go through Photon's protocol serializer, and the Get helpers cast the result back
        // to the same array type.
        byte[] data = ExitGames.Client.Photon.Protocol.Serialize(stringArray);
        SP.SaveToCloud(key, data);
    }

    public static string[] GetStringArray(string key)
    {
        if (!HasKey(key))
        {
            Debug.Log("not exists");

            // A missing key yields an empty array, never null.
            return new string[0];
        }
        byte[] data = SP.GetFromCloud(key);
        return (string[])ExitGames.Client.Photon.Protocol.Deserialize(data);
    }

    public static void SetIntArray(string key, int[] intArray)
    {
        byte[] data = ExitGames.Client.Photon.Protocol.Serialize(intArray);
        SP.SaveToCloud(key, data);
    }

    public static int[] GetIntArray(string key)
    {
        if (!HasKey(key)) return new int[0];
        byte[] data = SP.GetFromCloud(key);
        return (int[])ExitGames.Client.Photon.Protocol.Deserialize(data);
    }

    public static void SetFloatArray(string key, float[] floatArray)
    {
        byte[] data = ExitGames.Client.Photon.Protocol.Serialize(floatArray);
        SP.SaveToCloud(key, data);
    }

    public static float[] GetFloatArray(string key)
    {
        if (!HasKey(key)) return new float[0];
        byte[] data = SP.GetFromCloud(key);
        return (float[])ExitGames.Client.Photon.Protocol.Deserialize(data);
    }

    /// <summary>
    /// No-op until Start sets SP. StoreStats follows SetAchievement so the unlock is sent to Steam;
    /// failures are only logged.
    /// </summary>
    public static void UnlockAchievement(string id)
    {
        if (SP == null) return;

        if (!SteamUserStats.SetAchievement(id))
        {
            Debug.Log("ERRO STEAM SetAchievement " + id);
        }

        if (!SteamUserStats.StoreStats())
        {
            Debug.Log("ERRO STEAM saving stats");
        }
    }


    /// <summary>
    /// False when SP is unset or the query fails, as well as when the achievement is locked.
    /// </summary>
    public static bool GetAchievement(string id)
    {
        if (SP == null) return false;
        bool unlocked = false;
        if (!SteamUserStats.GetAchievement(id, out unlocked))
        {
            Debug.Log("ERRO STEAM GetAchievement " + id);
        }
        return unlocked;
    }

    private void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
    {
        // Copies only the valid m_pcbTicket bytes of the 1024-byte buffer before hex-encoding
        // them.
        byte[] ticketBytes = new byte[m_pcbTicket];
        for (int b = 0; b < m_pcbTicket; b++)
        {
            ticketBytes[b] = m_Ticket[b];
        }
        steamHexUTF = ByteArrayToString(ticketBytes);

    }


}
