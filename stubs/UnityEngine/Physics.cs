// Stand-in for Unity 4's physics: rigid bodies, box colliders in world space, raycasts, trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// This stub lacks Unity's Impulse mode (value 1). AddForce treats every mode other than Force
	/// and Acceleration as an instant change that is applied in the next Integrate, so
	/// VelocityChange still changes velocity by the given amount.
	/// </summary>
	public enum ForceMode { Force = 0, Acceleration = 5, VelocityChange = 2 }

	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		/// <summary>The hit body's transform, else the collider's (as Unity).</summary>
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		/// <summary>The other body's object, else the other collider's (as Unity).</summary>
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float maxAngularVelocity = 7f;
		Vector3 com;
		bool comSet;
		// Forces (N) and impulses (N s) gathered until the next physics step, and the step's mass properties.
		[NonSerialized] internal Vector3 force, torque, impulse, angularImpulse, comLocal, invInertia;
		[NonSerialized] internal bool sleeping;

		/// <summary>Local to the transform (no scale); until set, the volume centre of the body's box colliders.</summary>
		public Vector3 centerOfMass
		{
			get { if (comSet) return com; Vector3 c; Vector3 i; MassProperties(out c, out i); return c; }
			set { com = value; comSet = true; }
		}
		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange) force *= mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) this.force += force;
			else impulse += force;
			sleeping = false;
		}
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			if (mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange) force *= mass;
			Vector3 t = Vector3.Cross(position - worldCenterOfMass, force);
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += t;
			else angularImpulse += t;
		}
		/// <summary>Pushes from the centre (lowered by upwardsModifier) towards the centre of mass, applied at the body's
		/// point nearest the centre, falling off linearly to nothing at the radius (radius 0: no falloff).</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 centre = worldCenterOfMass, at = centre;
			float best = float.PositiveInfinity;
			foreach (Collider c in BodyColliders())
			{
				Vector3 p = c.WorldBox().Closest(explosionPosition);
				float d = (p - explosionPosition).sqrMagnitude;
				if (d < best) { best = d; at = p; }
			}
			float dist = (at - explosionPosition).magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			Vector3 dir = centre - (explosionPosition - Vector3.up * upwardsModifier);
			dir = dir.sqrMagnitude < 1e-12f ? Vector3.up : dir / dir.magnitude;
			AddForceAtPosition(dir * explosionForce * (explosionRadius > 0f ? 1f - dist / explosionRadius : 1f), at, mode);
		}
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; sleeping = true; }

		internal bool Dynamic { get { return !isKinematic && !destroyed && go.activeInHierarchy; } }
		internal bool Awake { get { return Dynamic && !sleeping; } }
		internal float InvMass { get { return Dynamic && mass > 0f ? 1f / mass : 0f; } }

		internal List<Collider> BodyColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in go.GetComponentsInChildren<Collider>())
				if (c.Live && !c.isTrigger && c.attachedRigidbody == this) list.Add(c);
			return list;
		}

		// Centre of the colliders' volume and the diagonal inertia (body axes) of solid boxes about the centre of mass.
		void MassProperties(out Vector3 centre, out Vector3 inertia)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 pos = transform.position, sum = Vector3.zero;
			List<Vector3> centres = new List<Vector3>(), halves = new List<Vector3>();
			List<float> vols = new List<float>();
			float total = 0f;
			foreach (Collider c in BodyColliders())
			{
				Box b = c.WorldBox();
				Vector3 h = Vector3.zero;
				for (int k = 0; k < 3; k++)
				{
					Vector3 axis = transform.rotation * (k == 0 ? Vector3.right : k == 1 ? Vector3.up : Vector3.forward);
					h[k] = b.h.x * Math.Abs(Vector3.Dot(b.x, axis)) + b.h.y * Math.Abs(Vector3.Dot(b.y, axis)) + b.h.z * Math.Abs(Vector3.Dot(b.z, axis));
				}
				float v = Math.Max(8f * h.x * h.y * h.z, 1e-6f);
				centres.Add(inv * (b.c - pos)); halves.Add(h); vols.Add(v);
				sum += centres[centres.Count - 1] * v;
				total += v;
			}
			if (total <= 0f)
			{
				centre = Vector3.zero;
				inertia = Vector3.one * (mass / 6f);
				return;
			}
			centre = sum / total;
			Vector3 about = comSet ? com : centre;
			inertia = Vector3.zero;
			for (int i = 0; i < vols.Count; i++)
			{
				float m = mass * vols[i] / total;
				Vector3 h = halves[i], d = centres[i] - about;
				inertia += m * new Vector3((h.y * h.y + h.z * h.z) / 3f + d.y * d.y + d.z * d.z,
					(h.x * h.x + h.z * h.z) / 3f + d.x * d.x + d.z * d.z, (h.x * h.x + h.y * h.y) / 3f + d.x * d.x + d.y * d.y);
			}
		}

		internal void PrepareStep()
		{
			Vector3 c, i;
			MassProperties(out c, out i);
			comLocal = comSet ? com : c;
			invInertia = new Vector3(i.x > 1e-9f ? 1f / i.x : 0f, i.y > 1e-9f ? 1f / i.y : 0f, i.z > 1e-9f ? 1f / i.z : 0f);
		}
		internal Vector3 StepCentre { get { return transform.position + transform.rotation * comLocal; } }
		internal Vector3 InvInertiaWorld(Vector3 v)
		{
			if (freezeRotation || !Dynamic) return Vector3.zero;
			Quaternion q = transform.rotation;
			return q * Vector3.Scale(invInertia, Quaternion.Inverse(q) * v);
		}
		internal Vector3 PointVelocity(Vector3 p) { return Dynamic ? velocity + Vector3.Cross(angularVelocity, p - StepCentre) : Vector3.zero; }
		internal void ApplyImpulse(Vector3 j, Vector3 p)
		{
			if (!Dynamic) return;
			velocity += j * InvMass;
			angularVelocity += InvInertiaWorld(Vector3.Cross(p - StepCentre, j));
		}

		internal void Integrate(float dt)
		{
			bool idle = sleeping && velocity == Vector3.zero && angularVelocity == Vector3.zero;
			if (Dynamic && !idle)
			{
				sleeping = false;
				float im = mass > 0f ? 1f / mass : 0f;
				if (useGravity) velocity += Physics.gravity * dt;
				velocity += (force * dt + impulse) * im;
				if (freezeRotation) angularVelocity = Vector3.zero;
				else angularVelocity += InvInertiaWorld(torque * dt + angularImpulse);
				velocity *= Mathf.Clamp01(1f - drag * dt);
				angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				Vector3 centre = StepCentre + velocity * dt;
				Quaternion q = transform.rotation;
				float w = angularVelocity.magnitude;
				if (w > 1e-6f) q = Physics.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * q);
				transform.rotation = q;
				transform.position = centre - q * comLocal;
			}
			force = torque = impulse = angularImpulse = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		/// <summary>The world axis-aligned box around the collider.</summary>
		public Bounds bounds { get { return WorldBox().Aabb; } }

		internal virtual void Shape(out Vector3 centre, out Vector3 size) { centre = Vector3.zero; size = Vector3.zero; }
		internal bool Live { get { return enabled && !destroyed && go != null && go.activeInHierarchy; } }
		internal Box WorldBox()
		{
			Vector3 centre, size;
			Shape(out centre, out size);
			Transform t = transform;
			Quaternion q = t.rotation;
			Vector3 s = t.lossyScale;
			return new Box
			{
				c = t.TransformPoint(centre), x = q * Vector3.right, y = q * Vector3.up, z = q * Vector3.forward,
				h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f
			};
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void Shape(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}
	/// <summary>Collides as its bounding box.</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override void Shape(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); }
	}
	/// <summary>Terrain collides as a box (center, size) that the scene sets.</summary>
	public class TerrainCollider : BoxCollider { }

	/// <summary>
	/// HingeJoint has no members and constrains nothing in this stub, unlike Unity, whose hinge
	/// joint holds a body to an axis with limits, motor and spring.
	/// </summary>
	public class HingeJoint : Component { }

	/// <summary>Moves its object straight towards the destination each physics step, keeping baseOffset above the ground below.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, acceleration = 8f, angularSpeed = 120f, radius = 0.5f, baseOffset;
		[NonSerialized] Vector3 dest;
		[NonSerialized] bool hasPath;
		[NonSerialized] float currentSpeed;
		public Vector3 destination { get { return dest; } }
		/// <summary>
		/// This always returns true and plans no path in this stub, while Unity returns false when
		/// the destination cannot be requested.
		/// </summary>
		public bool SetDestination(Vector3 target) { dest = target; hasPath = true; return true; }

		internal void Step(float dt)
		{
			Transform t = transform;
			Vector3 pos = t.position, to = dest - pos;
			to.y = 0f;
			float dist = to.magnitude;
			if (!hasPath || dist < 1e-3f) currentSpeed = 0f;
			else
			{
				currentSpeed = Mathf.Min(Mathf.Min(speed, currentSpeed + acceleration * dt), Mathf.Sqrt(2f * acceleration * dist));
				pos += to / dist * Mathf.Min(currentSpeed * dt, dist);
				t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(to), angularSpeed * dt);
			}
			RaycastHit hit;
			if (Physics.Cast(pos + Vector3.up, Vector3.down, out hit, float.PositiveInfinity, Physics.DefaultRaycastLayers, t, true))
				pos.y = hit.point.y + baseOffset;
			t.position = pos;
		}
	}

	/// <summary>An oriented box in world space: centre, unit axes and half extents.</summary>
	internal struct Box
	{
		public Vector3 c, x, y, z, h;
		public Vector3 Axis(int i) { return i == 0 ? x : i == 1 ? y : z; }
		public Vector3 Local(Vector3 p) { p -= c; return new Vector3(Vector3.Dot(p, x), Vector3.Dot(p, y), Vector3.Dot(p, z)); }
		public bool Contains(Vector3 p, float margin)
		{
			Vector3 l = Local(p);
			return Math.Abs(l.x) <= h.x + margin && Math.Abs(l.y) <= h.y + margin && Math.Abs(l.z) <= h.z + margin;
		}
		public Vector3 Corner(int k) { return c + x * ((k & 1) != 0 ? h.x : -h.x) + y * ((k & 2) != 0 ? h.y : -h.y) + z * ((k & 4) != 0 ? h.z : -h.z); }
		public float Radius(Vector3 l) { return h.x * Math.Abs(Vector3.Dot(x, l)) + h.y * Math.Abs(Vector3.Dot(y, l)) + h.z * Math.Abs(Vector3.Dot(z, l)); }
		public Vector3 Closest(Vector3 p)
		{
			Vector3 l = Local(p);
			return c + x * Mathf.Clamp(l.x, -h.x, h.x) + y * Mathf.Clamp(l.y, -h.y, h.y) + z * Mathf.Clamp(l.z, -h.z, h.z);
		}
		public Vector3 Support(Vector3 d)
		{
			return c + x * (Vector3.Dot(x, d) >= 0f ? h.x : -h.x) + y * (Vector3.Dot(y, d) >= 0f ? h.y : -h.y) + z * (Vector3.Dot(z, d) >= 0f ? h.z : -h.z);
		}
		public Bounds Aabb { get { return new Bounds(c, new Vector3(Radius(Vector3.right), Radius(Vector3.up), Radius(Vector3.forward)) * 2f); } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float Margin = 0.01f, Friction = 0.25f;
		const int Iterations = 10;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		/// <summary>The nearest collider (triggers included) on a layer in the mask; colliders the origin lies inside are not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, out hitInfo, distance, layerMask, null, false);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask, Transform ignore, bool skipTriggers)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-9f) return false;
			Vector3 d = direction / len;
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || (skipTriggers && c.isTrigger) || (ignore != null && c.transform.IsChildOf(ignore))) continue;
				float t;
				Vector3 n;
				if (!RayBox(c.WorldBox(), origin, d, out t, out n) || t > distance || (found && t >= hitInfo.distance)) continue;
				found = true;
				hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
			}
			return found;
		}

		static bool RayBox(Box b, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = 0f; n = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			bool inside = true;
			Vector3 p = o - b.c;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = b.Axis(i);
				float e = b.h[i], po = Vector3.Dot(axis, p), pd = Vector3.Dot(axis, d);
				if (Math.Abs(po) >= e) inside = false;
				if (Math.Abs(pd) < 1e-6f)
				{
					if (Math.Abs(po) >= e - 1e-5f) return false; // parallel to this slab: outside it or grazing its face
					continue;
				}
				float t1 = (-e - po) / pd, t2 = (e - po) / pd;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; n = pd > 0f ? -axis : axis; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (inside || tmin < 0f || float.IsNegativeInfinity(tmin)) return false;
			t = tmin;
			return true;
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Host.SceneObjects())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Collider && ((Collider)c).Live) list.Add((Collider)c);
			return list;
		}

		internal static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return m < 1e-9f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		// Separating-axis test of two oriented boxes. On overlap (or a gap under margin) gives the axis of least
		// penetration as a normal pointing from b to a, and the depth (negative for a gap).
		static bool Overlap(Box a, Box b, float margin, out Vector3 normal, out float depth)
		{
			normal = Vector3.up;
			depth = float.PositiveInfinity;
			Vector3 d = a.c - b.c;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
				if (i >= 6)
				{
					float m = l.magnitude;
					if (m < 1e-3f) continue;
					l /= m;
				}
				float dist = Vector3.Dot(d, l), over = a.Radius(l) + b.Radius(l) - Math.Abs(dist);
				if (over < -margin) return false;
				// Edge axes win only when clearly shallower, which keeps resting face contacts steady.
				if (i < 6 ? over < depth : over + 0.01f < depth)
				{
					depth = over;
					normal = dist < 0f ? -l : l;
				}
			}
			return true;
		}

		// The corners of a inside b and where a's edges cross b's faces (b grown by the margin): with the same
		// from b against a, the corners of the overlap region. Each point keeps its gap to b's face along n (out of b).
		static void ContactPoints(Box a, Box b, Vector3 n, Contact k)
		{
			float plane = Vector3.Dot(b.c, n) + b.Radius(n);
			b.h += Vector3.one * Margin;
			for (int c = 0; c < 8; c++)
			{
				Vector3 p0 = a.Corner(c);
				if (b.Contains(p0, 0f)) AddPoint(k, p0, Vector3.Dot(p0, n) - plane);
				for (int bit = 1; bit < 8; bit <<= 1)
				{
					if ((c & bit) != 0) continue;
					Vector3 d = a.Corner(c | bit) - p0, o = b.Local(p0), l = new Vector3(Vector3.Dot(d, b.x), Vector3.Dot(d, b.y), Vector3.Dot(d, b.z));
					float t0 = 0f, t1 = 1f;
					for (int i = 0; i < 3 && t0 <= t1; i++)
					{
						if (Math.Abs(l[i]) < 1e-9f) { if (Math.Abs(o[i]) > b.h[i]) t1 = -1f; continue; }
						float u = (-b.h[i] - o[i]) / l[i], v = (b.h[i] - o[i]) / l[i];
						t0 = Math.Max(t0, Math.Min(u, v));
						t1 = Math.Min(t1, Math.Max(u, v));
					}
					if (t0 > t1) continue;
					if (t0 > 0f) AddPoint(k, p0 + d * t0, Vector3.Dot(p0 + d * t0, n) - plane);
					if (t1 < 1f) AddPoint(k, p0 + d * t1, Vector3.Dot(p0 + d * t1, n) - plane);
				}
			}
		}
		static void AddPoint(Contact k, Vector3 p, float gap) { k.points.Add(p); k.gaps.Add(Math.Max(gap, 0f)); }

		class Contact
		{
			public Collider a, b;
			public Rigidbody ra, rb;
			public Vector3 normal, relative;
			public List<Vector3> points = new List<Vector3>();
			public List<float> gaps = new List<float>();
			public float[] applied;
		}

		class Pair
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
		}

		static Dictionary<long, Pair> triggerPairs = new Dictionary<long, Pair>();
		static Dictionary<long, bool> touchingPairs = new Dictionary<long, bool>();

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

		/// <summary>The physics step (Host.PhysicsStep): agents move, bodies integrate, overlaps are pushed apart with
		/// contact impulses, then trigger and collision messages go out.</summary>
		internal static void Simulate(float dt)
		{
			foreach (GameObject g in Host.SceneObjects())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is NavMeshAgent && !c.destroyed && ((NavMeshAgent)c).enabled) ((NavMeshAgent)c).Step(dt);
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject g in Host.SceneObjects())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Rigidbody && !c.destroyed) bodies.Add((Rigidbody)c);
			foreach (Rigidbody r in bodies) r.PrepareStep();
			foreach (Rigidbody r in bodies) r.Integrate(dt);

			List<Collider> cols = LiveColliders();
			int n = cols.Count;
			Rigidbody[] owner = new Rigidbody[n];
			Box[] boxes = new Box[n];
			for (int i = 0; i < n; i++) { owner[i] = cols[i].attachedRigidbody; boxes[i] = cols[i].WorldBox(); }

			// Solid contacts: push apart along the axis of least penetration, then impulses at the contact points.
			List<Contact> contacts = new List<Contact>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ra = owner[i], rb = owner[j];
					if (cols[i].isTrigger || cols[j].isTrigger || ra == rb) continue;
					if (!(ra != null && ra.Awake) && !(rb != null && rb.Awake)) continue;
					Vector3 normal;
					float depth;
					if (!Overlap(boxes[i], boxes[j], Margin, out normal, out depth)) continue;
					if (depth > 0f)
					{
						float wa = ra != null ? ra.InvMass : 0f, wb = rb != null ? rb.InvMass : 0f;
						if (wa > 0f) ra.transform.position += normal * (depth * wa / (wa + wb));
						if (wb > 0f) rb.transform.position -= normal * (depth * wb / (wa + wb));
						for (int m = 0; m < n; m++)
							if (owner[m] != null && (owner[m] == ra || owner[m] == rb)) boxes[m] = cols[m].WorldBox();
					}
					Contact k = new Contact { a = cols[i], b = cols[j], ra = ra, rb = rb, normal = normal };
					k.relative = Velocity(rb, boxes[j].c) - Velocity(ra, boxes[i].c);
					ContactPoints(boxes[i], boxes[j], normal, k);
					ContactPoints(boxes[j], boxes[i], -normal, k);
					if (k.points.Count == 0)
					{
						k.points.Add((boxes[i].Support(-normal) + boxes[j].Support(normal)) * 0.5f);
						k.gaps.Add(0f);
					}
					k.applied = new float[k.points.Count];
					contacts.Add(k);
				}
			for (int it = 0; it < Iterations; it++)
				foreach (Contact k in contacts)
					for (int p = 0; p < k.points.Count; p++) Solve(k, p, dt);

			// Trigger overlaps: at least one side needs a rigidbody.
			List<Pair> overlaps = new List<Pair>();
			Dictionary<long, Pair> nowTriggers = new Dictionary<long, Pair>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
					if (owner[i] == owner[j]) continue;
					Vector3 normal;
					float depth;
					if (!Overlap(boxes[i], boxes[j], 0f, out normal, out depth)) continue;
					Pair p = new Pair(cols[i], cols[j]);
					overlaps.Add(p);
					nowTriggers[Key(p.a, p.b)] = p;
				}
			Dictionary<long, Pair> before = triggerPairs;
			triggerPairs = nowTriggers;
			Dictionary<long, bool> touchedBefore = touchingPairs;
			touchingPairs = new Dictionary<long, bool>();
			foreach (Contact k in contacts) touchingPairs[Key(k.a, k.b)] = true;

			// Enter on the first step of an overlap, Stay on every step of it (the first too), Exit once after; like
			// Unity, no Exit when a side was disabled, deactivated or destroyed. Collisions: Enter, then Stay.
			foreach (Pair p in overlaps)
				if (!before.ContainsKey(Key(p.a, p.b))) Tell(p.a, p.b, "OnTriggerEnter", p.b, p.a);
			foreach (Pair p in overlaps) Tell(p.a, p.b, "OnTriggerStay", p.b, p.a);
			foreach (KeyValuePair<long, Pair> e in before)
				if (!nowTriggers.ContainsKey(e.Key)) Tell(e.Value.a, e.Value.b, "OnTriggerExit", e.Value.b, e.Value.a);
			// No OnCollisionExit is ever sent in this stub, unlike Unity, which sends it once
			// after two colliders stop touching.
			foreach (Contact k in contacts)
				Tell(k.a, k.b, touchedBefore.ContainsKey(Key(k.a, k.b)) ? "OnCollisionStay" : "OnCollisionEnter", MakeCollision(k, true), MakeCollision(k, false));
		}

		// One contact point: the normal impulse (summed over the iterations, never pulling) lets the point close at
		// most its gap this step; friction takes from the sliding velocity up to Friction times the normal impulse
		// over all iterations.
		static void Solve(Contact k, int i, float dt)
		{
			Rigidbody ra = k.ra, rb = k.rb;
			Vector3 n = k.normal, p = k.points[i];
			float vn = Vector3.Dot(Velocity(ra, p) - Velocity(rb, p), n);
			float total = Math.Max(k.applied[i] + (-k.gaps[i] / dt - vn) / Mass(ra, rb, p, n), 0f);
			Push(ra, rb, n * (total - k.applied[i]), p);
			k.applied[i] = total;
			Vector3 vel = Velocity(ra, p) - Velocity(rb, p);
			Vector3 vt = vel - n * Vector3.Dot(vel, n);
			float speed = vt.magnitude;
			if (speed < 1e-6f || total <= 0f) return;
			Vector3 t = vt / speed;
			Push(ra, rb, -t * Mathf.Min(speed / Mass(ra, rb, p, t), Friction * total / Iterations), p);
		}
		static Vector3 Velocity(Rigidbody r, Vector3 p) { return r == null ? Vector3.zero : r.PointVelocity(p); }
		static float Mass(Rigidbody ra, Rigidbody rb, Vector3 p, Vector3 d)
		{
			float k = 0f;
			foreach (Rigidbody r in new[] { ra, rb })
			{
				if (r == null || !r.Dynamic) continue;
				Vector3 arm = p - r.StepCentre;
				k += r.InvMass + Vector3.Dot(d, Vector3.Cross(r.InvInertiaWorld(Vector3.Cross(arm, d)), arm));
			}
			return Math.Max(k, 1e-9f);
		}
		static void Push(Rigidbody ra, Rigidbody rb, Vector3 j, Vector3 p)
		{
			if (ra != null) ra.ApplyImpulse(j, p);
			if (rb != null) rb.ApplyImpulse(-j, p);
		}

		static Collision MakeCollision(Contact k, bool forA)
		{
			Collider self = forA ? k.a : k.b, other = forA ? k.b : k.a;
			Vector3 n = forA ? k.normal : -k.normal;
			ContactPoint[] points = new ContactPoint[k.points.Count];
			for (int i = 0; i < points.Length; i++) points[i] = new ContactPoint { point = k.points[i], normal = n, thisCollider = self, otherCollider = other };
			return new Collision { collider = other, rigidbody = other.attachedRigidbody, relativeVelocity = forA ? k.relative : -k.relative, contacts = points };
		}

		static void Tell(Collider a, Collider b, string message, object toA, object toB)
		{
			if (!a.Live || !b.Live) return;
			Send(a, message, toA);
			Send(b, message, toB);
		}
		// To the collider's object and, when the collider sits on a child of a body, to the body's object too.
		static void Send(Collider self, string message, object arg)
		{
			if (self.destroyed) return;
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = self.attachedRigidbody;
			if (r != null && r.gameObject != self.gameObject) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
