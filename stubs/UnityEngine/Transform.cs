/*
 * Parent-relative transform keeping a children list, with world position, rotation and scale found
 * by walking up the parents, and a Find that builds missing paths.
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>Position, rotation and scale of an object, relative to its parent.</summary>
	public class Transform : Component, IEnumerable {
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform() { }

		// ---- hierarchy ----
		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (p == parentField) return;
			Vector3 pos = position, sc = lossyScale; Quaternion rot = rotation;
			if (parentField != null) parentField.children.Remove(this);
			parentField = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
			}
			gameObject.RefreshTree();
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }
		public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>The child at the relative path; a missing path is made of placeholders.</summary>
		public Transform Find(string name) {
			// Unity's Transform.Find returns null for a missing child; here each missing segment
			// becomes a new placeholder object, so the result is never null.
			var t = this;
			foreach (var seg in name.Split('/')) {
				Transform next = null;
				foreach (var c in t.children) if (c.name == seg) { next = c; break; }
				if (next == null) {
					var go = new GameObject(seg) { isPlaceholder = true };
					go.transform.parentField = t;
					t.children.Add(go.transform);
					next = go.transform;
				}
				t = next;
			}
			return t;
		}
		/// <summary>"/A/B/C" path of the object.</summary>
		public string GetPath() { return (parentField == null ? "" : parentField.GetPath()) + "/" + name; }

		// ---- world space ----
		public Vector3 position {
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 p) {
			var v = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentField == null ? v : parentField.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentField != null) p = parentField.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		// ---- moving ----
		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }
		/// <summary>Turns about the object's own axes by Euler angles in degrees.</summary>
		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		/// <summary>Turns about the local axis by an angle in radians.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis); }
	}
}
