using System;
using System.Collections.Generic;
using UnityEngine;

namespace IceEngine.Timer {
	/// <summary>A running timer: ticks every interval, count times, then completes and is gone.</summary>
	public class TimerObj {
		internal float interval, elapsed;
		internal int count;
		internal Action onTick, onComplete;
		internal bool ignoreTimeScale, paused, disposed;

		public void Pause() {
			paused = true;
		}

		public void Resume() {
			paused = false;
		}

		/// <summary>Runs again from the start of the current interval (a disposed timer stays gone).</summary>
		public void Start() {
			elapsed = 0;
			paused = false;
		}

		public void Dispose() {
			disposed = true;
			IceTimer.timers.Remove(this);
		}

		internal void Tick(float dt) {
			if (paused || disposed) {
				return;
			}
			elapsed += dt;
			if (elapsed < interval) {
				return;
			}
			elapsed -= interval;
			if (onTick != null) {
				onTick();
			}
			// A tick that disposed its own timer cancels the completion.
			if (--count <= 0 && !disposed) {
				Dispose();
				if (onComplete != null) {
					onComplete();
				}
			}
		}
	}

	/// <summary>
	/// Timers and per-frame handlers, driven by a hidden behaviour on a DontDestroyOnLoad object,
	/// so they advance with the player loop (plain time: they know nothing of the game's pause).
	/// </summary>
	public static class IceTimer {
		internal static readonly List<TimerObj> timers = new List<TimerObj>();
		private static readonly List<Action> updateHandlers = new List<Action>();
		private static readonly List<Action> fixedUpdateHandlers = new List<Action>();
		private static IceTimerRunner runner;

		/// <summary>ignoreTimeScale: counts unscaled time.</summary>
		public static TimerObj Start(float interval, int count, Action onTick, Action onComplete = null, bool ignoreTimeScale = false) {
			Run();
			var t = new TimerObj { interval = interval, count = count, onTick = onTick, onComplete = onComplete, ignoreTimeScale = ignoreTimeScale };
			timers.Add(t);
			return t;
		}

		public static void Destroy(TimerObj timer) {
			if (timer != null) {
				timer.Dispose();
			}
		}

		public static void DestroyAll() {
			foreach (var t in timers) {
				t.disposed = true;
			}
			timers.Clear();
		}

		/// <summary>Calls handler every frame; adding the same handler again does nothing.</summary>
		public static void AddUpdateHandler(Action handler) {
			Run();
			if (!updateHandlers.Contains(handler)) {
				updateHandlers.Add(handler);
			}
		}

		/// <summary>Calls handler every fixed step; adding the same handler again does nothing.</summary>
		public static void AddFixedUpdateHandler(Action handler) {
			Run();
			if (!fixedUpdateHandlers.Contains(handler)) {
				fixedUpdateHandlers.Add(handler);
			}
		}

		private static void Run() {
			if (runner == null) {
				var go = new GameObject("IceTimer");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<IceTimerRunner>();
			}
		}

		internal sealed class IceTimerRunner : MonoBehaviour {
			void Update() {
				foreach (var t in timers.ToArray()) {
					t.Tick(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
				}
				foreach (var h in updateHandlers.ToArray()) {
					h();
				}
			}

			void FixedUpdate() {
				foreach (var h in fixedUpdateHandlers.ToArray()) {
					h();
				}
			}

			// Gone only when everything is torn down: nothing of the old world keeps running.
			void OnDestroy() {
				DestroyAll();
				updateHandlers.Clear();
				fixedUpdateHandlers.Clear();
			}
		}
	}
}
