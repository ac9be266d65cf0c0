// Stand-in for Unity's player loop (not Unity's code): the host API that the start program and the tests drive
// (scene builds, assets, frames, input, reset), and the lifecycle bookkeeping behind GameObject and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		const double FrameTime = 1.0 / 30.0;

		// Every GameObject not yet destroyed (assets too), in creation order.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		// Every MonoBehaviour not yet destroyed, in creation order (the frame loops skip the ones not live).
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<SceneLoad> loads = new List<SceneLoad>();
		// Behaviours made during a scene build, waiting for EndScene to get Awake.
		static List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static int building;
		static bool dirty;

		sealed class SceneLoad
		{
			public string name;
			public AsyncOperation op;
			public int frame;
			public bool built;
		}

		public static bool QuitRequested { get; internal set; }

		// ---- host API ----

		public static void BeginScene()
		{
			building++;
		}

		public static void EndScene()
		{
			if (building == 0 || --building > 0)
			{
				return;
			}
			List<MonoBehaviour> list = pending;
			pending = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in list)
			{
				if (!b.destroyed && b.gameObject.Live)
				{
					Awaken(b);
				}
			}
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void MakeAsset(GameObject go)
		{
			bool was = go.Live;
			go.m_Asset = true;
			if (was)
			{
				Deactivated(go);
			}
		}

		public static void RegisterResource(string path, Object asset)
		{
			resources[path] = asset;
		}

		public static void PressKey(KeyCode key)
		{
			Input.pendingKeys.Add(key);
		}

		public static void Click(Vector3 screenPosition)
		{
			Input.pendingClick = true;
			Input.pendingPosition = screenPosition;
		}

		public static void Run(float seconds)
		{
			double end = Time.s_Real + seconds - 1e-6;
			while (Time.s_Real < end)
			{
				Step();
			}
		}

		// One frame: input, clocks, scene loads, Start, fixed steps (FixedUpdate + physics), Start, Update,
		// coroutines, end-of-frame coroutines, destruction.
		public static void Step()
		{
			Input.BeginFrame();
			Time.s_Frame++;
			Time.s_Real += FrameTime;
			Time.s_Unscaled = (float)FrameTime;
			Time.s_Delta = (float)FrameTime * Time.timeScale;
			Time.s_Time += Time.s_Delta;
			ProcessLoads();
			StartPass();
			while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				int n = behaviours.Count;
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour b = behaviours[i];
					if (b.M.FixedUpdate != null && Ready(b))
					{
						if (!b.started)
						{
							RunStart(b);
						}
						if (Ready(b))
						{
							Call(b, b.M.FixedUpdate, null);
						}
					}
				}
				Physics.Simulate();
				Time.inFixed = false;
			}
			StartPass();
			UpdatePass();
			int count = coroutines.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine co = coroutines[i];
				if (!co.done && Due(co))
				{
					Resume(co);
				}
			}
			List<Coroutine> eof = coroutines.FindAll(c => !c.done && c.kind == Coroutine.Wait.EndOfFrame);
			foreach (Coroutine co in eof)
			{
				if (!co.done && co.owner.gameObject.Live)
				{
					Resume(co);
				}
			}
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				DestroyNow(destroyQueue[i]);
			}
			destroyQueue.Clear();
			Compact();
			Input.EndFrame();
		}

		public static void Reset()
		{
			building = 0;
			pending.Clear();
			loads.Clear();
			destroyQueue.Clear();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && ReferenceEquals(go.transform.m_Parent, null))
				{
					DestroyNow(go);
				}
			}
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			resources.Clear();
			Input.Clear();
			Time.Reset();
			PlayerPrefs.Unload();
			Physics.ResetState();
			QuitRequested = false;
			dirty = false;
		}

		// ---- frame passes ----

		static bool Ready(MonoBehaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.Live;
		}

		static void RunStart(MonoBehaviour b)
		{
			b.started = true;
			if (b.M.Start != null)
			{
				Call(b, b.M.Start, null);
			}
		}

		// Behaviours added while it runs (by a Start) are started in the same pass.
		static void StartPass()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started && Ready(b))
				{
					RunStart(b);
				}
			}
		}

		static void UpdatePass()
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				MethodInfo m = b.M.Update;
				if (m != null && b.started && Ready(b))
				{
					Call(b, m, null);
				}
			}
		}

		static void ProcessLoads()
		{
			foreach (SceneLoad load in loads.ToArray())
			{
				if (load.built)
				{
					if (Time.s_Frame > load.frame)
					{
						load.op.isDone = true;
						loads.Remove(load);
					}
					continue;
				}
				if (Time.s_Frame <= load.frame)
				{
					continue;
				}
				Action build;
				if (scenes.TryGetValue(load.name, out build))
				{
					BeginScene();
					try
					{
						build();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					EndScene();
				}
				else
				{
					Debug.LogError("Level '" + load.name + "' couldn't be loaded: no scene of that name is registered.");
				}
				load.built = true;
				load.frame = Time.s_Frame;
			}
		}

		internal static AsyncOperation QueueLoad(string name)
		{
			SceneLoad load = new SceneLoad { name = name, op = new AsyncOperation(), frame = Time.s_Frame };
			loads.Add(load);
			return load.op;
		}

		static void Compact()
		{
			coroutines.RemoveAll(c => c.done);
			if (dirty)
			{
				objects.RemoveAll(o => o.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
				dirty = false;
			}
		}

		// ---- lifecycle ----

		// Invokes a game method; an exception is logged and the loop goes on, as in Unity.
		internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Awake once.
		static void Awaken(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				if (b.M.Awake != null)
				{
					Call(b, b.M.Awake, null);
				}
			}
		}

		// The behaviours of go and its children; with activeOnly, inactive children (and theirs) are left out.
		static List<MonoBehaviour> Collect(GameObject go, bool activeOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Collect(go.transform, activeOnly, list);
			return list;
		}

		static void Collect(Transform t, bool activeOnly, List<MonoBehaviour> list)
		{
			foreach (Component c in t.m_GameObject.components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
				{
					list.Add(b);
				}
			}
			foreach (Transform child in t.children)
			{
				if (!activeOnly || child.m_GameObject.m_Active)
				{
					Collect(child, activeOnly, list);
				}
			}
		}

		// A behaviour just added to its GameObject by AddComponent (not during Instantiate's copying).
		internal static void Added(MonoBehaviour b)
		{
			if (building > 0)
			{
				pending.Add(b);
			}
			else if (b.gameObject.Live)
			{
				Awaken(b);
			}
		}

		// go has just become live (or is a fresh clone): Awake for its live behaviours.
		internal static void Activated(GameObject go)
		{
			foreach (MonoBehaviour b in Collect(go, true))
			{
				if (b.destroyed || !b.gameObject.Live)
				{
					continue;
				}
				if (building > 0 && !b.awoken)
				{
					pending.Add(b);
				}
				else
				{
					Awaken(b);
				}
			}
		}

		// go has just stopped being live: its coroutines stop.
		internal static void Deactivated(GameObject go)
		{
			foreach (MonoBehaviour b in Collect(go, true))
			{
				StopCoroutines(b, null);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed)
			{
				return;
			}
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go != null)
			{
				if (go.dying)
				{
					return;
				}
				go.dying = true;
				List<MonoBehaviour> list = Collect(go, false);
				foreach (MonoBehaviour b in list)
				{
					StopCoroutines(b, null);
				}
				foreach (MonoBehaviour b in list)
				{
					if (b.awoken && !b.destroyed && !b.destroyedSent)
					{
						b.destroyedSent = true;
						if (b.M.OnDestroy != null)
						{
							Call(b, b.M.OnDestroy, null);
						}
					}
				}
				Transform parent = go.transform.m_Parent;
				if (!ReferenceEquals(parent, null))
				{
					parent.children.Remove(go.transform);
					go.transform.m_Parent = null;
				}
				MarkDestroyed(go.transform);
			}
			else if (comp != null)
			{
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null)
				{
					StopCoroutines(b, null);
					if (b.awoken && !b.destroyedSent)
					{
						b.destroyedSent = true;
						if (b.M.OnDestroy != null)
						{
							Call(b, b.M.OnDestroy, null);
						}
					}
				}
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
				dirty = true;
			}
			else
			{
				o.destroyed = true;
			}
		}

		static void MarkDestroyed(Transform t)
		{
			GameObject go = t.m_GameObject;
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
			}
			dirty = true;
			foreach (Transform child in t.children)
			{
				MarkDestroyed(child);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { owner = b, routine = routine, name = name };
			if (routine == null || b.destroyed || !b.gameObject.Live)
			{
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Resume(co);
			return co;
		}

		// Those started under name, or all of them for null.
		internal static void StopCoroutines(MonoBehaviour b, string name)
		{
			foreach (Coroutine co in coroutines)
			{
				if (!co.done && ReferenceEquals(co.owner, b) && (name == null || co.name == name))
				{
					co.done = true;
				}
			}
		}

		static bool Due(Coroutine co)
		{
			if (co.owner.destroyed || !co.owner.gameObject.Live)
			{
				co.done = true;
				return false;
			}
			switch (co.kind)
			{
				case Coroutine.Wait.Frame:
					return Time.s_Frame > co.frame;
				case Coroutine.Wait.Seconds:
					return Time.s_Frame > co.frame && Time.s_Time >= co.until - 1e-5;
				case Coroutine.Wait.Operation:
					return ((AsyncOperation)co.waitOn).isDone;
			}
			return false;
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Resume(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.done)
			{
				return;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			object y = co.routine.Current;
			co.frame = Time.s_Frame;
			co.waitOn = null;
			// Anything yielded other than the three kinds below, including a Coroutine, waits just
			// one frame in this stub, unlike Unity, where yielding a started coroutine waits until
			// that coroutine finishes.
			co.kind = Coroutine.Wait.Frame;
			if (y is WaitForSeconds)
			{
				co.kind = Coroutine.Wait.Seconds;
				co.until = Time.s_Time + ((WaitForSeconds)y).seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				co.kind = Coroutine.Wait.EndOfFrame;
			}
			else if (y is AsyncOperation)
			{
				co.kind = Coroutine.Wait.Operation;
				co.waitOn = y;
			}
		}
	}

	// Message methods of one MonoBehaviour type, found once by reflection (public or private, declared or inherited).
	internal sealed class Messages
	{
		internal MethodInfo Awake, Start, Update, FixedUpdate, OnDestroy;

		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> byName = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static Messages For(Type t)
		{
			Messages m;
			if (!cache.TryGetValue(t, out m))
			{
				// Only these five messages are looked up, so LateUpdate, OnEnable, OnDisable and
				// the other Unity messages are never called in this stub, unlike Unity, which
				// calls them on behaviours that define them.
				m = new Messages();
				m.Awake = Find(t, "Awake", 0, false);
				m.Start = Find(t, "Start", 0, false);
				m.Update = Find(t, "Update", 0, false);
				m.FixedUpdate = Find(t, "FixedUpdate", 0, false);
				m.OnDestroy = Find(t, "OnDestroy", 0, false);
				cache[t] = m;
			}
			return m;
		}

		// A method taking no argument or one (SendMessage), or an IEnumerator one (StartCoroutine by name).
		internal static MethodInfo Method(Type t, string name, bool enumerator = false)
		{
			MethodInfo m;
			if (!byName.TryGetValue((t, name, enumerator), out m))
			{
				m = Find(t, name, 1, enumerator);
				byName[(t, name, enumerator)] = m;
			}
			return m;
		}

		static MethodInfo Find(Type t, string name, int maxArgs, bool enumerator)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && m.GetParameters().Length <= maxArgs && !m.IsGenericMethodDefinition
						&& (!enumerator || m.ReturnType == typeof(IEnumerator)))
					{
						return m;
					}
				}
			}
			return null;
		}

		// Arguments for m: none, or value converted to its parameter's type where a number is given for another.
		internal static object[] Args(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
			{
				return null;
			}
			Type p = ps[0].ParameterType;
			if (value != null && !p.IsInstanceOfType(value) && value is IConvertible && p.IsPrimitive)
			{
				value = Convert.ChangeType(value, p, System.Globalization.CultureInfo.InvariantCulture);
			}
			return new object[] { value };
		}
	}
}
