// A stand-in for the Unity engine, not the engine: objects, components and the transform
// hierarchy, with the members that the scripts in src/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }
		/// <summary>
		/// Any non-null reference counts as true in this stub, unlike Unity, where a destroyed
		/// object also tests false.
		/// </summary>
		public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null);
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public int layer;
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		internal bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { active = value; }
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new() {
			foreach (RequireComponent required in typeof(T).GetCustomAttributes(typeof(RequireComponent), true)) {
				if (!components.Any(required.type.IsInstanceOfType)) {
					Add((Component)Activator.CreateInstance(required.type));
				}
			}
			return (T)Add(new T());
		}

		Component Add(Component component) {
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public sealed class Transform : Component {
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get => parentTransform;
			set {
				// Setting parent keeps localPosition in this stub, so the world position moves
				// with the new parent, unlike Unity's parent setter, which keeps the world
				// position.
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position {
			get => parent ? parent.position + parent.rotation * localPosition : localPosition;
			set => localPosition = parent ? parent.rotation.inverse * (value - parent.position) : value;
		}

		public Quaternion rotation {
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? parent.rotation.inverse * value : value;
		}

		public Vector3 eulerAngles {
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value.x, value.y, value.z);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Matches a direct child's name only in this stub, unlike Unity, which also accepts a
		/// slash-separated path.
		/// </summary>
		public Transform FindChild(string name) => children.Find(child => child.name == name);

		// about the transform's own axes
		public void Rotate(float xAngle, float yAngle, float zAngle) {
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			var turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}
	}
}
