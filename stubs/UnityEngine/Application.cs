/*
 * Scene loading, resources, a camera and audio for the host: levels are builders registered by
 * name, and no sound is ever played.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	/// <summary>Levels are builders the host registers by name; loading keeps DontDestroyOnLoad objects.</summary>
	public static class Application {
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static string pending;
		static AsyncOperation pendingOp;
		public static string loadedLevelName { get; private set; } = "";
		public static bool isQuitting { get; private set; }
		public static int targetFrameRate = 60;

		public static void RegisterLevel(string name, Action build) { levels[name] = build; }
		public static void LoadLevel(string name) {
			pending = name;
			if (!PlayerLoop.inFrame) FlushLoad();
		}
		public static AsyncOperation LoadLevelAsync(string name) {
			var op = pendingOp = new AsyncOperation();
			LoadLevel(name);
			return op;
		}
		internal static void FlushLoad() {
			if (pending == null) return;
			var name = pending; var op = pendingOp;
			pending = null; pendingOp = null;
			Action build;
			if (!levels.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' is not registered"); return; }
			foreach (var go in new List<GameObject>(GameObject.roots)) if (!go.keep) Object.DestroyNow(go);
			loadedLevelName = name;
			build();
			Console.WriteLine("Loaded level " + name);
			if (op != null) op.isDone = true;
		}
		internal static void ClearState() { pending = null; pendingOp = null; loadedLevelName = ""; isQuitting = false; }

		public static void Quit() { isQuitting = true; Console.WriteLine("Application.Quit"); }
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1 : 0; } }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	/// <summary>Serves what the host registered, then text files under Resources/ beside the program, else a blank placeholder prefab.</summary>
	public static class Resources {
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Keeps obj as the asset at path; a GameObject leaves the scene (an asset: no Find, no lifecycle).</summary>
		public static void Register(string path, Object obj) {
			var go = obj as GameObject;
			if (go != null) { go.asset = true; go.RefreshTree(); }
			assets[path] = obj;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// A path with nothing registered and no file under Resources gives a blank placeholder
		/// GameObject, cached under that path, so a request for Object or GameObject gets it
		/// instead of the null Unity returns.
		/// </summary>
		public static Object Load(string path, Type type) {
			Object o;
			if (!assets.TryGetValue(path, out o)) {
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				var dir = Path.GetDirectoryName(file);
				string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*") : new string[0];
				if (found.Length > 0) o = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(found[0]) };
				else if (type == typeof(TextAsset)) return null;
				else {
					var go = new GameObject(Path.GetFileName(path)) { isPlaceholder = true };
					go.asset = true;
					o = go;
				}
				assets[path] = o;
			}
			return type.IsInstanceOfType(o) ? o : null;
		}
	}

	/// <summary>A camera with a fixed orthographic projection onto a Screen.width x Screen.height screen.</summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5;

		/// <summary>The first enabled, active camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (var go in GameObject.all)
					if (go.tag == "MainCamera" && go.InScene && go.activeInHierarchy)
						foreach (var c in go.GetComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		float PixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 p) {
			var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(Screen.width / 2f + v.x * PixelsPerUnit, Screen.height / 2f + v.y * PixelsPerUnit, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			var v = new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, p.z);
			return transform.position + transform.rotation * v;
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
	}

	// ---- audio: state only, there is no audio device ----
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object {
		public float length;
	}
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool mute, loop;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play and PlayDelayed ignore the clip and the delay and only set isPlaying, which stays
		/// true until Stop or Pause, while Unity clears it when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
	}
}
