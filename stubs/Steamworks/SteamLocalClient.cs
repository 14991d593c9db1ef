// Stand-in for the Steam client and Valve's servers: the in-memory account, stats, leaderboards, lobbies and cloud files behind the Steamworks calls (started only by a test).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public sealed class SteamLocalClient
	{
		internal bool running;

		// The local account.
		internal const ulong AppId = 0;
		internal readonly CSteamID user = new CSteamID(76561197960265729UL);
		internal readonly string personaName = "SteamPlayer";

		// Stats/achievements: readable and writable once RequestCurrentStats has been answered.
		internal bool statsReceived;
		internal readonly HashSet<string> achievements = new HashSet<string>();

		// Leaderboards found (handle = index + 1) and the local user's score on each.
		internal readonly List<string> leaderboards = new List<string>();
		internal readonly Dictionary<ulong, int> scores = new Dictionary<ulong, int>();

		// Lobbies ever created here, kept with their data after the last member left; only a member reads or writes the data.
		internal sealed class Lobby
		{
			public bool member;
			public readonly Dictionary<string, string> data = new Dictionary<string, string>();
		}
		internal readonly Dictionary<ulong, Lobby> lobbies = new Dictionary<ulong, Lobby>();
		internal ulong lastLobby = 0x0186000000000000UL; // chat-type account ids, as Steam's lobby ids

		// Remote storage, listed by file name.
		internal readonly SortedDictionary<string, byte[]> files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);

		internal uint lastTicket;
		ulong lastCall;
		readonly List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();

		internal SteamLocalClient() { }

		/// <summary>
		/// TEST-ONLY. Posts a callback (e.g. a GameLobbyJoinRequested_t, as an accepted overlay invite would) to every
		/// Callback of its type, on a later frame's RunCallbacks.
		/// </summary>
		public void Post<T>(T callback) where T : struct
		{
			Answer(delegate { CallbackDispatcher.Broadcast(callback); });
		}

		/// <summary>TEST-ONLY. The local user's score last uploaded to the named leaderboard.</summary>
		public bool TryGetScore(string leaderboard, out int score)
		{
			score = 0;
			int i = leaderboards.IndexOf(leaderboard);
			return i >= 0 && scores.TryGetValue((ulong)(i + 1), out score);
		}

		internal SteamAPICall_t NewCall() { return new SteamAPICall_t(++lastCall); }

		/// <summary>Queues an answer (state change and dispatch), delivered by a RunCallbacks on a later frame.</summary>
		internal void Answer(Action answer) { answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer)); }

		internal void Deliver()
		{
			int now = Time.frameCount;
			while (true)
			{
				int i = answers.FindIndex(a => a.Key < now);
				if (i < 0) return;
				Action answer = answers[i].Value;
				answers.RemoveAt(i);
				answer();
			}
		}

		internal Lobby Member(CSteamID id)
		{
			Lobby l;
			return lobbies.TryGetValue(id.m_SteamID, out l) && l.member ? l : null;
		}
	}
}
