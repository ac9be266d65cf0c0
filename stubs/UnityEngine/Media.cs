// Stand-in for Unity's rendering, animation, particle, audio and asset types (not Unity's code): placeholders
// that only hold their state (nothing is drawn or heard), plus the inspector attributes and Social.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;

		public Material(string name)
		{
			this.name = name;
		}

		public void SetColor(string property, Color c) { }
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;

		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public enum PlayMode
	{
		StopSameLayer,
		StopAll
	}

	public class AnimationState
	{
		public float speed = 1f;
		public float time;
		public float length = 1f;
	}

	// States are made on demand by name.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					states[name] = s;
				}
				return s;
			}
		}
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	// isPlaying from Play until Stop, or until the clip's length in game seconds when not looping.
	// Play logs the channel (the object's name), the clip and the volume, so the routing shows.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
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
	}

	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text)
		{
			content = text;
		}

		public string text { get { return content; } }
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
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
		string id { get; }
		bool completed { get; }
	}
}
