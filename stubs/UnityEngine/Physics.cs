// Stand-in for Unity's physics: plain and axis-aligned. Rigidbodies move each frame under gravity and
// the forces given; colliders are boxes from their object's position and scale; contacts send
// OnCollisionEnter / OnTriggerEnter once when they start, a playing ParticleSystem sends
// OnParticleCollision for what touches its collider, and the mouse sends OnMouseUp to the collider
// it was pressed on (the mouse is the centre of the main camera's view). No collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1f;
		internal Vector3 m_Force;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: m_Force += force / mass; break;
				case ForceMode.Acceleration: m_Force += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 dir = transform.position - explosionPosition;
			float dist = dir.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float scale = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
			Vector3 along = dist > 0 ? dir / dist : Vector3.up;
			AddForce((along + Vector3.up * upwardsModifier).normalized * explosionForce * scale, mode);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public abstract Bounds bounds { get; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.attachedRigidbody;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();
		static GameObject s_MouseDown;

		static Collider[] Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();

		internal static void Step(float dt)
		{
			Collider[] colliders = Colliders();
			var contacts = new HashSet<(Collider, Collider)>();
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!rb) continue;
				Collider[] own = colliders.Where(c => c.attachedRigidbody == rb).ToArray();
				int steps = 1;
				Vector3 move = Vector3.zero;
				if (!rb.isKinematic)
				{
					if (rb.useGravity) rb.velocity += gravity * dt;
					rb.velocity += rb.m_Force * dt;
					rb.m_Force = Vector3.zero;
					move = rb.velocity * dt;
					steps = Mathf.Clamp(Mathf.CeilToInt(move.magnitude / 0.05f), 1, 100);
				}
				for (int i = 0; i < steps && rb; i++)
				{
					rb.transform.position += move / steps;
					foreach (Collider mine in own)
						foreach (Collider other in colliders)
						{
							if (!mine || !other || !mine.enabled || !other.enabled || other.attachedRigidbody == rb) continue;
							if (rb.isKinematic && !mine.isTrigger && !other.isTrigger) continue;
							var pair = (mine, other);
							if (contacts.Contains(pair) || contacts.Contains((other, mine)) || !mine.bounds.Intersects(other.bounds)) continue;
							contacts.Add(pair);
							if (!s_Contacts.Contains(pair) && !s_Contacts.Contains((other, mine))) Touch(mine, other);
						}
				}
			}
			s_Contacts = contacts;

			foreach (ParticleSystem ps in Object.FindObjectsOfType<ParticleSystem>())
			{
				Collider area = ps.GetComponent<Collider>();
				if (!ps.isPlaying || area == null || !area.enabled) continue;
				foreach (Collider other in colliders)
					if (other && other.gameObject != ps.gameObject && ps.gameObject && area.bounds.Intersects(other.bounds))
					{
						ps.gameObject.SendMessage("OnParticleCollision", other.gameObject);
						other.gameObject.SendMessage("OnParticleCollision", ps.gameObject);
					}
			}

			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
			{
				Camera cam = Camera.main;
				GameObject under = cam != null && Raycast(new Ray(cam.transform.position, cam.transform.forward), out RaycastHit hit, Mathf.Infinity)
					? hit.collider.gameObject : null;
				if (Input.GetMouseButtonDown(0)) s_MouseDown = under;
				else if (s_MouseDown)
				{
					s_MouseDown.SendMessage("OnMouseUp");
					s_MouseDown = null;
				}
			}
		}

		static void Touch(Collider a, Collider b)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Send(a, "OnTriggerEnter", b);
				Send(b, "OnTriggerEnter", a);
			}
			else
			{
				Send(a, "OnCollisionEnter", new Collision { collider = b });
				Send(b, "OnCollisionEnter", new Collision { collider = a });
			}
		}

		static void Send(Collider to, string message, object arg)
		{
			if (!to) return;
			GameObject body = to.attachedRigidbody?.gameObject;
			to.gameObject.SendMessage(message, arg);
			if (body && body != to.gameObject) body.SendMessage(message, arg);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// A collider the ray starts inside is hit at distance 0, while Unity's Raycast
				// does not detect colliders that contain the origin.
				if (c.bounds.IntersectRay(ray, out float d) && d <= best)
				{
					best = d;
					found = true;
					// The normal is always the reversed ray direction here, while Unity gives the
					// surface normal of the face that was hit.
					hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
			Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
	}
}
