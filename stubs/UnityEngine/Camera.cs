// Stand-in for Unity's Camera and Screen (not Unity's code): projections computed from the camera object's
// world position and rotation; orthographic by default; a fixed 480x800 portrait screen.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;

		// First enabled camera tagged "MainCamera" on an active scene object.
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = o as Camera;
					if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half the view's height at depth z along forward.
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Quaternion rot = transform.rotation;
			float h = HalfHeight(v.z);
			return transform.position + rot * Vector3.forward * v.z
				+ rot * Vector3.right * ((v.x - 0.5f) * 2f * h * aspect)
				+ rot * Vector3.up * ((v.y - 0.5f) * 2f * h);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Quaternion rot = transform.rotation;
			Vector3 d = p - transform.position;
			float z = Vector3.Dot(d, rot * Vector3.forward);
			float h = HalfHeight(z);
			if (h == 0f)
			{
				return new Vector3(0.5f, 0.5f, z);
			}
			return new Vector3(Vector3.Dot(d, rot * Vector3.right) / (2f * h * aspect) + 0.5f, Vector3.Dot(d, rot * Vector3.up) / (2f * h) + 0.5f, z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// From the near plane, along forward (orthographic) or away from the eye (perspective).
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			return ViewportPointToRay(ScreenToViewportPoint(s));
		}
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
