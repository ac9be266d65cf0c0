// Stand-in for Unity's rendering, animation, particle, audio and asset types (not Unity's code): placeholders
// that only hold their state (nothing is drawn or heard), plus the inspector attributes and Social.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		[SerializeField] Material shared;
		// Not serialized: each clone makes its own copy on first use of `material`, as in Unity.
		bool ownMaterial;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; }
		}

		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					shared = shared == null ? new Material() : new Material(shared);
					ownMaterial = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				ownMaterial = true;
			}
		}

		public Material[] materials
		{
			get { return new Material[] { material }; }
			set { material = value != null && value.Length > 0 ? value[0] : null; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);

		public Material()
		{
			name = "Material";
		}

		public Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string property, Color c) { colors[property] = c; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public void SetFloat(string property, float f) { floats[property] = f; }
		public float GetFloat(string property) { float f; return floats.TryGetValue(property, out f) ? f : 0f; }
	}

	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public Color startColor = Color.white;
		// Not serialized: a fresh system (or clone) plays if playOnAwake.
		bool? playing;
		int emitted;

		public bool isPlaying { get { return playing ?? playOnAwake; } }
		public int particleCount { get { return emitted; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { emitted = 0; }
		public void Emit(int count) { emitted += count; }
	}

	public enum PlayMode
	{
		StopSameLayer,
		StopAll
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public float length = 1f;
		public bool enabled;
		public float weight;
		public WrapMode wrapMode;
		internal bool playing;

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	// States are made on demand by name; Play marks one playing until Stop.
	public class Animation : Behaviour, IEnumerable
	{
		public WrapMode wrapMode;
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState { name = name, wrapMode = wrapMode };
					states[name] = s;
				}
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
				{
					if (s.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public int GetClipCount() { return states.Count; }

		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		public bool Play(string name, PlayMode mode)
		{
			Stop();
			AnimationState s = this[name];
			s.playing = true;
			s.enabled = true;
			s.weight = 1f;
			s.time = 0f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
			{
				Stop(s);
			}
		}

		public void Stop(string name) { Stop(this[name]); }

		static void Stop(AnimationState s)
		{
			s.playing = false;
			s.enabled = false;
			s.time = 0f;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			return states.TryGetValue(name, out s) && s.playing;
		}

		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public static AudioClip Create(string name, float length) { return new AudioClip(name, length); }
	}

	// isPlaying from Play until Stop, or until the clip's length in game seconds when not looping.
	// Play logs the channel (the object's name), the clip and the volume, so the routing shows.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake;
		bool playing;
		float startTime;

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			Debug.Log("[Audio] " + name + " plays " + (clip != null ? clip.name : "nothing") + " at volume " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text)
		{
			content = text;
		}

		public string text { get { return content; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content ?? ""); } }
		public override string ToString() { return content; }
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type requiredType;

		public RequireComponent(Type type)
		{
			requiredType = type;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	// No platform: achievements load empty at once.
	public static class Social
	{
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}
}
