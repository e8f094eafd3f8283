// Stand-in for Unity's 2D physics (UnityEngine): colliders as world shapes, raycasts against
// them, rigidbodies that fall, take forces and torque and rest on the colliders that no
// rigidbody carries, contacts for IsTouchingLayers and OnTriggerEnter2D. Shapes of moving bodies
// push out of the ground as circles only; no full physics engine is rebuilt. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;
		public Vector3 min { get { return center - size / 2; } }
		public Vector3 max { get { return center + size / 2; } }
	}

	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance;
		public Collider2D collider;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		[NonSerialized] internal HashSet<Collider2D> m_contacts = new HashSet<Collider2D>();
		public Rigidbody2D attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody2D r = t.gameObject.GetComponent<Rigidbody2D>(); if (r) return r; } return null; }
		}
		/// <summary>The shape's outline in world space, as segments.</summary>
		internal abstract List<Vector2[]> Segments();
		internal Vector2 center { get { return transform.TransformPoint(offset); } }
		public Bounds bounds
		{
			get
			{
				Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = -lo;
				foreach (Vector2[] s in Segments()) foreach (Vector2 p in s)
					{ lo = new Vector2(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y)); hi = new Vector2(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y)); }
				return new Bounds { center = (lo + hi) / 2, size = hi - lo };
			}
		}
		public bool IsTouchingLayers(int layerMask)
		{
			foreach (Collider2D c in m_contacts) if (c && ((1 << c.gameObject.layer) & layerMask) != 0) return true;
			return false;
		}
		/// <summary>Whether the shape overlaps a segment (within a small contact margin).</summary>
		internal virtual bool Overlaps(Vector2 a, Vector2 b)
		{
			List<Vector2[]> own = Segments();
			foreach (Vector2[] s in own) if (Physics2D.Intersect(s[0], s[1], a, b)) return true;
			return Physics2D.Inside(a, own);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override List<Vector2[]> Segments()
		{
			Vector3[] c = new Vector3[4];
			float hx = size.x / 2, hy = size.y / 2;
			c[0] = transform.TransformPoint(new Vector3(offset.x - hx, offset.y - hy, 0));
			c[1] = transform.TransformPoint(new Vector3(offset.x + hx, offset.y - hy, 0));
			c[2] = transform.TransformPoint(new Vector3(offset.x + hx, offset.y + hy, 0));
			c[3] = transform.TransformPoint(new Vector3(offset.x - hx, offset.y + hy, 0));
			List<Vector2[]> r = new List<Vector2[]>();
			for (int i = 0; i < 4; i++) r.Add(new Vector2[] { c[i], c[(i + 1) % 4] });
			return r;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float worldRadius { get { return radius * Math.Abs(transform.lossyScale.x); } }
		internal override List<Vector2[]> Segments()
		{
			List<Vector2[]> r = new List<Vector2[]>();
			Vector2 c = center;
			for (int i = 0; i < 16; i++)
				r.Add(new Vector2[] { c + Transform.Rotate(Vector2.right * worldRadius, i * 22.5f), c + Transform.Rotate(Vector2.right * worldRadius, (i + 1) * 22.5f) });
			return r;
		}
		internal override bool Overlaps(Vector2 a, Vector2 b) { return (center - Physics2D.Closest(a, b, center)).magnitude <= worldRadius + Physics2D.contactMargin; }
	}

	/// <summary>A line through points in local space.</summary>
	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		internal override List<Vector2[]> Segments()
		{
			List<Vector2[]> r = new List<Vector2[]>();
			for (int i = 0; i + 1 < points.Length; i++)
				r.Add(new Vector2[] { transform.TransformPoint(points[i] + offset), transform.TransformPoint(points[i + 1] + offset) });
			return r;
		}
		internal override bool Overlaps(Vector2 a, Vector2 b)
		{
			foreach (Vector2[] s in Segments()) if (Physics2D.Intersect(s[0], s[1], a, b)) return true;
			return false;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1;
		public float inertia = 1;
		public float gravityScale = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public Vector2 centerOfMass;
		[NonSerialized] private Vector2 m_force;
		[NonSerialized] private float m_torque;
		public void AddForce(Vector2 force) { m_force += force; }
		public void AddTorque(float torque) { m_torque += torque; }
		internal void Integrate(float dt)
		{
			// A kinematic body here neither moves nor turns, and its velocity is kept as set; in
			// Unity a kinematic Rigidbody2D still moves by its velocity and angularVelocity, and
			// only gravity and forces leave it alone.
			if (isKinematic) return;
			velocity += (Physics2D.gravity * gravityScale + m_force / mass) * dt;
			velocity *= 1 / (1 + drag * dt);
			angularVelocity += m_torque / inertia * dt * 180 / Mathf.PI;
			angularVelocity *= 1 / (1 + angularDrag * dt);
			m_force = Vector2.zero; m_torque = 0;
			transform.position += (Vector3)(velocity * dt);
			transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z + angularVelocity * dt);
		}
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		internal const float contactMargin = 0.02f;
		internal const float friction = 0.4f;
		private static HashSet<long> m_ignored = new HashSet<long>();
		internal static void Reset() { m_ignored.Clear(); }
		/// <summary>
		/// No third argument exists to turn ignoring off again, unlike Unity's
		/// IgnoreLayerCollision(layer1, layer2, ignore).
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			m_ignored.Add(Math.Min(layer1, layer2) * 64L + Math.Max(layer1, layer2));
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return m_ignored.Contains(Math.Min(layer1, layer2) * 64L + Math.Max(layer1, layer2)); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }
		/// <summary>The nearest solid (non-trigger) collider that the ray crosses.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			RaycastHit2D best = new RaycastHit2D { distance = float.PositiveInfinity };
			Vector2 d = direction.normalized;
			foreach (Collider2D c in Host.FindAll<Collider2D>())
			{
				// Triggers are always skipped here, while Unity's Raycast hits them unless
				// Physics2D.queriesHitTriggers is off. No layer mask is taken either, whereas
				// Unity's default mask leaves out the Ignore Raycast layer.
				if (c.isTrigger || !c.enabled) continue;
				foreach (Vector2[] s in c.Segments())
				{
					Vector2 e = s[1] - s[0];
					float den = d.x * e.y - d.y * e.x;
					if (Math.Abs(den) < 1e-9f) continue;
					Vector2 w = s[0] - origin;
					float t = (w.x * e.y - w.y * e.x) / den, u = (w.x * d.y - w.y * d.x) / den;
					if (t < 0 || t > distance || u < 0 || u > 1 || t >= best.distance) continue;
					Vector2 n = new Vector2(-e.y, e.x).normalized;
					if (Vector2.Dot(n, d) > 0) n = -n;
					best = new RaycastHit2D { distance = t, point = origin + d * t, normal = n, collider = c };
				}
			}
			return best;
		}

		internal static Vector2 Closest(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 e = b - a;
			float len = Vector2.Dot(e, e);
			float t = len == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
			return a + e * t;
		}
		internal static bool Intersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(d - c, a - c), d2 = Cross(d - c, b - c), d3 = Cross(b - a, c - a), d4 = Cross(b - a, d - a);
			return d1 * d2 <= 0 && d3 * d4 <= 0 && !(d1 == 0 && d2 == 0 && d3 == 0 && d4 == 0);
		}
		private static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
		internal static bool Inside(Vector2 p, List<Vector2[]> outline)
		{
			bool inside = false;
			foreach (Vector2[] s in outline)
				if ((s[0].y > p.y) != (s[1].y > p.y) && p.x < (s[1].x - s[0].x) * (p.y - s[0].y) / (s[1].y - s[0].y) + s[0].x) inside = !inside;
			return inside;
		}

		/// <summary>One physics step: bodies move, circles rest on static shapes, contacts and triggers update.</summary>
		internal static void Simulate(float dt)
		{
			List<Collider2D> all = new List<Collider2D>(Host.FindAll<Collider2D>());
			List<Collider2D> solid = all.FindAll(c => c.enabled && !c.isTrigger && !c.attachedRigidbody);
			foreach (Rigidbody2D body in new List<Rigidbody2D>(Host.FindAll<Rigidbody2D>()))
			{
				body.Integrate(dt);
				foreach (CircleCollider2D wheel in body.GetComponentsInChildren<CircleCollider2D>())
					if (!wheel.isTrigger) foreach (Collider2D g in solid) foreach (Vector2[] s in g.Segments()) Push(body, wheel, s);
			}
			foreach (Collider2D c in all)
			{
				if (!c.enabled || !c.attachedRigidbody) continue;
				HashSet<Collider2D> now = new HashSet<Collider2D>();
				foreach (Collider2D g in solid)
						foreach (Vector2[] s in g.Segments()) if (c.Overlaps(s[0], s[1])) { now.Add(g); break; }
				foreach (Collider2D g in now)
					if (!c.m_contacts.Contains(g) && (c.isTrigger || g.isTrigger))
					{
						Host.Send(c.gameObject, "OnTriggerEnter2D", g, true);
						Host.Send(g.gameObject, "OnTriggerEnter2D", c, true);
					}
				foreach (Collider2D g in c.m_contacts) g.m_contacts.Remove(c);
				c.m_contacts = now;
				foreach (Collider2D g in now) g.m_contacts.Add(c);
			}
		}
		private static void Push(Rigidbody2D body, CircleCollider2D wheel, Vector2[] s)
		{
			Vector2 c = wheel.center, q = Closest(s[0], s[1], c), n = c - q;
			float d = n.magnitude, r = wheel.worldRadius;
			if (d >= r) return;
			n = d > 1e-6f ? n / d : new Vector2(-(s[1] - s[0]).y, (s[1] - s[0]).x).normalized;
			body.transform.position += (Vector3)(n * (r - d));
			float into = Vector2.Dot(body.velocity, n);
			if (into >= 0) return;
			body.velocity -= n * into;
			// Static friction: a body sliding slower than the contact's grip comes to rest on it.
			if (body.velocity.magnitude <= friction * -into) body.velocity = Vector2.zero;
		}
	}
}
