// Stand-in for Steamworks.NET's interface classes SteamUser, SteamFriends, SteamUserStats, SteamMatchmaking and SteamRemoteStorage, kept by the in-memory client.
using System;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return SteamAPI.Client.user; }

		/// <summary>Writes a ticket (the user's id and the ticket number) into pTicket; the response callback follows.</summary>
		public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
		{
			SteamLocalClient c = SteamAPI.Client;
			pcbTicket = 0;
			if (pTicket == null || Math.Min(cbMaxTicket, pTicket.Length) < 12) return new HAuthTicket(0);
			uint ticket = ++c.lastTicket;
			BitConverter.GetBytes(c.user.m_SteamID).CopyTo(pTicket, 0);
			BitConverter.GetBytes(ticket).CopyTo(pTicket, 8);
			pcbTicket = 12;
			c.Answer(delegate { CallbackDispatcher.Broadcast(new GetAuthSessionTicketResponse_t()); });
			return new HAuthTicket(ticket);
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return SteamAPI.Client.personaName; }

		public static void ActivateGameOverlay(string pchDialog) { }

		/// <summary>There are no friends here: no one is seen playing.</summary>
		public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
		{
			SteamLocalClient c = SteamAPI.Client;
			pFriendGameInfo = new FriendGameInfo_t();
			return false;
		}
	}

	public static class SteamUserStats
	{
		/// <summary>The stats arrive (UserStatsReceived_t) on a later frame; until then achievements can't be read or set.</summary>
		public static bool RequestCurrentStats()
		{
			SteamLocalClient c = SteamAPI.Client;
			c.Answer(delegate
			{
				c.statsReceived = true;
				UserStatsReceived_t r = new UserStatsReceived_t();
				r.m_nGameID = SteamLocalClient.AppId;
				r.m_eResult = EResult.k_EResultOK;
				r.m_steamIDUser = c.user;
				CallbackDispatcher.Broadcast(r);
			});
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			SteamLocalClient c = SteamAPI.Client;
			if (!c.statsReceived) return false;
			c.achievements.Add(pchName);
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			SteamLocalClient c = SteamAPI.Client;
			pbAchieved = c.statsReceived && c.achievements.Contains(pchName);
			return c.statsReceived;
		}

		public static bool StoreStats() { return SteamAPI.Client.statsReceived; }

		/// <summary>Every board the game names exists (the app's boards are not configured here); the same name gives the same handle.</summary>
		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			SteamLocalClient c = SteamAPI.Client;
			SteamAPICall_t call = c.NewCall();
			c.Answer(delegate
			{
				if (!c.leaderboards.Contains(pchLeaderboardName)) c.leaderboards.Add(pchLeaderboardName);
				LeaderboardFindResult_t r = new LeaderboardFindResult_t();
				r.m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)(c.leaderboards.IndexOf(pchLeaderboardName) + 1));
				r.m_bLeaderboardFound = 1;
				CallbackDispatcher.Complete(call, r);
			});
			return call;
		}

		/// <summary>ForceUpdate: the score replaces the stored one, even when lower. An unknown handle stores nothing.</summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			SteamLocalClient c = SteamAPI.Client;
			ulong board = hSteamLeaderboard.m_SteamLeaderboard;
			c.Answer(delegate
			{
				if (board >= 1 && board <= (ulong)c.leaderboards.Count) c.scores[board] = nScore;
			});
			return c.NewCall();
		}
	}

	public static class SteamMatchmaking
	{
		/// <summary>The lobby is made on a later frame: LobbyCreated_t answers the call, then LobbyEnter_t is broadcast.</summary>
		public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
		{
			SteamLocalClient c = SteamAPI.Client;
			SteamAPICall_t call = c.NewCall();
			c.Answer(delegate
			{
				ulong id = ++c.lastLobby;
				SteamLocalClient.Lobby l = new SteamLocalClient.Lobby();
				l.member = true;
				c.lobbies[id] = l;
				LobbyCreated_t r = new LobbyCreated_t();
				r.m_ulSteamIDLobby = id;
				CallbackDispatcher.Complete(call, r);
				CallbackDispatcher.Broadcast(Entered(id, true));
			});
			return call;
		}

		/// <summary>Entered on a later frame (LobbyEnter_t to the call and, on success, to every Callback); a lobby never created answers DoesntExist.</summary>
		public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
		{
			SteamLocalClient c = SteamAPI.Client;
			SteamAPICall_t call = c.NewCall();
			c.Answer(delegate
			{
				SteamLocalClient.Lobby l;
				bool found = c.lobbies.TryGetValue(steamIDLobby.m_SteamID, out l);
				if (found) l.member = true;
				LobbyEnter_t r = Entered(steamIDLobby.m_SteamID, found);
				CallbackDispatcher.Complete(call, r);
				if (found) CallbackDispatcher.Broadcast(r);
			});
			return call;
		}

		static LobbyEnter_t Entered(ulong id, bool success)
		{
			LobbyEnter_t r = new LobbyEnter_t();
			r.m_ulSteamIDLobby = id;
			r.m_EChatRoomEnterResponse = success ? 1u : 2u; // k_EChatRoomEnterResponseSuccess / DoesntExist
			return r;
		}

		public static void LeaveLobby(CSteamID steamIDLobby)
		{
			SteamLocalClient.Lobby l = SteamAPI.Client.Member(steamIDLobby);
			if (l != null) l.member = false;
		}

		/// <summary>"" unless the local user is in the lobby and the key is set.</summary>
		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
		{
			SteamLocalClient.Lobby l = SteamAPI.Client.Member(steamIDLobby);
			string value;
			return l != null && l.data.TryGetValue(pchKey, out value) ? value : "";
		}

		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			SteamLocalClient.Lobby l = SteamAPI.Client.Member(steamIDLobby);
			if (l == null) return false;
			l.data[pchKey] = pchValue;
			return true;
		}
	}

	public static class SteamRemoteStorage
	{
		public static bool IsCloudEnabledForAccount() { SteamLocalClient c = SteamAPI.Client; return true; }
		public static bool IsCloudEnabledForApp() { SteamLocalClient c = SteamAPI.Client; return true; }

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			SteamLocalClient c = SteamAPI.Client;
			if (pvData == null || cubData < 0 || cubData > pvData.Length) return false;
			byte[] copy = new byte[cubData];
			Array.Copy(pvData, copy, cubData);
			c.files[pchFile] = copy;
			return true;
		}

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			byte[] data;
			if (!SteamAPI.Client.files.TryGetValue(pchFile, out data)) return 0;
			int n = Math.Min(data.Length, Math.Min(cubDataToRead, pvData.Length));
			Array.Copy(data, pvData, n);
			return n;
		}

		public static bool FileExists(string pchFile) { return SteamAPI.Client.files.ContainsKey(pchFile); }

		public static int GetFileSize(string pchFile)
		{
			byte[] data;
			return SteamAPI.Client.files.TryGetValue(pchFile, out data) ? data.Length : 0;
		}

		public static bool FileDelete(string pchFile) { return SteamAPI.Client.files.Remove(pchFile); }

		/// <summary>Stops the file's cloud sync; the file stays here (there is no separate cloud copy in memory).</summary>
		public static bool FileForget(string pchFile) { return SteamAPI.Client.files.ContainsKey(pchFile); }

		public static int GetFileCount() { return SteamAPI.Client.files.Count; }

		/// <summary>Files in name order; an index out of range gives "" and size 0.</summary>
		public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
		{
			pnFileSizeInBytes = 0;
			SteamLocalClient c = SteamAPI.Client;
			if (iFile < 0 || iFile >= c.files.Count) return "";
			foreach (System.Collections.Generic.KeyValuePair<string, byte[]> f in c.files)
				if (iFile-- == 0)
				{
					pnFileSizeInBytes = f.Value.Length;
					return f.Key;
				}
			return "";
		}
	}
}
