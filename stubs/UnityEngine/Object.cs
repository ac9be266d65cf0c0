// Stand-in for Unity's Object (not Unity's code): a name, "fake null" once destroyed, Destroy at the end of the
// frame, FindObjectsOfType over active scene objects, and Instantiate as a deep clone of a GameObject hierarchy
// copying serialized (public) fields with references into the hierarchy pointed at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Holds a name and a destroyed flag that makes ==, Equals(null) and the bool conversion treat
	/// the object as null, queues Destroy on the engine, and clones a GameObject hierarchy by first
	/// building new objects and components, then copying public fields with references into the
	/// hierarchy remapped to the clones.
	/// </summary>
	public class Object
	{
		string m_Name = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o) || (o == null && destroyed);
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object o)
		{
			if (!IsNull(o) && !Engine.destroyQueue.Contains(o))
			{
				Engine.destroyQueue.Add(o);
			}
		}

		public static void DestroyImmediate(Object o)
		{
			Engine.DestroyNow(o);
		}

		// Components of that type (base types and interfaces match) on active scene objects, GameObjects too.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects)
			{
				if (!go.Live)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>()
		{
			List<T> found = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T)))
			{
				found.Add((T)(object)o);
			}
			return found.ToArray();
		}

		// The game clones GameObjects only.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Unlike Unity, which also accepts a component or any other Object, anything but a
			// GameObject throws InvalidCastException here.
			GameObject source = (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> originals = new List<Component>();
			GameObject root = CloneTree(source, null, map, originals);
			foreach (Component c in originals)
			{
				CopyFields(c, (Component)map[c], typeof(Component), map, 0);
			}
			root.name = source.name + "(Clone)";
			root.transform.m_LocalPosition = position;
			root.transform.m_LocalRotation = rotation;
			if (root.Live)
			{
				Engine.Activated(root);
			}
			return root;
		}

		// New objects and components for the hierarchy (no Awake yet; fields are copied afterwards).
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> originals)
		{
			GameObject go = new GameObject(src.name);
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_Active = src.m_Active;
			Transform t = go.transform, st = src.transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.children.Add(t);
			}
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					map[c] = go.AddRaw(c.GetType());
					originals.Add(c);
				}
			}
			foreach (Transform child in st.children)
			{
				CloneTree(child.m_GameObject, t, map, originals);
			}
			return go;
		}

#pragma warning disable SYSLIB0050 // the serializable / not-serialized marks are what Unity's serializer reads
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

		// Instance fields Unity would serialize: public, not [NonSerialized], not readonly,
		// of a serializable type; declared on type and its bases up to (not including) stop.
		static FieldInfo[] SerializedFields(Type type, Type stop)
		{
			FieldInfo[] fields;
			if (serialized.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
			{
				// Unlike Unity, private fields marked [SerializeField] are not copied because only
				// public fields are read, so a clone's private state keeps what its constructor
				// and initializers give it.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			serialized[type] = fields;
			return fields;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(t.GetGenericArguments()[0]);
			}
			bool marked = (t.Attributes & TypeAttributes.Serializable) != 0;
			if (t.IsValueType)
			{
				return t.Namespace == "UnityEngine" || marked;
			}
			return marked && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

#pragma warning restore SYSLIB0050

		static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType(), stop))
			{
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
			}
		}

		static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth)
		{
			if (v == null || type.IsPrimitive || type.IsEnum || v is string)
			{
				return v;
			}
			object mapped;
			if (v is Object)
			{
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			if (depth > 8)
			{
				return null;
			}
			if (type.IsArray)
			{
				Array a = (Array)v;
				Type e = type.GetElementType();
				Array copy = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					copy.SetValue(CopyValue(a.GetValue(i), e, map, depth + 1), i);
				}
				return copy;
			}
			if (v is IList && type.IsGenericType)
			{
				Type e = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
				{
					list.Add(CopyValue(item, e, map, depth + 1));
				}
				return list;
			}
			if (type.IsValueType)
			{
				return v;
			}
			object obj = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, obj, null, map, depth + 1);
			return obj;
		}
	}
}
