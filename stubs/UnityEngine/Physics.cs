// Stand-in for the game engine's physics (UnityEngine): box and sphere colliders, ray and sphere casts, trigger calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public Vector3 center;
		internal Vector3 world_center { get { return transform.TransformPoint(center); } }
		internal abstract float reach { get; }
		// Distance along the ray to the surface grown by radius, or -1; a ray starting inside does not hit.
		internal abstract float Cast(Ray ray, float radius, out Vector3 normal);
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal Vector3 extents { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)) * 0.5f; } }
		internal Vector3 Axis(int i) { return transform.rotation * (i == 0 ? new Vector3(1, 0, 0) : i == 1 ? Vector3.up : Vector3.forward); }
		internal override float reach { get { return extents.magnitude; } }

		internal override float Cast(Ray ray, float radius, out Vector3 normal)
		{
			Vector3 o = ray.origin - world_center, e = extents;
			float near = float.MinValue, far = float.MaxValue;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Axis(i);
				// A sphere cast meets the box as the box grown by the radius along each axis, with
				// square edges and corners, so near them it hits sooner than in Unity, whose swept
				// sphere is rounded there.
				float half = (i == 0 ? e.x : i == 1 ? e.y : e.z) + radius;
				float p = Vector3.Dot(o, axis), d = Vector3.Dot(ray.direction, axis);
				if (Math.Abs(d) < 1e-8f)
				{
					if (Math.Abs(p) > half) return -1;
					continue;
				}
				float t1 = (-half - p) / d, t2 = (half - p) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; normal = axis * (d > 0 ? -1f : 1f); }
				far = Math.Min(far, t2);
			}
			return near <= far && near >= 0 ? near : -1;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal float world_radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		internal override float reach { get { return world_radius; } }

		internal override float Cast(Ray ray, float radius, out Vector3 normal)
		{
			Vector3 o = ray.origin - world_center;
			float r = world_radius + radius, b = Vector3.Dot(o, ray.direction), c = Vector3.Dot(o, o) - r * r, disc = b * b - c;
			normal = Vector3.zero;
			if (c <= 0 || disc < 0) return -1;
			float t = -b - (float) Math.Sqrt(disc);
			if (t < 0) return -1;
			normal = (o + ray.direction * t).normalized;
			return t;
		}
	}

	public static class Physics
	{
		internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Host.objects.ToArray())
				if (go.live) foreach (Component c in go.components) if (c is Collider && !c.destroyed) all.Add((Collider) c);
			return all;
		}

		// The nearest hit of a sphere of the given radius swept along the ray; radius 0 is a ray cast.
		static bool Cast(Ray ray, float radius, out RaycastHit hit, float distance, int mask)
		{
			hit = new RaycastHit();
			hit.distance = float.MaxValue;
			foreach (Collider c in Colliders())
			{
				Vector3 normal;
				if ((mask & 1 << c.go.layer) == 0) continue;
				float t = c.Cast(ray, radius, out normal);
				if (t < 0 || t > distance || t >= hit.distance) continue;
				hit.distance = t;
				hit.normal = normal;
				hit.point = ray.GetPoint(t) - normal * radius;
				hit.collider = c;
			}
			return hit.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Cast(ray, 0, out hit, distance, ~4); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			return Cast(new Ray(origin, direction), 0, out hit, distance, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float distance) { return Cast(ray, radius, out hit, distance, ~4); }

		// Every overlapping pair with a trigger: OnTriggerEnter in its first frame, OnTriggerStay in every frame, on both objects.
		internal static void Triggers()
		{
			List<Collider> all = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// No Rigidbody is needed for a trigger pair here, while Unity sends trigger
					// messages only when one of the two colliders has one.
					if ((a.isTrigger || b.isTrigger) && a.go != b.go && Overlap(a, b)) now.Add((a, b));
				}
			foreach ((Collider a, Collider b) in now)
			{
				bool enter = !touching.Contains((a, b));
				foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
				{
					if (enter) self.go.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
					self.go.SendMessage("OnTriggerStay", other, SendMessageOptions.DontRequireReceiver);
				}
			}
			// A pair that stops overlapping is just dropped, with no OnTriggerExit, which Unity
			// would send.
			touching = now;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = b.world_center - a.world_center;
			if (d.magnitude >= a.reach + b.reach) return false;
			if (a is SphereCollider && b is SphereCollider) return true;
			if (a is SphereCollider) return Overlap(b, a);
			BoxCollider box = (BoxCollider) a;
			SphereCollider sphere = b as SphereCollider;
			Vector3 e = box.extents;
			if (sphere != null)
			{
				Vector3 closest = box.world_center;
				for (int i = 0; i < 3; i++)
				{
					float half = i == 0 ? e.x : i == 1 ? e.y : e.z;
					closest = closest + box.Axis(i) * Mathf.Clamp(Vector3.Dot(d, box.Axis(i)), -half, half);
				}
				return Vector3.Distance(closest, sphere.world_center) < sphere.world_radius;
			}
			// Separating axes: the faces of both boxes and the crossings of their edges.
			BoxCollider other = (BoxCollider) b;
			List<Vector3> axes = new List<Vector3>();
			for (int i = 0; i < 3; i++)
			{
				axes.Add(box.Axis(i));
				axes.Add(other.Axis(i));
				for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(box.Axis(i), other.Axis(j)));
			}
			foreach (Vector3 axis in axes)
			{
				if (axis.magnitude < 1e-4f) continue;
				Vector3 n = axis.normalized;
				if (Math.Abs(Vector3.Dot(d, n)) >= Project(box, n) + Project(other, n) - 1e-4f) return false;
			}
			return true;
		}

		static float Project(BoxCollider box, Vector3 n)
		{
			Vector3 e = box.extents;
			return e.x * Math.Abs(Vector3.Dot(box.Axis(0), n)) + e.y * Math.Abs(Vector3.Dot(box.Axis(1), n)) + e.z * Math.Abs(Vector3.Dot(box.Axis(2), n));
		}
	}
}
