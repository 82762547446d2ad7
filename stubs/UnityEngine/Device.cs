/*
 * Input, screen, device info, logging and saved values, kept as state the host sets or in a JSON
 * file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine {

	public enum KeyCode {
		None = 0, Escape = 27, Home = 278, Menu = 319
	}

	/// <summary>Device input as state the host sets: keys and mouse buttons are down for the next frame only.</summary>
	public static class Input {
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static HashSet<int> pendDown = new HashSet<int>(), pendUp = new HashSet<int>(), mDown = new HashSet<int>(), mUp = new HashSet<int>(), held = new HashSet<int>();
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get; set; }
		public static Vector3 acceleration { get; set; }
		public static bool multiTouchEnabled { get; set; }

		public static void PressKey(KeyCode k) { pending.Add(k); }
		public static void SetMouse(int button, bool isDown, Vector3 position) {
			mousePosition = position;
			if (isDown) { pendDown.Add(button); held.Add(button); } else { pendUp.Add(button); held.Remove(button); }
		}
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return mDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return mUp.Contains(button); }
		public static bool GetMouseButton(int button) { return held.Contains(button) || mDown.Contains(button); }

		internal static void BeginFrame() {
			var t = down; down = pending; pending = t; pending.Clear();
			var d = mDown; mDown = pendDown; pendDown = d; pendDown.Clear();
			var u = mUp; mUp = pendUp; pendUp = u; pendUp.Clear();
		}
		internal static void Clear() {
			pending.Clear(); down.Clear(); pendDown.Clear(); pendUp.Clear(); mDown.Clear(); mUp.Clear(); held.Clear();
			mousePosition = Vector3.zero; touchCount = 0; acceleration = Vector3.zero; multiTouchEnabled = false;
		}
	}

	public static class Screen {
		public static int width = 960, height = 640;
	}

	public static class SystemInfo {
		public static string deviceModel { get { return Environment.MachineName; } }
		/// <summary>
		/// Gives the memory the .NET runtime may use, in megabytes, not the device's RAM that Unity
		/// reports.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	/// <summary>Log lines go to standard output (looked up at each call); errors to standard error.</summary>
	public static class Debug {
		public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}

	/// <summary>Saved values in a JSON file: env PLAYERPREFS_FILE, else the user's data folder. Set* write through.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> data;

		static string FilePath {
			get {
				var p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game", "playerprefs.json") : p;
			}
		}
		static Dictionary<string, object> Data {
			get {
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(FilePath)) {
					using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
						foreach (var p in doc.RootElement.EnumerateObject()) {
							var v = p.Value;
							if (v.ValueKind == JsonValueKind.String) data[p.Name] = v.GetString();
							else if (v.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) data[p.Name] = v.GetSingle();
							else data[p.Name] = v.GetInt32();
						}
				}
				return data;
			}
		}
		/// <summary>Drops the cache: the next use reads the file again (tests).</summary>
		public static void Reload() { data = null; }
		public static void Save() {
			var sb = new StringBuilder("{");
			foreach (var kv in Data) {
				if (sb.Length > 1) sb.Append(',');
				sb.Append("\n  ").Append(JsonSerializer.Serialize(kv.Key)).Append(": ");
				if (kv.Value is string) sb.Append(JsonSerializer.Serialize((string)kv.Value));
				else if (kv.Value is float) { var s = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture); sb.Append(s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s); }
				else sb.Append(kv.Value);
			}
			sb.Append("\n}\n");
			var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, sb.ToString());
		}
		/// <summary>
		/// Every Set rewrites the whole file at once, while Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object v) { Data[key] = v; Save(); }
		static T Get<T>(string key, T def) { object v; return Data.TryGetValue(key, out v) && v is T ? (T)v : def; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { object v; return Data.TryGetValue(key, out v) && v is int ? (int)v : Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void DeleteAll() { Data.Clear(); Save(); }
	}
}
