// Stand-in for Unity's Camera and Screen (not Unity's code): projections computed from the camera object's
// world position and rotation; orthographic only; a fixed 480x800 portrait screen.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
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

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Quaternion rot = transform.rotation;
			float h = orthographicSize;
			return transform.position + rot * Vector3.forward * v.z
				+ rot * Vector3.right * ((v.x - 0.5f) * 2f * h * aspect)
				+ rot * Vector3.up * ((v.y - 0.5f) * 2f * h);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Quaternion rot = transform.rotation;
			Vector3 d = p - transform.position;
			float z = Vector3.Dot(d, rot * Vector3.forward);
			float h = orthographicSize;
			return new Vector3(Vector3.Dot(d, rot * Vector3.right) / (2f * h * aspect) + 0.5f, Vector3.Dot(d, rot * Vector3.up) / (2f * h) + 0.5f, z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// From the near plane, along forward.
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, nearClipPlane));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
