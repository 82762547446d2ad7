/*
 * Components, and scripts whose lifecycle methods and messages are found by reflection and called
 * by name, with coroutines stepped once a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>A part of a GameObject.</summary>
	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component {
		internal bool enabledField = true;
		public bool enabled {
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				var b = this as MonoBehaviour;
				if (b != null && !destroyed) b.Refresh(go.activeInHierarchy);
			}
		}
	}

	/// <summary>Script base: its lifecycle methods (private too) are found by name and called by the player loop.</summary>
	public class MonoBehaviour : Behaviour {
		static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal bool awoken, started, onEnabled;
		readonly List<Routine> routines = new List<Routine>();

		internal static MonoBehaviour[] Live() { return live.ToArray(); }
		internal static void ClearAll() { live.Clear(); }
		internal bool Runs { get { return !destroyed && enabledField && onEnabled && go.activeInHierarchy; } }

		internal void Refresh(bool act) {
			if (act && !awoken) {
				awoken = true;
				live.Add(this);
				Call("Awake");
				act = !destroyed && go.activeInHierarchy;
			}
			bool want = act && enabledField;
			if (want && !onEnabled) { onEnabled = true; Call("OnEnable"); }
			else if (!want && onEnabled) {
				onEnabled = false;
				Call("OnDisable");
				if (!act) routines.Clear();
			}
		}
		internal void Kill() {
			if (destroyed) return;
			if (onEnabled) { onEnabled = false; Call("OnDisable"); }
			if (awoken) Call("OnDestroy");
			destroyed = true;
			routines.Clear();
			live.Remove(this);
		}

		static MethodInfo Find(Type type, string name) {
			Dictionary<string, MethodInfo> d;
			if (!methods.TryGetValue(type, out d)) methods[type] = d = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (d.TryGetValue(name, out m)) return m;
			for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			return d[name] = m;
		}
		/// <summary>
		/// Calls the named method with no argument or the one given; logs what it throws, as the engine
		/// does. A method that needs a value and is sent none is refused with an error line.
		/// </summary>
		internal bool Call(string name, object arg = null) {
			var m = Find(GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			if (arg == null && ps.Length == 1 && ps[0].ParameterType.IsValueType) {
				Debug.LogError("Failed to call function " + name + " of class " + GetType().Name + ": it needs a parameter and none was sent.");
				return true;
			}
			try {
				var r = m.Invoke(this, ps.Length == 0 ? null : new[] { arg });
				if (r is IEnumerator) StartCoroutine((IEnumerator)r);
			} catch (Exception e) {
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
			}
			return true;
		}

		// ---- coroutines ----
		class Routine {
			public IEnumerator it;
			public int frame;
		}
		/// <summary>Runs the routine to its first yield; each yield resumes it after the next frame's Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			var r = new Routine { it = routine };
			routines.Add(r);
			Step(r);
			return new Coroutine();
		}

		/// <summary>
		/// The value a routine yields is never read: WaitForSeconds, another coroutine or null all
		/// resume it on the next frame, while Unity waits for what is yielded.
		/// </summary>
		void Step(Routine r) {
			bool more;
			try { more = r.it.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { routines.Remove(r); return; }
			r.frame = Time.renderedFrameCount;
		}
		internal static void StepCoroutines() {
			foreach (var b in Live()) {
				if (b.destroyed || !b.go.activeInHierarchy) continue;
				foreach (var r in b.routines.ToArray()) if (r.frame < Time.renderedFrameCount && b.routines.Contains(r)) b.Step(r);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { }

	// ---- attributes the scripts carry ----
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HideInInspector : Attribute { }
}
