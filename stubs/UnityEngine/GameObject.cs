// Stand-in for Unity's GameObject (not Unity's code): a named, tagged, layered holder of components with its
// Transform, activation (Awake on first activation, OnEnable/OnDisable), lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_Active = true;
		// Root of a prefab asset (MakeAsset): it and its children are out of the scene.
		internal bool m_Asset;
		internal bool dying;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			components.Add(m_Transform);
			Engine.objects.Add(this);
		}

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t is not null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_Active)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		// Active in the hierarchy, in the scene (not an asset) and not destroyed: what gets messages.
		internal bool Live
		{
			get
			{
				for (Transform t = m_Transform; t is not null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_Active || t.m_GameObject.m_Asset)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_Active == value || destroyed)
			{
				return;
			}
			bool was = Live;
			m_Active = value;
			bool now = Live;
			if (now && !was)
			{
				Engine.Activated(this);
			}
			else if (was && !now)
			{
				Engine.Deactivated(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
			{
				return m_Transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (r.requiredType != null && !r.requiredType.IsAbstract && GetComponent(r.requiredType) == null)
				{
					AddComponent(r.requiredType);
				}
			}
			Component c = AddRaw(type);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Engine.Added(b);
			}
			return c;
		}

		// Creates and attaches a component without any message.
		internal Component AddRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Engine.behaviours.Add(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		// This object and its descendants, depth first; inactive ones only when asked.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				Gather(m_Transform, includeInactive, list);
			}
			return list.ToArray();
		}

		static void Gather<T>(Transform t, bool includeInactive, List<T> list)
		{
			foreach (Component c in t.m_GameObject.components)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			foreach (Transform child in t.children)
			{
				if (includeInactive || child.m_GameObject.m_Active)
				{
					Gather(child, includeInactive, list);
				}
			}
		}

		// Calls the method (no argument or one, private too) on every enabled MonoBehaviour here that has it.
		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed || !b.enabled)
				{
					continue;
				}
				MethodInfo m = Messages.Method(b.GetType(), methodName);
				if (m != null)
				{
					Engine.Call(b, m, Messages.Args(m, value));
				}
			}
		}

		// Active scene objects only.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
			{
				if (go.name == name && go.Live)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects)
			{
				if (go.tag == tag && go.Live)
				{
					return go;
				}
			}
			return null;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
}
