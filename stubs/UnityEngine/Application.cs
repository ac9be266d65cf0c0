// Stand-in for Unity's Application, PlayerPrefs, Resources and Debug (not Unity's code): a desktop player whose
// levels are built by registered scene builders, prefs in a text file under persistentDataPath, resources from a
// registered table or text files, and log lines on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer,
		IPhonePlayer,
		Android
	}

	public static class Application
	{
		// Recorded only: the host steps fixed frames of 1/30 s.
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

		// $PLAYER_DATA_DIR, or ./data; read (and created) on every access.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Directory.GetCurrentDirectory(), "data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Built on the next frame by the builder registered with Engine.RegisterScene; done on a later frame.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.QueueLoad(levelName);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}
	}

	// Kept in <persistentDataPath>/prefs.txt, one "key=value" a line; every change is written.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.IndexOf('=');
							if (eq > 0)
							{
								values[line.Substring(0, eq)] = line.Substring(eq + 1);
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Unload()
		{
			values = null;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key)
		{
			string v;
			return Values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values)
			{
				sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public static class Resources
	{
		// The registered table first; else a TextAsset from <AppContext.BaseDirectory>/Resources/<path>.<any extension>.
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (Engine.resources.TryGetValue(path, out asset))
			{
				return asset;
			}
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			TextAsset text = new TextAsset(File.ReadAllText(Directory.GetFiles(dir, Path.GetFileName(path) + ".*")[0]));
			text.name = Path.GetFileName(path);
			Engine.resources[path] = text;
			return text;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }

		// The exception's type and message, and the top of its stack.
		public static void LogException(Exception e)
		{
			string top = (e.StackTrace ?? "").Split('\n')[0].Trim();
			LogError(e.GetType().Name + ": " + e.Message + (top.Length > 0 ? " (" + top + ")" : ""));
		}

		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace('\n', ' '));
		}
	}
}
