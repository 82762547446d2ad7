using System;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>Box in world space made from local bounds through the transform (axis-aligned).</summary>
	static class WorldBox {
		internal static Bounds Of(Transform t, Vector3 center, Vector3 size) {
			var e = size * 0.5f;
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		/// <summary>Settable size of the art in the object's own space (blank: zero size).</summary>
		public Bounds localBounds;
		public Bounds bounds { get { return WorldBox.Of(transform, localBounds.center, localBounds.size); } }
	}
	public class MeshRenderer : Renderer { }

	public class Collider : Component {
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			float d; var b = bounds;
			if (!b.IntersectRay(ray, out d) || d > distance) return false;
			var p = ray.GetPoint(d);
			var n = Vector3.zero; float best = -1;
			for (int i = 0; i < 3; i++) {
				float r = b.extents[i] > 0 ? Math.Abs(p[i] - b.center[i]) / b.extents[i] : 0;
				if (r > best) { best = r; n = Vector3.zero; n[i] = p[i] < b.center[i] ? -1 : 1; }
			}
			hitInfo = new RaycastHit { point = p, normal = n, distance = d, collider = this };
			return true;
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return WorldBox.Of(transform, center, size); } }
	}
	/// <summary>Takes the bounds of the MeshRenderer beside it.</summary>
	public class MeshCollider : Collider {
		public override Bounds bounds { get { var r = gameObject.GetComponent<MeshRenderer>(); return r != null ? r.bounds : base.bounds; } }
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	/// <summary>Keeps the body's state; no solver moves it.</summary>
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		public bool isKinematic, useGravity = true;
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (isKinematic) return;
			switch (mode) {
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force) {
			var d = transform.position - position;
			float dist = d.magnitude;
			if (radius > 0 && dist > radius) return;
			var dir = (d + Vector3.up * upwardsModifier).normalized;
			AddForce(dir * force * (radius > 0 ? 1 - dist / radius : 1), mode);
		}
	}

	public struct ContactPoint {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider otherCollider { get; set; }
	}
	/// <summary>Collision data; made only by a direct call (there is no solver).</summary>
	public class Collision {
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		/// <summary>Hits of the ray against the active, enabled colliders in the layer mask, nearest first.</summary>
		static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			var hits = new List<RaycastHit>();
			foreach (var go in GameObject.all.ToArray()) {
				if (!go.InScene || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (var c in go.GetComponents<Collider>()) {
					RaycastHit h;
					if (c.enabled && c.Raycast(ray, out h, distance)) hits.Add(h);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			var hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
	}
}
