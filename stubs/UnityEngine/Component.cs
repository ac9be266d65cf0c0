// Stand-in for Unity's Component, Behaviour and MonoBehaviour (not Unity's code): forwarding to the GameObject,
// the enabled flag and coroutines (by routine or by method name); plus the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }

		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
		public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }
		public Animation animation { get { return m_GameObject.GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return m_GameObject.GetComponent<ParticleSystem>(); } }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so switching it calls no OnEnable or OnDisable, unlike
		/// Unity's Behaviour.enabled, which sends those messages when it changes.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		Messages messages;
		internal bool awoken, started, destroyedSent;

		internal Messages M { get { return messages ?? (messages = Messages.For(GetType())); } }

		// Runs to the first yield at once; does nothing on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Method(GetType(), methodName, true);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: " + GetType().Name + " has no such IEnumerator method.");
				return new Coroutine { done = true };
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, Messages.Args(m, value));
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}
	}

	public sealed class Coroutine
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Operation }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal Wait kind;
		internal int frame;
		internal double until;
		internal object waitOn;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// Only isDone is offered here; Unity's AsyncOperation also reports progress and has
	/// allowSceneActivation and priority.
	/// </summary>
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}
}
