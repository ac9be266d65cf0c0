// Stand-in for Unity's Input (not Unity's code): no touches; a key press or a mouse click that the host queues
// (Engine.PressKey / Engine.Click) is seen during exactly the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static bool pendingClick;
		internal static Vector3 pendingPosition;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool click;

		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		// Where the last click was; it stays there afterwards.
		public static Vector3 mousePosition { get; private set; }
		public static bool anyKeyDown { get { return keys.Count > 0 || click; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentOutOfRangeException("index", "Index out of bounds: there are no touches.");
		}

		// A click is a press and a release within its one frame.
		public static bool GetMouseButtonDown(int button) { return button == 0 && click; }
		public static bool GetMouseButton(int button) { return button == 0 && click; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && click; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }

		internal static void BeginFrame()
		{
			keys.Clear();
			keys.UnionWith(pendingKeys);
			pendingKeys.Clear();
			click = pendingClick;
			if (click)
			{
				mousePosition = pendingPosition;
			}
			pendingClick = false;
		}

		internal static void EndFrame()
		{
			keys.Clear();
			click = false;
		}

		internal static void Clear()
		{
			EndFrame();
			pendingKeys.Clear();
			pendingClick = false;
			mousePosition = Vector3.zero;
			multiTouchEnabled = false;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}
}
