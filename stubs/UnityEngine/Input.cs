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
		// Where the last click was; it stays there afterwards.
		public static Vector3 mousePosition { get; private set; }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentOutOfRangeException("index", "Index out of bounds: there are no touches.");
		}

		// A click is a press and a release within its one frame.
		public static bool GetMouseButtonDown(int button) { return button == 0 && click; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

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
		Escape = 27,
		A = 97
	}

	public enum TouchPhase
	{
		Began
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}
