/*
 * Engine object base whose equality treats destroyed objects as null, with a destroy queue emptied
 * by FlushDestroyed at frame end, and an Instantiate that copies the whole hierarchy and remaps
 * references into the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>Base of every engine object: name, id, the engine's null for destroyed objects, Instantiate, Destroy.</summary>
	public class Object {
		static int nextId;
		static readonly List<Object> destroyQueue = new List<Object>();
		readonly int id = ++nextId;
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- Destroy ----
		public static void Destroy(Object obj) {
			if (!IsNull(obj) && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		internal static void FlushDestroyed() {
			while (destroyQueue.Count > 0) {
				var list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in list) if (!o.destroyed) DestroyNow(o);
			}
		}
		internal static void ClearDestroyQueue() { destroyQueue.Clear(); }

		internal static void DestroyNow(Object o) {
			var go = o as GameObject;
			if (go != null) { go.DestroyTree(); return; }
			var c = o as Component;
			if (c != null && !(c is Transform)) c.gameObject.RemoveComponent(c);
			o.destroyed = true;
		}

		/// <summary>
		/// Marks the root of the object's hierarchy, where Unity applies DontDestroyOnLoad only to
		/// root objects and warns for a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keep = true;
		}

		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
		public static Object[] FindObjectsOfType(Type type) {
			var r = new List<Object>();
			foreach (var go in GameObject.all) {
				if (!go.InScene || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}

		// ---- Instantiate: deep copy of the hierarchy and of the components' fields ----
		public static Object Instantiate(Object original) {
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = CloneTree(srcGo, null, map);
			foreach (var pair in map) {
				var c = pair.Key as Component;
				if (c != null && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			copy.name = srcGo.name + "(Clone)";
			copy.RefreshTree();
			return map[original];
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var o = Instantiate(original);
			var t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position; t.rotation = rotation;
			return o;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelf; go.isPlaceholder = src.isPlaceholder;
			map[src] = go;
			var st = src.transform; var t = go.transform;
			map[st] = t;
			t.parentField = parent;
			if (parent != null) parent.children.Add(t);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (var c in src.components) {
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var ch in st.children.ToArray()) CloneTree(ch.gameObject, t, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			// Copies every instance field, private and non-serialized ones too, where Unity copies
			// only serialized fields and leaves the rest at their defaults.
			for (var type = src.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(Behaviour); type = type.BaseType) {
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			var b = src as Behaviour;
			if (b != null) ((Behaviour)dst).enabledField = b.enabledField;
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			var o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var arr = v as Array;
			if (arr != null) {
				var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(Remap(arr.GetValue(i), map), i);
				return na;
			}
			if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in (IList)v) nl.Add(Remap(e, map));
				return nl;
			}
			return v;
		}
	}
}
