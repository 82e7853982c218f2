// A stand-in for the Unity engine, not the engine: the camera's rays, ray casts and colliders
// (each a box in the world, along the world's axes) and the navigation agent, with the members
// that the scripts in src/ call.
using System;
using System.Linq;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
	}

	public struct RaycastHit {
		public Vector3 point;
		public Collider collider;
	}

	public struct LayerMask {
		int mask;
		public static implicit operator int(LayerMask layerMask) => layerMask.mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };
	}

	public sealed class Camera : Behaviour {
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public static Camera main => Engine.Active<Camera>().FirstOrDefault();

		// a perspective ray through the pixel, from the camera's position
		public Ray ScreenPointToRay(Vector3 position) {
			float tan = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			var look = new Vector3((2 * position.x / Screen.width - 1) * tan * Screen.width / Screen.height, (2 * position.y / Screen.height - 1) * tan, 1);
			return new Ray { origin = transform.position, direction = transform.rotation * (look * (1 / look.magnitude)) };
		}
	}

	public static class Physics {
		// the nearest active collider whose object's layer is in the mask
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = default;
			foreach (var collider in Engine.Active<Collider>()) {
				if ((layerMask & 1 << collider.gameObject.layer) != 0 && collider.Hit(ray, out float along) && along <= distance) {
					distance = along;
					hitInfo = new RaycastHit { point = ray.origin + ray.direction * along, collider = collider };
				}
			}
			return hitInfo.collider;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		internal virtual Vector3 extents => new Vector3(0.5f, 0.5f, 0.5f);

		internal bool Overlaps(Collider other) {
			var apart = transform.position - other.transform.position;
			var reach = extents + other.extents;
			return Math.Abs(apart.x) < reach.x && Math.Abs(apart.y) < reach.y && Math.Abs(apart.z) < reach.z;
		}

		internal bool Hit(Ray ray, out float along) {
			Vector3 low = transform.position - extents, high = transform.position + extents;
			float near = 0, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float a = (low[i] - ray.origin[i]) / ray.direction[i], b = (high[i] - ray.origin[i]) / ray.direction[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			along = near;
			return near <= far;
		}
	}

	public sealed class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
		internal override Vector3 extents => size * 0.5f;
	}

	public sealed class SphereCollider : Collider {
		public float radius = 0.5f;
		internal override Vector3 extents => new Vector3(radius, radius, radius);
	}

	public sealed class CharacterController : Collider {
		internal override Vector3 extents => new Vector3(0.5f, 1, 0.5f);
	}

	public sealed class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
	}
}
