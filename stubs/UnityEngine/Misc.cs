// Stand-in for the game engine (UnityEngine): console log, preferences, application details and the frame clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Writes to standard error; standard output is the host's screen.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(Describe(message));
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + Describe(message));
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + Describe(message));
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
		}

		private static string Describe(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	/// <summary>
	/// Typed key/value preferences, kept in playerprefs.json under Application.persistentDataPath.
	/// The file is read on first use and again whenever that path changes (unsaved values are then
	/// dropped); Save writes it.
	/// </summary>
	public static class PlayerPrefs
	{
		private class PrefsFile
		{
			public Dictionary<string, float> Floats { get; set; }
			public Dictionary<string, string> Strings { get; set; }
		}

		private const string FileName = "playerprefs.json";
		private static string s_loadedPath;
		private static Dictionary<string, object> s_values = new Dictionary<string, object>();

		private static Dictionary<string, object> Values
		{
			get
			{
				var path = Path.Combine(Application.persistentDataPath, FileName);
				if (path != s_loadedPath)
				{
					s_loadedPath = path;
					s_values = new Dictionary<string, object>();
					if (File.Exists(path))
					{
						var file = JsonSerializer.Deserialize<PrefsFile>(File.ReadAllText(path));
						foreach (var pair in file.Floats)
							s_values[pair.Key] = pair.Value;
						foreach (var pair in file.Strings)
							s_values[pair.Key] = pair.Value;
					}
				}
				return s_values;
			}
		}

		/// <summary>
		/// A missing key, or one that holds a string, gives 0.
		/// </summary>
		public static float GetFloat(string key)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is float ? (float)value : 0f;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		/// <summary>
		/// A missing key, or one that holds a float, gives an empty string.
		/// </summary>
		public static string GetString(string key)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		/// <summary>
		/// Removes every key; the file follows on the next Save.
		/// </summary>
		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			var file = new PrefsFile
			{
				Floats = new Dictionary<string, float>(),
				Strings = new Dictionary<string, string>()
			};
			foreach (var pair in Values)
			{
				if (pair.Value is float)
					file.Floats[pair.Key] = (float)pair.Value;
				else
					file.Strings[pair.Key] = (string)pair.Value;
			}
			File.WriteAllText(s_loadedPath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public enum SystemLanguage
	{
		ChineseSimplified,
		ChineseTraditional,
		English,
		French,
		Japanese,
		Korean
	}

	public static class Application
	{
		/// <summary>
		/// The QUARENEX_DATA_PATH environment variable when set, else "save" under the current
		/// directory; read on every access and created when missing.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("QUARENEX_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Directory.GetCurrentDirectory(), "save");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// From the current UI culture; English for any language the enum does not name.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				var culture = CultureInfo.CurrentUICulture;
				switch (culture.TwoLetterISOLanguageName)
				{
					case "zh":
						return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") || culture.Name.EndsWith("MO")
							? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					case "fr":
						return SystemLanguage.French;
					case "ja":
						return SystemLanguage.Japanese;
					case "ko":
						return SystemLanguage.Korean;
					default:
						return SystemLanguage.English;
				}
			}
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}
	}

	/// <summary>
	/// The frame clock, moved on by EngineLoop.Step. Real time is the same frame time, so runs are
	/// repeatable.
	/// </summary>
	public static class Time
	{
		internal static int s_frameCount;
		internal static double s_time;
		internal static double s_realtime;

		public static float deltaTime { get; internal set; }

		public static float realtimeSinceStartup
		{
			get { return (float)s_realtime; }
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static int s_pendingScene = -1;

		/// <summary>
		/// As in the engine the load happens at the start of the next frame: every object is
		/// destroyed, then EngineLoop.BuildScene (set by the host) builds the scene anew.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex)
		{
			s_pendingScene = sceneBuildIndex;
		}
	}
}

namespace UnityEngine.Networking
{
}

namespace UnityEngine.Assertions
{
}
