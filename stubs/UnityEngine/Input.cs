// Stand-in for Unity's Input: keys, Input Manager buttons and axes, mouse and touches, all set by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightApple = 309, LeftApple = 310,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
		JoystickButton18, JoystickButton19
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string>();
		internal static HashSet<string> pressed = new HashSet<string>();
		internal static HashSet<string> released = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mousePos;
		internal static Touch[] touchList = new Touch[0];
		internal static string[] joysticks = new string[0];

		internal static void Set(string name, bool down)
		{
			KeyCode k;
			if (Enum.TryParse(name, true, out k)) name = k.ToString();
			if (down && held.Add(name)) pressed.Add(name);
			if (!down && held.Remove(name)) released.Add(name);
		}
		internal static void EndFrame() { pressed.Clear(); released.Clear(); }

		public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString()); }

		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return pressed.Contains(name); }
		/// <summary>
		/// An axis name that was never set gives 0 here, unlike Unity, which throws an
		/// ArgumentException for a name not set up in the Input Manager.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		/// <summary>
		/// Returns exactly what GetAxis returns, while in Unity only GetAxis applies the Input
		/// Manager's smoothing and GetAxisRaw gives the unsmoothed value.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		public static bool GetMouseButton(int button) { return held.Contains("Mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains("Mouse" + button); }
		public static Vector3 mousePosition { get { return mousePos; } }

		public static bool anyKey { get { return held.Count > 0; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
	}
}
