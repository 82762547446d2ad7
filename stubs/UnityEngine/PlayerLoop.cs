// Stand-in for the game engine's runtime (namespace UnityEngine), written from how the scripts call it.
// It keeps objects, transforms, components, the player loop (Awake, OnEnable, Start, FixedUpdate,
// Update, coroutines, LateUpdate, OnDisable, OnDestroy), levels, resources, input and saved prefs, with
// simulated, deterministic time (frames of 1/60 s, fixed steps of 0.02 s).
// Left out: renderer, audio device, physics solver (nothing is pushed apart, no velocity is
// integrated; after each fixed step Physics.Step only rests bodies with gravity on the road's mesh
// and sends OnCollisionEnter to bodies that start to overlap), animation, editor.
// Scenes and art that are not written come from placeholders: a Find of a missing path creates an
// empty object there, and GetComponent on such an object adds the asked component.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>Drives the frames: the host calls Frame/Run.</summary>
	public static class PlayerLoop {
		internal static bool inFrame;
		static double fixedAcc;

		public static void Frame() {
			inFrame = true;
			Time.Advance();
			Input.BeginFrame();
			foreach (var b in MonoBehaviour.Live()) {
				if (!b.started && b.Runs) { b.started = true; b.Call("Start"); }
			}
			fixedAcc += Time.deltaTime;
			while (fixedAcc >= Time.fixedDeltaTime - 1e-6) {
				fixedAcc -= Time.fixedDeltaTime;
				Time.inFixed = true;
				foreach (var b in MonoBehaviour.Live()) if (b.started && b.Runs) b.Call("FixedUpdate");
				Physics.Step();
				Time.inFixed = false;
			}
			foreach (var b in MonoBehaviour.Live()) if (b.started && b.Runs) b.Call("Update");
			MonoBehaviour.StepCoroutines();
			foreach (var b in MonoBehaviour.Live()) if (b.started && b.Runs) b.Call("LateUpdate");
			Object.FlushDestroyed();
			inFrame = false;
			Application.FlushLoad();
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Round(seconds * 60);
			for (int i = 0; i < frames && !Application.isQuitting; i++) Frame();
		}

		/// <summary>Sends OnApplicationFocus(focus) to every active behaviour.</summary>
		public static void Focus(bool focus) {
			foreach (var b in MonoBehaviour.Live()) if (b.gameObject.activeInHierarchy) b.Call("OnApplicationFocus", focus);
		}

		/// <summary>Destroys every scene object at once (DontDestroyOnLoad too) and clears time, input and the seed; levels and prefabs stay (tests).</summary>
		public static void Reset() {
			foreach (var go in new List<GameObject>(GameObject.roots)) Object.DestroyNow(go);
			MonoBehaviour.ClearAll();
			Object.ClearDestroyQueue();
			Time.Clear();
			Input.Clear();
			Application.ClearState();
			Random.seed = 0;
			fixedAcc = 0;
			inFrame = false;
		}
	}

	public static class Time {
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledDeltaTime { get { return 1f / 60; } }
		public static int renderedFrameCount { get; private set; }
		internal static bool inFixed;
		static float frameDelta;
		static double t;

		internal static void Advance() {
			renderedFrameCount++;
			frameDelta = 1 / 60f;
			t += 1 / 60.0;
			time = realtimeSinceStartup = (float)t;
		}

		internal static void Clear() {
			t = 0; time = realtimeSinceStartup = 0; renderedFrameCount = 0; frameDelta = 0;
		}
	}
}
