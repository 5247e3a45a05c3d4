// Stand-in for Unity's physics (Physics, Rigidbody, Collider, BoxCollider, Collision): colliders are
// world-aligned boxes, bodies move by their velocity, and a body is pushed out of the solid colliders
// that have no Rigidbody; bodies against bodies pass.
using System.Collections.Generic;

namespace UnityEngine {
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public struct ContactPoint {
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision {
		public ContactPoint[] contacts;
		public Collider collider { get { return contacts[0].otherCollider; } }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds {
			get {
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1;
		internal Vector3 force, moved;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Applied at the next physics step.
		/// </summary>
		public void AddRelativeForce(Vector3 f) { force += transform.TransformDirection(f); }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<long> touching = new HashSet<long>();

		/// <summary>
		/// Moves the bodies, pushes them out of the solid colliders that have no Rigidbody, then sends
		/// OnTriggerEnter or OnCollisionEnter for each pair of colliders that began to overlap. A moving
		/// body's box covers its whole path in the step.
		/// </summary>
		internal static void Simulate(float dt) {
			var colliders = new List<Collider>();
			foreach (GameObject go in Engine.Running())
				foreach (Component c in go.components) {
					if (c is Collider col && col.enabled) colliders.Add(col);
					if (!(c is Rigidbody rb)) continue;
					rb.moved = Vector3.zero;
					if (!rb.isKinematic) {
						rb.velocity += rb.force / rb.mass * dt;
						if (rb.useGravity) rb.velocity += gravity * dt;
						rb.moved = rb.velocity * dt;
						rb.transform.position += rb.moved;
						// Spin keeps its speed, as nothing damps it here, while Unity's Rigidbody
						// applies an angular drag of 0.05 by default.
						if (rb.angularVelocity.sqrMagnitude > 0)
							rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * Mathf.Rad2Deg * dt, rb.angularVelocity) * rb.transform.rotation;
					}
					rb.force = Vector3.zero;
				}

			int n = colliders.Count;
			var bodies = new Rigidbody[n];
			var boxes = new Bounds[n];
			for (int i = 0; i < n; i++) {
				bodies[i] = colliders[i].attachedRigidbody;
				Bounds b = colliders[i].bounds;
				if (bodies[i] != null) {
					Vector3 back = b.center - bodies[i].moved;
					Vector3 min = Vector3.Min(b.min, back - b.extents), max = Vector3.Max(b.max, back + b.extents);
					b = new Bounds((min + max) / 2, max - min);
				}
				boxes[i] = b;
			}
			var now = new HashSet<long>();
			var begun = new List<(Collider, Collider, Bounds, Bounds)>();
			for (int i = 0; i < n; i++) {
				if (bodies[i] == null) continue;
				for (int j = 0; j < n; j++) {
					if (j == i || bodies[j] == bodies[i] || (bodies[j] != null && j < i) || !boxes[i].Intersects(boxes[j])) continue;
					Collider a = colliders[i], b = colliders[j];
					long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
					now.Add(key);
					if (!touching.Contains(key)) begun.Add((a, b, boxes[i], boxes[j]));
					if (bodies[j] == null && !bodies[i].isKinematic && !a.isTrigger && !b.isTrigger) Push(bodies[i], a, b, boxes[i]);
				}
			}
			// A pair that stops overlapping drops out silently: no Stay or Exit messages are sent,
			// as Unity sends them.
			touching = now;
			foreach (var (a, b, boxA, boxB) in begun) {
				if (a.isTrigger || b.isTrigger) {
					Engine.Send(a.gameObject, "OnTriggerEnter", b);
					Engine.Send(b.gameObject, "OnTriggerEnter", a);
				}
				else {
					// A kinematic body meeting a collider without a Rigidbody also gets
					// OnCollisionEnter here, where Unity sends no collision message for that pair.
					Engine.Send(a.gameObject, "OnCollisionEnter", Contact(a, b, boxA, boxB));
					Engine.Send(b.gameObject, "OnCollisionEnter", Contact(b, a, boxB, boxA));
				}
			}
		}

		/// <summary>
		/// The point is the middle of the overlap; the normal is the axis of least overlap, pointing
		/// from the other collider toward this one.
		/// </summary>
		static Collision Contact(Collider self, Collider other, Bounds a, Bounds b) {
			Vector3 min = Vector3.Max(a.min, b.min), max = Vector3.Min(a.max, b.max);
			Vector3 overlap = max - min, away = a.center - b.center;
			Vector3 normal;
			if (overlap.x <= overlap.y && overlap.x <= overlap.z) normal = new Vector3(Mathf.Sign(away.x), 0, 0);
			else if (overlap.y <= overlap.z) normal = new Vector3(0, Mathf.Sign(away.y), 0);
			else normal = new Vector3(0, 0, Mathf.Sign(away.z));
			var contact = new ContactPoint { point = (min + max) / 2, normal = normal, thisCollider = self, otherCollider = other };
			return new Collision { contacts = new[] { contact } };
		}

		/// <summary>
		/// Pushes the body out of a solid collider along the contact normal, taken from the box of its
		/// path, and takes away the part of its velocity that goes into the collider.
		/// </summary>
		static void Push(Rigidbody body, Collider self, Collider other, Bounds path) {
			Bounds a = self.bounds, b = other.bounds;
			if (!a.Intersects(b)) return;
			Vector3 normal = Contact(self, other, path, b).contacts[0].normal;
			body.transform.position += normal * (Vector3.Dot(normal, b.center - a.center) + Vector3.Dot(Vector3.Scale(normal, normal), a.extents + b.extents));
			// Only the velocity into the collider is removed; no friction slows the sliding part,
			// whereas Unity's default physic material has friction.
			body.velocity -= normal * Mathf.Min(0, Vector3.Dot(body.velocity, normal));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
			RaycastHit hit;
			return Cast(origin, direction, 0, out hit, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
			return Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
			RaycastHit hit;
			return Cast(start, end - start, 0, out hit, Vector3.Distance(start, end), layerMask, QueryTriggerInteraction.UseGlobal);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		/// <summary>
		/// Tests the segment against the enabled colliders on the mask, each box grown by the radius;
		/// a box that holds the start is skipped.
		/// </summary>
		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query) {
			hit = new RaycastHit { distance = maxDistance };
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (GameObject go in Engine.Running()) {
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components) {
					if (!(c is Collider col) || !col.enabled || (col.isTrigger && query == QueryTriggerInteraction.Ignore)) continue;
					Bounds b = col.bounds;
					// Growing the box by the radius on every side sweeps a box rather than a
					// sphere, so near edges and corners this reports hits earlier than Unity, or
					// where Unity's sphere would pass by.
					b = new Bounds(b.center, b.size + Vector3.one * radius * 2);
					float distance;
					Vector3 normal;
					if (b.Contains(origin) || !Enter(origin, dir, b, out distance, out normal) || distance > hit.distance) continue;
					hit = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = col };
					found = true;
				}
			}
			return found;
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static bool Enter(Vector3 origin, Vector3 dir, Bounds b, out float distance, out Vector3 normal) {
			float near = 0, far = float.MaxValue;
			normal = Vector3.zero;
			distance = 0;
			for (int i = 0; i < 3; i++) {
				float o = Axis(origin, i), d = Axis(dir, i), min = Axis(b.min, i), max = Axis(b.max, i);
				if (Mathf.Abs(d) < 1e-8f) {
					if (o < min || o > max) return false;
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d, side = -1;
				if (t1 > t2) {
					float t = t1;
					t1 = t2;
					t2 = t;
					side = 1;
				}
				if (t1 > near) {
					near = t1;
					normal = new Vector3(i == 0 ? side : 0, i == 1 ? side : 0, i == 2 ? side : 0);
				}
				far = Mathf.Min(far, t2);
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}
}
