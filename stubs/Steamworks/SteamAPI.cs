// Stand-in for Steamworks.NET's SteamAPI and its callback machinery (Callback<T>, CallResult<T>), answered by the in-memory SteamLocalClient.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public static class SteamAPI
	{
		// Null unless a test started it: the Steam client is not here, so Init fails.
		static SteamLocalClient client;

		/// <summary>
		/// TEST-ONLY. Starts the in-memory Steam client, so that the next SteamAPI.Init (SteamManager's Awake) succeeds
		/// and a Steam build gets past its start-up check. Call it after Host.Reset and before the scene that holds the
		/// SteamManager is loaded. No host path (play/, the game) calls it. Returns the client, whose Post and readers
		/// a test may use.
		/// </summary>
		public static SteamLocalClient StartLocalClientForTests()
		{
			if (client == null) client = new SteamLocalClient();
			return client;
		}

		public static bool Init()
		{
			if (client == null) return false;
			client.running = true;
			return true;
		}

		/// <summary>Delivers the answers made ready on an earlier frame to the registered Callbacks and CallResults.</summary>
		public static void RunCallbacks()
		{
			if (client != null && client.running) client.Deliver();
		}

		public static void Shutdown()
		{
			if (client != null) client.running = false;
		}

		/// <summary>The running client; a Steam call without one throws, as Steamworks.NET does.</summary>
		internal static SteamLocalClient Client
		{
			get
			{
				if (client == null || !client.running) throw new InvalidOperationException("Steamworks is not initialized.");
				return client;
			}
		}
	}

	/// <summary>The registered Callbacks and the CallResults waiting for their call.</summary>
	internal static class CallbackDispatcher
	{
		static List<object> callbacks = new List<object>();
		static List<object> callResults = new List<object>();

		internal static void Register(object callback) { callbacks.Add(callback); }
		internal static void Wait(object callResult) { if (!callResults.Contains(callResult)) callResults.Add(callResult); }
		internal static void StopWaiting(object callResult) { callResults.Remove(callResult); }

		internal static void Broadcast<T>(T value) where T : struct
		{
			foreach (object o in callbacks.ToArray())
			{
				Callback<T> c = o as Callback<T>;
				if (c != null) c.Dispatch(value);
			}
		}

		internal static void Complete<T>(SteamAPICall_t call, T value) where T : struct
		{
			foreach (object o in callResults.ToArray())
			{
				CallResult<T> r = o as CallResult<T>;
				if (r != null && r.handle == call.m_SteamAPICall) r.Dispatch(value);
			}
		}

		/// <summary>A handler on a destroyed behaviour is not called; a handler's exception is logged and the rest go on.</summary>
		internal static bool Run(Delegate handler, Action call)
		{
			UnityEngine.Object target = handler == null ? null : handler.Target as UnityEngine.Object;
			if (handler == null || ((object)target != null && target == null)) return false;
			try { call(); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}
	}

	/// <summary>A broadcast handler: every Callback of T gets every T the client posts.</summary>
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);
		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> c = new Callback<T>();
			c.func = func;
			CallbackDispatcher.Register(c);
			return c;
		}

		internal void Dispatch(T value) { CallbackDispatcher.Run(func, delegate { func(value); }); }
	}

	/// <summary>The handler of one API call: Set names the call, whose answer it then gets once.</summary>
	public sealed class CallResult<T> where T : struct
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		APIDispatchDelegate func;
		internal ulong handle;

		public static CallResult<T> Create(APIDispatchDelegate func)
		{
			CallResult<T> r = new CallResult<T>();
			r.func = func;
			return r;
		}

		/// <summary>Waits for hAPICall instead of any earlier call; func, if given, replaces the handler.</summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func)
		{
			if (func != null) this.func = func;
			handle = hAPICall.m_SteamAPICall;
			if (handle != 0) CallbackDispatcher.Wait(this);
			else CallbackDispatcher.StopWaiting(this);
		}

		internal void Dispatch(T value)
		{
			handle = 0;
			CallbackDispatcher.StopWaiting(this);
			CallbackDispatcher.Run(func, delegate { func(value, false); });
		}
	}
}
