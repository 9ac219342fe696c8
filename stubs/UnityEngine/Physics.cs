// Stand-in for the Unity engine, which is not rebuilt here: physics in its plainest working form.
// Colliders are axis-aligned boxes (the unit cube scaled by the object's scale, rotation ignored);
// bodies integrate with mass 1 and linear drag, and pass through each other.
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		internal bool live {
			get { return enabled && gameObject.activeInHierarchy; }
		}
	}

	public sealed class CharacterController : Collider {
		// Moves, then reports each solid collider of another hierarchy that the controller now overlaps.
		public void Move(Vector3 motion) {
			transform.position += motion;
			var mine = new Physics.Box(this);
			foreach(Physics.Box other in Physics.Boxes()) {
				if(other.collider.enabled && !other.collider.isTrigger && other.root != mine.root && mine.Overlaps(other)) {
					Vector3 o = mine.Overlap(other);
					int axis = o.x < o.y && o.x < o.z ? 0 : o.y < o.z ? 1 : 2;
					float side = (mine.center - other.center)[axis] < 0 ? -1 : 1;
					var normal = new Vector3(axis == 0 ? side : 0, axis == 1 ? side : 0, axis == 2 ? side : 0);
					Engine.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { gameObject = other.collider.gameObject, normal = normal }, false);
				}
			}
		}
	}

	public enum ForceMode {
		Force = 0,
		VelocityChange = 2
	}

	public sealed class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;

		public void AddRelativeForce(float x, float y, float z) {
			AddRelativeForce(new Vector3(x, y, z), ForceMode.Force);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode) {
			Vector3 f = transform.rotation * force;
			velocity += mode == ForceMode.VelocityChange ? f : f * Time.fixedDeltaTime;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public sealed class Collision {
		public GameObject gameObject;
	}

	public sealed class ControllerColliderHit {
		public Vector3 normal;
		public GameObject gameObject;
	}

	public static class Physics {
		static List<Collider> colliders = new List<Collider>();
		static List<Box> boxes;
		static HashSet<long> touching = new HashSet<long>();

		// A live collider's box as it stands at the start of a physics step.
		internal sealed class Box {
			public readonly Collider collider;
			public readonly Transform root;
			public readonly Vector3 center;
			public readonly Vector3 extents;

			public Box(Collider c) {
				collider = c;
				root = c.transform.root;
				center = c.transform.position;
				Vector3 s = c.transform.localScale;
				extents = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) / 2;
			}

			// How deep the boxes overlap on each axis; all three are positive when they do.
			public Vector3 Overlap(Box other) {
				Vector3 d = center - other.center;
				Vector3 e = extents + other.extents;
				return new Vector3(e.x - Mathf.Abs(d.x), e.y - Mathf.Abs(d.y), e.z - Mathf.Abs(d.z));
			}

			public bool Overlaps(Box other) {
				Vector3 o = Overlap(other);
				return o.x > 0 && o.y > 0 && o.z > 0;
			}
		}

		static List<Collider> Colliders() {
			if(Engine.sceneChanged) {
				colliders = new List<Collider>();
				foreach(GameObject go in Engine.scene) {
					colliders.AddRange(go.components.FindAll(c => c is Collider).ConvertAll(c => (Collider)c));
				}
				Engine.sceneChanged = false;
			}
			return colliders;
		}

		internal static List<Box> Boxes() {
			if(boxes == null) {
				boxes = Colliders().FindAll(c => c.live).ConvertAll(c => new Box(c));
				boxes.Sort((a, b) => (a.center.x - a.extents.x).CompareTo(b.center.x - b.extents.x));
			}
			return boxes;
		}

		// The nearest enabled collider along the ray, skipping one that holds the ray's origin.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			bool found = false;
			foreach(Box box in Boxes()) {
				if(!box.collider.enabled) {
					continue;
				}
				Vector3 low = box.center - box.extents, high = box.center + box.extents;
				float near = 0, far = distance;
				int entry = -1;
				for(int axis = 0; axis < 3 && near <= far; axis++) {
					float o = ray.origin[axis], d = ray.direction[axis];
					if(d == 0) {
						if(o < low[axis] || o > high[axis]) {
							near = far + 1;
						}
						continue;
					}
					float t1 = (low[axis] - o) / d, t2 = (high[axis] - o) / d;
					if(t1 > t2) {
						float t = t1;
						t1 = t2;
						t2 = t;
					}
					if(t1 > near) {
						near = t1;
						entry = axis;
					}
					far = System.Math.Min(far, t2);
				}
				if(near <= far && entry >= 0) {
					float side = ray.direction[entry] > 0 ? -1 : 1;
					hitInfo.normal = new Vector3(entry == 0 ? side : 0, entry == 1 ? side : 0, entry == 2 ? side : 0);
					hitInfo.distance = near;
					hitInfo.point = ray.origin + ray.direction * near;
					distance = near;
					found = true;
				}
			}
			return found;
		}

		// Before FixedUpdate the boxes are taken anew.
		internal static void Prepare() {
			boxes = null;
		}

		// After FixedUpdate: bodies move, then the overlaps that begin send their messages.
		internal static void Step() {
			foreach(GameObject go in Engine.scene.ToArray()) {
				Rigidbody body = go.GetComponent<Rigidbody>();
				if(body != null && !body.isKinematic && go.activeInHierarchy) {
					if(body.useGravity) {
						body.velocity += new Vector3(0, -9.81f, 0) * Time.fixedDeltaTime;
					}
					body.velocity *= System.Math.Max(0, 1 - body.drag * Time.fixedDeltaTime);
					go.transform.position += body.velocity * Time.fixedDeltaTime;
				}
			}
			boxes = null;
			List<Box> all = Boxes();
			var now = new HashSet<long>();
			for(int i = 0; i < all.Count; i++) {
				Box a = all[i];
				for(int j = i + 1; j < all.Count && all[j].center.x - all[j].extents.x < a.center.x + a.extents.x; j++) {
					Box b = all[j];
					if(a.root == b.root || !a.Overlaps(b) || !a.collider.live || !b.collider.live) {
						continue;
					}
					int first = System.Math.Min(a.collider.GetInstanceID(), b.collider.GetInstanceID());
					int second = System.Math.Max(a.collider.GetInstanceID(), b.collider.GetInstanceID());
					long key = (long)first << 32 | (uint)second;
					now.Add(key);
					if(touching.Contains(key)) {
						continue;
					}
					Collider ca = a.collider, cb = b.collider;
					GameObject[] toA = Receivers(ca), toB = Receivers(cb);
					if(ca.isTrigger || cb.isTrigger) {
						if(Holds<Rigidbody>(a) || Holds<Rigidbody>(b) || Holds<CharacterController>(a) || Holds<CharacterController>(b)) {
							Tell(toA, "OnTriggerEnter", cb);
							Tell(toB, "OnTriggerEnter", ca);
						}
					} else if(Holds<Rigidbody>(a) || Holds<Rigidbody>(b)) {
						Tell(toA, "OnCollisionEnter", new Collision { gameObject = cb.gameObject });
						Tell(toB, "OnCollisionEnter", new Collision { gameObject = ca.gameObject });
					}
				}
			}
			touching = now;
		}

		internal static void Forget() {
			touching.Clear();
		}

		static bool Holds<T>(Box box) where T : Component {
			return box.root.GetComponentsInChildren<T>().Length > 0;
		}

		// The collider's object, and the object holding the Rigidbody when that is a parent, as they
		// stand before any message of the contact is sent.
		static GameObject[] Receivers(Collider c) {
			for(Transform t = c.transform.parent; t != null; t = t.parent) {
				if(t.GetComponent<Rigidbody>() != null) {
					return new GameObject[] { c.gameObject, t.gameObject };
				}
			}
			return new GameObject[] { c.gameObject };
		}

		static void Tell(GameObject[] receivers, string message, object value) {
			foreach(GameObject go in receivers) {
				Engine.Send(go, message, value, false);
			}
		}
	}
}
