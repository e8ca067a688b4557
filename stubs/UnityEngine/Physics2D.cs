// Stand-in for the engine's 2D physics: bodies moved by their velocity each fixed step (no gravity), box and
// circle colliders, push-out from solid colliders, trigger messages, raycasts. Not the engine: plain shapes
// (boxes ignore rotation), no mass, no friction, no bounce.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each fixed step first moves every active body by its velocity or pending MovePosition, then
	/// pushes non-kinematic bodies out of solid colliders. It then compares this step's trigger
	/// overlaps with the set kept from the last step to send enter, stay and exit messages.
	/// </summary>
	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public sealed class Rigidbody2D : Component
	{
		Vector2 mVelocity;
		[NonSerialized] internal Vector2? moveTo;
		public RigidbodyConstraints2D constraints;
		/// <summary>A kinematic body moves by its velocity but is never pushed out of other colliders.</summary>
		public bool isKinematic;

		public Vector2 velocity
		{
			get { return mVelocity; }
			set
			{
				mVelocity = value;
				if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) mVelocity.x = 0;
				if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) mVelocity.y = 0;
			}
		}
		/// <summary>Moves the body there on the next physics step.</summary>
		public void MovePosition(Vector2 position) { moveTo = position; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal bool Live => mEnabled && !mDestroyed && go.activeInHierarchy;
		internal Vector2 Center => transform.TransformPoint(offset);
		internal Rigidbody2D Body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.mParent)
				{
					Rigidbody2D rb = t.go.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		/// <summary>Axis-aligned bounds: min and max corners.</summary>
		internal abstract void Bounds(out Vector2 min, out Vector2 max);
		internal abstract bool Contains(Vector2 p);
		/// <summary>Distance along a unit direction where the ray enters the shape (0 when it starts inside), or -1.</summary>
		internal abstract float Enter(Vector2 o, Vector2 d);

		/// <summary>
		/// Tests the shapes' current geometry with a small margin, unlike Unity, which reports
		/// contacts found in the last physics step.
		/// </summary>
		public bool IsTouching(Collider2D collider) { return Live && collider.Live && Physics2D.Overlap(this, collider, 0.01f); }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override void Bounds(out Vector2 min, out Vector2 max)
		{
			Vector3 s = transform.lossyScale;
			Vector2 c = Center, h = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
			min = c - h; max = c + h;
		}
		internal override bool Contains(Vector2 p)
		{
			Bounds(out Vector2 a, out Vector2 b);
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y;
		}
		internal override float Enter(Vector2 o, Vector2 d)
		{
			Bounds(out Vector2 a, out Vector2 b);
			float t0 = 0, t1 = float.MaxValue;
			if (!Slab(o.x, d.x, a.x, b.x, ref t0, ref t1) || !Slab(o.y, d.y, a.y, b.y, ref t0, ref t1)) return -1;
			return t0;
		}
		static bool Slab(float o, float d, float a, float b, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return o >= a && o <= b;
			float u = (a - o) / d, v = (b - o) / d;
			if (u > v) { float w = u; u = v; v = w; }
			t0 = Math.Max(t0, u); t1 = Math.Min(t1, v);
			return t0 <= t1;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override void Bounds(out Vector2 min, out Vector2 max)
		{
			float r = WorldRadius;
			min = Center - new Vector2(r, r); max = Center + new Vector2(r, r);
		}
		internal override bool Contains(Vector2 p) { return (p - Center).magnitude <= WorldRadius; }
		internal override float Enter(Vector2 o, Vector2 d)
		{
			Vector2 m = o - Center;
			float r = WorldRadius, c = m.x * m.x + m.y * m.y - r * r;
			if (c <= 0) return 0;
			float b = m.x * d.x + m.y * d.y, disc = b * b - c;
			if (b > 0 || disc < 0) return -1;
			return -b - (float)Math.Sqrt(disc);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider == null ? null : collider.transform;
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		internal static List<Collider2D> colliders = new List<Collider2D>();
		internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static HashSet<Tuple<Collider2D, Collider2D>> contacts = new HashSet<Tuple<Collider2D, Collider2D>>();

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }
		/// <summary>The nearest live collider along the ray (triggers too); with no direction, the one under the origin.
		/// Ties go to the collider nearest the camera (smallest z).</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			float len = direction.magnitude, best = float.MaxValue, bestZ = 0;
			Collider2D hit = null;
			foreach (Collider2D c in colliders)
			{
				if (!c.Live) continue;
				float t = len < 1e-6f ? (c.Contains(origin) ? 0 : -1) : c.Enter(origin, direction * (1 / len));
				if (t < 0 || t > distance) continue;
				float z = c.transform.position.z;
				if (t < best - 1e-6f || (t < best + 1e-6f && z < bestZ)) { best = t; bestZ = z; hit = c; }
			}
			return new RaycastHit2D { collider = hit };
		}

		internal static bool Overlap(Collider2D a, Collider2D b, float slop)
		{
			if (a is CircleCollider2D ca && b is CircleCollider2D cb)
				return (ca.Center - cb.Center).magnitude <= ca.WorldRadius + cb.WorldRadius + slop;
			if (a is CircleCollider2D) { Collider2D t = a; a = b; b = t; }
			a.Bounds(out Vector2 amin, out Vector2 amax);
			if (b is CircleCollider2D c)
			{
				Vector2 p = c.Center;
				Vector2 q = new Vector2(Mathf.Clamp(p.x, amin.x, amax.x), Mathf.Clamp(p.y, amin.y, amax.y));
				return (p - q).magnitude <= c.WorldRadius + slop;
			}
			b.Bounds(out Vector2 bmin, out Vector2 bmax);
			return amin.x <= bmax.x + slop && bmin.x <= amax.x + slop && amin.y <= bmax.y + slop && bmin.y <= amax.y + slop;
		}

		/// <summary>One fixed step: move the bodies, push dynamic ones out of solids, then the trigger messages.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody2D rb in bodies.ToArray())
			{
				if (rb.mDestroyed || !rb.go.activeInHierarchy) continue;
				Transform t = rb.transform;
				Vector3 p = t.position;
				Vector2 target = rb.moveTo ?? (Vector2)p + rb.velocity * dt;
				rb.moveTo = null;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) target.x = p.x;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) target.y = p.y;
				if (target.x != p.x || target.y != p.y) t.position = new Vector3(target.x, target.y, p.z);
			}
			foreach (Rigidbody2D rb in bodies.ToArray())
				if (!rb.isKinematic && !rb.mDestroyed && rb.go.activeInHierarchy) PushOut(rb);
			Triggers();
		}

		/// <summary>Repeatedly resolves the deepest overlap of the body's solid colliders with another solid collider,
		/// along the shorter axis, and takes away the velocity into it.</summary>
		static void PushOut(Rigidbody2D rb)
		{
			for (int pass = 0; pass < 8; pass++)
			{
				float bestArea = 0; Vector2 push = Vector2.zero;
				foreach (Collider2D mine in colliders)
				{
					if (!mine.Live || mine.isTrigger || mine.Body != rb) continue;
					mine.Bounds(out Vector2 amin, out Vector2 amax);
					foreach (Collider2D other in colliders)
					{
						if (!other.Live || other.isTrigger || other.Body == rb) continue;
						other.Bounds(out Vector2 bmin, out Vector2 bmax);
						float ox = Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x), oy = Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y);
						if (ox <= 1e-5f || oy <= 1e-5f || ox * oy <= bestArea) continue;
						bestArea = ox * oy;
						bool frozenX = (rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0, frozenY = (rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
						if (frozenX && frozenY) return;
						bool alongX = !frozenX && (ox < oy || frozenY);
						float ca = alongX ? amin.x + amax.x : amin.y + amax.y, cb = alongX ? bmin.x + bmax.x : bmin.y + bmax.y;
						float sign = ca < cb ? -1 : 1;
						push = alongX ? new Vector2(sign * ox, 0) : new Vector2(0, sign * oy);
					}
				}
				if (bestArea == 0) return;
				// Resolves overlaps by moving the transform directly and sends no
				// OnCollisionEnter2D, Stay or Exit messages, unlike Unity, which reports solid
				// contacts that way.
				rb.transform.position += (Vector3)push;
				Vector2 v = rb.velocity;
				if (push.x != 0 && v.x * push.x < 0) v.x = 0;
				if (push.y != 0 && v.y * push.y < 0) v.y = 0;
				rb.velocity = v;
			}
		}

		/// <summary>Trigger pairs (one a trigger, one with a body, not the same body) found by a sweep along x.</summary>
		static void Triggers()
		{
			var live = new List<Tuple<Collider2D, Rigidbody2D, Vector2, Vector2>>();
			foreach (Collider2D c in colliders)
				if (c.Live) { c.Bounds(out Vector2 min, out Vector2 max); live.Add(Tuple.Create(c, c.Body, min, max)); }
			live.Sort((p, q) => p.Item3.x.CompareTo(q.Item3.x));
			var now = new HashSet<Tuple<Collider2D, Collider2D>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count && live[j].Item3.x <= live[i].Item4.x; j++)
				{
					var p = live[i]; var q = live[j];
					Collider2D a = p.Item1, b = q.Item1;
					if (!(a.isTrigger || b.isTrigger) || (p.Item2 == null && q.Item2 == null) || p.Item2 == q.Item2 || a.go == b.go) continue;
					if (p.Item3.y > q.Item4.y || q.Item3.y > p.Item4.y || !Overlap(a, b, 0)) continue;
					now.Add(a.id < b.id ? Tuple.Create(a, b) : Tuple.Create(b, a));
				}
			foreach (var p in now) Message(p, contacts.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (var p in contacts) if (!now.Contains(p)) Message(p, "OnTriggerExit2D");
			contacts = now;
		}

		static void Message(Tuple<Collider2D, Collider2D> p, string message)
		{
			To(p.Item1, p.Item2, message);
			To(p.Item2, p.Item1, message);
		}

		static void To(Collider2D self, Collider2D other, string message)
		{
			if (self.mDestroyed) return;
			EngineLoop.Send(self.gameObject, message, other);
			Rigidbody2D rb = self.Body;
			if (rb != null && rb.gameObject != self.gameObject) EngineLoop.Send(rb.gameObject, message, other);
		}
	}
}
