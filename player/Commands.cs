// The start program's command reader: one line in, its output text out (the echo first). Input is
// applied for exactly one frame, then that frame runs; only `wait` runs more frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Commands
{
	static readonly string[] DoorNames = { "up", "left", "down", "right" };

	public string Execute(string line)
	{
		StringBuilder output = new StringBuilder("> " + line);
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			string result = words.Length == 0 ? null : Run(words);
			if (!string.IsNullOrEmpty(result))
			{
				output.Append('\n').Append(result);
			}
		}
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			output.Append("\nerror: ").Append(e.GetType().Name).Append(": ").Append(e.Message);
		}
		return output.ToString();
	}

	string Run(string[] words)
	{
		switch (words[0])
		{
			case "wait":
				if (words.Length < 2)
				{
					return "refused: wait <seconds>";
				}
				Wait(Number(words[1]));
				return null;
			case "tap":
				if (words.Length < 3)
				{
					return "refused: tap <x> <z>";
				}
				return Tap(new Vector3(Number(words[1]), 0, Number(words[2])));
			case "door":
				int dir = words.Length < 2 ? -1 : Array.IndexOf(DoorNames, words[1]);
				if (dir < 0)
				{
					return "refused: door up|left|down|right";
				}
				return Tap(RoomManager.Instance.doors[dir].transform.position);
			case "key":
				if (words.Length < 2 || (words[1] != "escape" && words[1] != "a"))
				{
					return "refused: key escape|a";
				}
				Engine.PressKey(words[1] == "escape" ? KeyCode.Escape : KeyCode.A);
				Engine.Step();
				return null;
			case "press":
				int dot = words.Length < 2 ? -1 : words[1].LastIndexOf('.');
				if (dot <= 0)
				{
					return "refused: press <Target>.<Method>";
				}
				return Press(words[1].Substring(0, dot), words[1].Substring(dot + 1));
			case "look":
				return Look();
			case "quit":
				return null;
			default:
				return "refused: unknown command " + words[0];
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>Steps frames of 1/30 s for that long, stopping early once the game asks to quit.</summary>
	static void Wait(float seconds)
	{
		int frames = (int)Math.Ceiling(seconds * 30f - 0.001f);
		for (int i = 0; i < frames && !Engine.QuitRequested; i++)
		{
			Engine.Step();
		}
	}

	/// <summary>A click at the screen point of a world point; the game's own raycast decides what it hits.</summary>
	static string Tap(Vector3 world)
	{
		Engine.Click(Camera.main.WorldToScreenPoint(world));
		Engine.Step();
		return null;
	}

	/// <summary>
	/// An NGUI button press: the public method on the active object named target, or else on the
	/// first active behaviour whose type is named target; refused unless a button calling it is
	/// shown with its collider on.
	/// </summary>
	static string Press(string target, string method)
	{
		MonoBehaviour behaviour = null;
		MethodInfo call = null;
		GameObject named = GameObject.Find(target);
		if (named != null)
		{
			foreach (MonoBehaviour b in named.GetComponents<MonoBehaviour>())
			{
				call = Method(b, method);
				if (call != null)
				{
					behaviour = b;
					break;
				}
			}
		}
		if (behaviour == null)
		{
			foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				MonoBehaviour b = (MonoBehaviour)o;
				if (b.GetType().Name == target)
				{
					behaviour = b;
					call = Method(b, method);
					break;
				}
			}
		}
		if (behaviour == null)
		{
			return "refused: no active " + target;
		}
		if (call == null)
		{
			return "refused: " + behaviour.GetType().Name + " has no public method " + method;
		}
		string refusal = ButtonRefusal(target + "." + method) ?? ButtonRefusal(behaviour.GetType().Name + "." + method);
		if (refusal != null)
		{
			return refusal;
		}
		call.Invoke(behaviour, null);
		Engine.Step();
		return null;
	}

	static MethodInfo Method(MonoBehaviour b, string name)
	{
		return b.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
	}

	/// <summary>Null once one button calling the method is shown with its collider on.</summary>
	static string ButtonRefusal(string key)
	{
		List<GameObject> buttons;
		if (UiScene.Buttons == null || !UiScene.Buttons.TryGetValue(key, out buttons))
		{
			return null;
		}
		string refusal = "refused: button " + key + " is not shown";
		foreach (GameObject button in buttons)
		{
			if (button == null || !button.activeInHierarchy)
			{
				continue;
			}
			Collider collider = button.GetComponent<Collider>();
			if (collider == null || collider.enabled)
			{
				return null;
			}
			refusal = "refused: button " + key + " is disabled";
		}
		return refusal;
	}

	/// <summary>What the screen shows, one item a line (the README's `look` format).</summary>
	static string Look()
	{
		List<string> lines = new List<string>();
		lines.Add("state " + GameManager.State);
		lines.Add("score " + ScoreManager.Score);
		lines.Add("multiplier " + ScoreManager.Multiplier);
		PlayerSaveData save = GameManager.Instance.SaveData;
		lines.Add("hammers " + (save != null ? save.Retries : 0));

		Vector3 at = Vector3.zero;
		SwarmBase[] bodies = UnityEngine.Object.FindObjectsOfType<SwarmBase>();
		if (bodies.Length > 0)
		{
			at = bodies[0].transform.position;
		}
		lines.Add("swarm " + SwarmManager.Instance.State + " at " + Round(at.x) + " " + Round(at.z));

		Room room = RoomManager.Instance.CurrentRoom;
		lines.Add(room != null ? "room " + int.Parse(room.name.Substring(room.name.Length - 2)) + " " + room.roomType : "room none");

		int pellets = 0;
		foreach (Pellet p in UnityEngine.Object.FindObjectsOfType<Pellet>())
		{
			if (p.isAlive)
			{
				pellets++;
			}
		}
		lines.Add("pellets " + pellets);

		// Each living enemy, the power pellet and the helpers, so a script can see chases and the power-up.
		List<string> dangers = new List<string>();
		foreach (Enemy e in UnityEngine.Object.FindObjectsOfType<Enemy>())
		{
			if (e.Alive)
			{
				dangers.Add("enemy " + e.name + " " + e._state + " at " + Round(e.transform.position.x) + " " + Round(e.transform.position.z));
			}
		}
		foreach (EnemyChaser e in UnityEngine.Object.FindObjectsOfType<EnemyChaser>())
		{
			if (e.Alive)
			{
				dangers.Add("enemy chaser " + e._state + " at " + Round(e.transform.position.x) + " " + Round(e.transform.position.z));
			}
		}
		lines.Add("enemies " + dangers.Count);
		foreach (PowerPellet p in UnityEngine.Object.FindObjectsOfType<PowerPellet>())
		{
			if (p.Alive)
			{
				dangers.Add("power pellet at " + Round(p.transform.position.x) + " " + Round(p.transform.position.z));
			}
		}
		int helpers = 0;
		Vector3 sum = Vector3.zero;
		foreach (Swarmling s in UnityEngine.Object.FindObjectsOfType<Swarmling>())
		{
			if (s._state != Swarmling.States.Inactive)
			{
				helpers++;
				sum += s.transform.position;
			}
		}
		if (helpers > 0)
		{
			dangers.Add("helpers " + helpers + " around " + Round(sum.x / helpers) + " " + Round(sum.z / helpers));
		}
		lines.AddRange(dangers);

		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (Shown(label) && !string.IsNullOrEmpty(label.text))
			{
				lines.Add("label " + PathOf(label.transform) + ": " + label.text.Replace("\n", "\\n"));
			}
		}
		foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>())
		{
			if (Shown(sprite) && !string.IsNullOrEmpty(sprite.spriteName))
			{
				lines.Add("sprite " + PathOf(sprite.transform) + ": " + sprite.spriteName);
			}
		}
		foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
		{
			if (slider.gameObject.activeInHierarchy)
			{
				lines.Add("slider " + PathOf(slider.transform) + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
			}
		}
		return string.Join("\n", lines);
	}

	/// <summary>A widget is on screen while active in the hierarchy and not faded out (alpha 0).</summary>
	static bool Shown(UIWidget widget)
	{
		return widget.gameObject.activeInHierarchy && widget.alpha > 0f;
	}

	static string Round(float v)
	{
		float r = (float)Math.Round(v, 1, MidpointRounding.AwayFromZero);
		return (r == 0f ? 0f : r).ToString("0.0", CultureInfo.InvariantCulture);
	}

	static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			path = p.name + "/" + path;
		}
		return path;
	}
}
