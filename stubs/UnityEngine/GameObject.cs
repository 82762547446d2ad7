/*
 * Scene objects with activation, components, messages and lookup by path or tag, kept in one
 * static list that Find and the tag search scan.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>An object in the scene: a Transform, components, activation, tag, layer.</summary>
	public sealed class GameObject : Object {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true, keep, asset;
		/// <summary>True on objects made by a Find of a missing path, or a blank resource.</summary>
		public bool isPlaceholder;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		/// <summary>The scene's root objects (not assets, not destroyed).</summary>
		public static IEnumerable<GameObject> roots {
			get { foreach (var go in all.ToArray()) if (go.transform.parent == null && go.InScene) yield return go; }
		}
		internal bool InScene { get { return !destroyed && !transform.root.gameObject.asset; } }

		// ---- activation ----
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy {
			get {
				if (!activeSelfField || destroyed) return false;
				var p = transform.parent;
				return p == null ? !asset : p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value) {
			if (activeSelfField == value) return;
			activeSelfField = value;
			RefreshTree();
		}
		public void SetActiveRecursively(bool state) {
			SetFlag(transform, state);
			RefreshTree();
		}
		static void SetFlag(Transform t, bool state) {
			t.gameObject.activeSelfField = state;
			foreach (var c in t.children) SetFlag(c, state);
		}
		/// <summary>Runs Awake/OnEnable/OnDisable where the activation of this subtree changed.</summary>
		internal void RefreshTree() {
			if (destroyed) return;
			bool act = activeInHierarchy;
			foreach (var c in components.ToArray()) {
				var b = c as MonoBehaviour;
				if (b != null && !b.destroyed) b.Refresh(act && activeInHierarchy);
			}
			foreach (var ch in transform.children.ToArray()) ch.gameObject.RefreshTree();
		}

		// ---- components ----
		public Component AddComponent(Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (Own(rc.type) == null) AddComponent(rc.type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.GetValue(c) != null) continue;
				if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
			var b = c as MonoBehaviour;
			if (b != null) b.Refresh(activeInHierarchy);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		Component Own(Type type) {
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		/// <summary>The first component of the type; a placeholder lacking it gets a blank one.</summary>
		public Component GetComponent(Type type) {
			var c = Own(type);
			// On a placeholder a missing component is added and returned, where Unity returns
			// null.
			if (c == null && isPlaceholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() {
			var r = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T) r.Add((T)(object)c);
			return r.ToArray();
		}
		public Component GetComponentInChildren(Type type) {
			var c = FindInChildren(transform, type);
			if (c == null && isPlaceholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
			return c;
		}
		static Component FindInChildren(Transform t, Type type) {
			if (!t.gameObject.activeInHierarchy && !t.gameObject.asset) return null;
			var c = t.gameObject.Own(type);
			if (c != null) return c;
			foreach (var ch in t.children) if ((c = FindInChildren(ch, type)) != null) return c;
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var r = new List<T>();
			Collect(transform, includeInactive, r);
			return r.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> r) {
			if (!inactive && !t.gameObject.activeInHierarchy) return;
			r.AddRange(t.gameObject.GetComponents<T>());
			foreach (var ch in t.children) Collect(ch, inactive, r);
		}

		internal void RemoveComponent(Component c) {
			var b = c as MonoBehaviour;
			if (b != null) b.Kill();
			c.destroyed = true;
			components.Remove(c);
		}
		internal void DestroyTree() {
			var p = transform.parent;
			if (p != null) p.children.Remove(transform);
			transform.parentField = null;
			Kill();
		}
		void Kill() {
			foreach (var ch in transform.children.ToArray()) ch.gameObject.Kill();
			foreach (var c in components.ToArray()) { var b = c as MonoBehaviour; if (b != null) b.Kill(); c.destroyed = true; }
			destroyed = true;
			all.Remove(this);
		}

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool got = false;
			for (var t = transform; t != null; t = t.parent) got |= t.gameObject.Deliver(methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
		}
		bool Deliver(string methodName, object value) {
			bool got = false;
			foreach (var c in components.ToArray()) {
				var b = c as MonoBehaviour;
				if (b != null && !b.destroyed && b.Call(methodName, value)) got = true;
			}
			return got;
		}

		// ---- finding ----
		/// <summary>The active object at the path (a name, "A/B" anywhere, or "/A/B" from the root); a missing path becomes a placeholder.</summary>
		public static GameObject Find(string name) {
			bool rooted = name.StartsWith("/");
			var segs = name.Trim('/').Split('/');
			foreach (var go in all.ToArray()) {
				if (!go.InScene || !go.activeInHierarchy) continue;
				var t = go.transform; int i = segs.Length - 1;
				while (i >= 0 && t != null && t.name == segs[i]) { t = t.parent; i--; }
				if (i < 0 && (!rooted || t == null)) return go;
			}
			// With no active match, the first path segment becomes a placeholder root and the rest
			// of the path is taken below it, where Unity's Find returns null.
			GameObject root = null;
			foreach (var r in roots) if (r.name == segs[0]) { root = r; break; }
			if (root == null) root = new GameObject(segs[0]) { isPlaceholder = true };
			var found = segs.Length == 1 ? root : root.transform.Find(string.Join("/", segs, 1, segs.Length - 1)).gameObject;
			return found.activeInHierarchy ? found : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			var r = new List<GameObject>();
			foreach (var go in all) if (go.tag == tag && go.InScene && go.activeInHierarchy) r.Add(go);
			return r.ToArray();
		}
	}
}
