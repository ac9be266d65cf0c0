// Stand-in for Unity's GameObject (not Unity's code): a named, tagged, layered holder of components with its
// Transform, activation (Awake on first activation), lookups and SendMessage.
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
			Component c = AddRaw(typeof(T));
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Engine.Added(b);
			}
			return (T)c;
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

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}
}
