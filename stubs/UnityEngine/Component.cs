// Stand-in for Unity's Component, Behaviour and MonoBehaviour (not Unity's code): forwarding to the GameObject,
// the enabled flag, coroutines (by routine or by method name) and Invoke; plus the yield instructions.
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

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

		public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
		public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }
		public Animation animation { get { return m_GameObject.GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return m_GameObject.GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return m_GameObject.GetComponent<Camera>(); } }
		public AudioSource audio { get { return m_GameObject.GetComponent<AudioSource>(); } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		// Switching it on a live, awoken MonoBehaviour sends OnEnable / OnDisable.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b is not null)
				{
					Engine.EnabledChanged(b);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		Messages messages;
		internal bool awoken, started, enableSent, destroyedSent;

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
			MethodInfo m = Messages.Routine(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: " + GetType().Name + " has no such IEnumerator method.");
				return new Coroutine { done = true };
			}
			if (destroyed || !gameObject.Live)
			{
				return new Coroutine { done = true };
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, Messages.Args(m, value), null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return new Coroutine { done = true };
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName, null, false);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
			{
				Engine.StopCoroutines(this, null, routine, false);
			}
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null, null, false);
		}

		// Calls the method (private too) after that many game seconds.
		public void Invoke(string methodName, float time)
		{
			Coroutine co = Engine.StartCoroutine(this, InvokeLater(methodName, time), methodName);
			co.isInvoke = true;
		}

		public void CancelInvoke()
		{
			Engine.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvokes(this, methodName);
		}

		IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			MethodInfo m = Messages.Method(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method " + GetType().Name + "." + methodName + " couldn't be called.");
			}
			else
			{
				Engine.Call(this, m, Messages.Args(m, null));
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Operation, Nested }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done, isInvoke;
		internal Wait kind;
		internal int frame;
		internal double until;
		internal object waitOn;
		internal Coroutine waiter;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
