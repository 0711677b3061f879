// Plain stand-in for Unity's 2D physics (colliders, Rigidbody2D, raycasts, contacts): not the real engine.
// No simulation: bodies move by their velocity, boxes are axis-aligned and only report contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;
	}

	public class PhysicsMaterial2D : Object { }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class Collision2D
	{
		public GameObject gameObject => collider.go;
		public Collider2D collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public float distance { get; internal set; }

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		// Box at transform.position + offset with its size (scale ignored).
		static void box(BoxCollider2D b, out Vector2 min, out Vector2 max)
		{
			Vector2 c = (Vector2)b.transform.position + b.offset, h = b.size / 2;
			min = c - h;
			max = c + h;
		}

		static List<BoxCollider2D> boxes()
		{
			var list = new List<BoxCollider2D>();
			foreach (var c in PlayerLoop.components)
				if (c is BoxCollider2D b && PlayerLoop.live(b)) list.Add(b);
			return list;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			var d = direction.normalized;
			var hit = new RaycastHit2D();
			foreach (var b in boxes())
			{
				if (b.isTrigger) continue;
				box(b, out var min, out var max);
				float t0 = 0, t1 = distance;
				if (slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) && slab(origin.y, d.y, min.y, max.y, ref t0, ref t1)
					&& (hit.collider is null || t0 < hit.distance))
					hit = new RaycastHit2D { collider = b, distance = t0 };
			}
			return hit;
		}

		static bool slab(float o, float d, float min, float max, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			if (a > b) (a, b) = (b, a);
			t0 = Math.Max(t0, a);
			t1 = Math.Min(t1, b);
			return t0 <= t1;
		}

		// One fixed step: move bodies, then report pairs that began to overlap since the last step.
		internal static void step()
		{
			foreach (var c in PlayerLoop.components.ToArray())
				if (c is Rigidbody2D r && !r.dead && r.go.activeInHierarchy)
					r.transform.position += (Vector3)(r.velocity * Time.fixedDeltaTime);
			var all = boxes();
			var now = new HashSet<(Collider2D, Collider2D)>();
			var began = new List<(Collider2D, Collider2D)>();
			foreach (var a in all)
			{
				if (a.go.GetComponent<Rigidbody2D>() is null) continue;
				box(a, out var amin, out var amax);
				foreach (var b in all)
				{
					if (ReferenceEquals(a.go, b.go) || now.Contains((b, a))) continue;
					box(b, out var bmin, out var bmax);
					if (amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y)
					{
						now.Add((a, b));
						if (!touching.Contains((a, b)) && !touching.Contains((b, a))) began.Add((a, b));
					}
				}
			}
			touching = now;
			foreach (var (a, b) in began)
			{
				bool trigger = a.isTrigger || b.isTrigger;
				a.go.SendMessage(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D { collider = b });
				b.go.SendMessage(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D { collider = a });
			}
		}
	}
}
