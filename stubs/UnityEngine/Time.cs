// Stand-in for Unity's Time (not Unity's code): game time advanced by the frames Engine.Step runs (1/30 s of
// real time each, scaled by timeScale), and the fixed clock stepped in 0.02 s of game time.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time, s_FixedTime, s_Real;
		internal static float s_Delta, s_Unscaled;
		internal static int s_Frame;
		internal static bool inFixed;

		// Inside FixedUpdate: the fixed clock and step.
		public static float time { get { return (float)(inFixed ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : s_Delta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad { get { return time; } }
		public static float unscaledDeltaTime { get { return s_Unscaled; } }
		public static int frameCount { get { return s_Frame; } }

		public static float timeScale { get; set; } = 1f;

		internal static void Reset()
		{
			s_Time = s_FixedTime = s_Real = 0.0;
			s_Delta = s_Unscaled = 0f;
			s_Frame = 0;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
