// Stand-in for the Unity engine, which is not rebuilt here: objects, components and the transform
// hierarchy, in their plainest working form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		readonly int id = ++lastId;
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() {
			return id;
		}

		/// <summary>
		/// Only a GameObject can be cloned in this stub: a component passed here fails the cast,
		/// while Unity clones that component's GameObject and returns the copied component.
		/// </summary>
		public static Object Instantiate(Object original) {
			return Engine.Clone((GameObject)original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Clone((GameObject)original, position, rotation);
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) {
			// A component passed here is ignored in this stub, while Unity removes that component
			// from its GameObject.
			GameObject go = obj as GameObject;
			if(go != null) {
				Engine.doomed.Add(go);
			}
		}

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			if((object)a == null || (object)b == null) {
				return Dead(a) && Dead(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object obj) {
			return !Dead(obj);
		}

		static bool Dead(Object obj) {
			return (object)obj == null || obj.destroyed;
		}

		public override bool Equals(object other) {
			return this == (other as Object);
		}

		public override int GetHashCode() {
			return id;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.scene.Add(this);
			Engine.sceneChanged = true;
		}

		public GameObject gameObject {
			get { return this; }
		}

		public AudioSource audio {
			get { return GetComponent<AudioSource>(); }
		}

		public bool activeInHierarchy {
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			activeSelf = value;
			Engine.sceneChanged = true;
		}

		// For the host, which builds the scene as a scene file would.
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			Attach(component);
			return component;
		}

		// As Unity's serializer does, public GUIStyle fields are never null.
		internal void Attach(Component component) {
			component.gameObject = this;
			components.Add(component);
			foreach(FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if(field.FieldType == typeof(GUIStyle) && field.GetValue(component) == null) {
					field.SetValue(component, new GUIStyle { name = field.Name });
				}
			}
			Engine.sceneChanged = true;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component component in components) {
				if(component is T) {
					return (T)component;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			return Array.ConvertAll(GetComponentsInChildren(typeof(T)), c => (T)c);
		}

		// The object itself and its active children.
		public Component[] GetComponentsInChildren(Type type) {
			var found = new List<Component>();
			Collect(type, found);
			return found.ToArray();
		}

		void Collect(Type type, List<Component> found) {
			found.AddRange(components.FindAll(type.IsInstanceOfType));
			foreach(Transform child in transform.children) {
				if(child.gameObject.activeSelf) {
					child.gameObject.Collect(type, found);
				}
			}
		}

		public void SendMessage(string methodName, object value) {
			Engine.Send(this, methodName, value, true);
		}

		public static GameObject Find(string name) {
			// The name is matched whole here; Unity also reads a name containing '/' as a path
			// through the hierarchy, which this stub does not.
			return Engine.scene.Find(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) {
			return Engine.scene.Find(go => go.tag == tag && go.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return FindWithTag(tag);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public string tag {
			get { return gameObject.tag; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			return gameObject.GetComponentsInChildren<T>();
		}

		public Animation animation {
			get { return GetComponent<Animation>(); }
		}

		public Rigidbody rigidbody {
			get { return GetComponent<Rigidbody>(); }
		}

		public AudioSource audio {
			get { return GetComponent<AudioSource>(); }
		}

		public Collider collider {
			get { return GetComponent<Collider>(); }
		}

		// A clone takes the original's public fields.
		internal virtual void CopyFrom(Component original) {
			foreach(FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				// Only public fields are copied here, while Unity's Instantiate also copies
				// private fields marked SerializeField.
				field.SetValue(this, field.GetValue(original));
			}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		public void StartCoroutine(IEnumerator routine) {
			Engine.StartRoutine(this, routine, null);
		}

		public void StartCoroutine(string methodName) {
			MethodInfo method = Engine.FindMethod(GetType(), methodName);
			Engine.StartRoutine(this, (IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) {
			Engine.StopRoutines(this, methodName);
		}
	}

	public sealed class Transform : Component {
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position {
			// World position here ignores the parents' localScale, unlike Unity, where a scaled
			// parent also scales its children's local positions.
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		// Keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if(parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if(value != null) {
					value.children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
				Engine.sceneChanged = true;
			}
		}

		public Transform root {
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public void LookAt(Transform target) {
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 direction = worldPosition - position;
			if(direction != Vector3.zero) {
				rotation = Quaternion.LookRotation(direction);
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public Vector3 InverseTransformDirection(Vector3 direction) {
			return Quaternion.Inverse(rotation) * direction;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {
		}
	}
}
