/*
 * Simplified colliders, renderers and rigidbodies whose shapes are all world axis-aligned boxes;
 * Physics.Step rests gravity bodies on mesh boxes and raises OnCollisionEnter on new overlaps, and
 * Raycast sorts slab-test hits by distance.
 */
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
			// An origin inside the box hits at distance 0 here, whereas Unity's raycasts do not
			// detect a collider that contains the ray's origin.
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

	/// <summary>Keeps the body's state; no solver integrates it (Physics.Step only rests it on the road).</summary>
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		public bool isKinematic, useGravity = true;
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (isKinematic) return;
			switch (mode) {
				// Velocity changes at once in this stub; Unity gathers forces and applies them in
				// the next physics step, so velocity read right after AddForce is unchanged there.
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
	/// <summary>Collision data, made by Physics.Step when two bodies start to overlap.</summary>
	public class Collision {
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		static Dictionary<Rigidbody, Vector3> lastPos = new Dictionary<Rigidbody, Vector3>();
		static HashSet<(Rigidbody, Rigidbody)> touching = new HashSet<(Rigidbody, Rigidbody)>();

		/// <summary>
		/// After each fixed step, with no solver: a non-kinematic body with gravity rests on the highest
		/// MeshCollider under it whose top is below its centre; two bodies whose colliders start to
		/// overlap each get OnCollisionEnter.
		/// </summary>
		internal static void Step() {
			var bodies = new List<(Rigidbody rb, Collider c)>();
			var meshes = new List<Bounds>();
			foreach (var go in GameObject.all.ToArray()) {
				if (!go.InScene || !go.activeInHierarchy) continue;
				Collider own = null;
				foreach (var c in go.GetComponents<Collider>()) {
					if (!c.enabled) continue;
					if (c is MeshCollider) meshes.Add(c.bounds);
					if (own == null) own = c;
				}
				var rbs = go.GetComponents<Rigidbody>();
				if (rbs.Length > 0 && own != null) bodies.Add((rbs[0], own));
			}
			foreach (var (rb, c) in bodies) {
				if (rb.isKinematic || !rb.useGravity) continue;
				Bounds b = c.bounds;
				float top = float.NegativeInfinity;
				foreach (var m in meshes)
					if (m.min.x < b.max.x && m.max.x > b.min.x && m.min.z < b.max.z && m.max.z > b.min.z && m.max.y < b.center.y && m.max.y > top) top = m.max.y;
				if (top > float.NegativeInfinity) rb.transform.position += new Vector3(0, top - b.min.y, 0);
			}
			var pos = new Dictionary<Rigidbody, Vector3>();
			var now = new HashSet<(Rigidbody, Rigidbody)>();
			for (int i = 0; i < bodies.Count; i++) {
				pos[bodies[i].rb] = bodies[i].rb.transform.position;
				for (int j = i + 1; j < bodies.Count; j++) {
					Bounds a = bodies[i].c.bounds, b = bodies[j].c.bounds;
					Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), overlap = hi - lo;
					if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0) continue;
					var pair = (bodies[i].rb, bodies[j].rb);
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					int axis = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
					Enter(bodies[i], bodies[j], axis, (lo + hi) * 0.5f);
					Enter(bodies[j], bodies[i], axis, (lo + hi) * 0.5f);
				}
			}
			lastPos = pos;
			touching = now;
		}

		static void Enter((Rigidbody rb, Collider c) self, (Rigidbody rb, Collider c) other, int axis, Vector3 point) {
			var normal = Vector3.zero;
			normal[axis] = self.c.bounds.center[axis] < other.c.bounds.center[axis] ? -1 : 1;
			// Relative velocity comes from how far each body moved since the last step, not from
			// Rigidbody velocities as in Unity.
			var info = new Collision {
				relativeVelocity = (Moved(self.rb) - Moved(other.rb)) / Time.fixedDeltaTime,
				contacts = new[] { new ContactPoint { point = point, normal = normal, otherCollider = other.c } }
			};
			self.c.gameObject.SendMessage("OnCollisionEnter", info, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The body's movement since the step before (none for a body new to the steps).</summary>
		static Vector3 Moved(Rigidbody rb) {
			Vector3 last;
			return lastPos.TryGetValue(rb, out last) ? rb.transform.position - last : Vector3.zero;
		}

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
