// Stand-in for the game engine (UnityEngine): objects, components, transforms and behaviours. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed;
		string object_name = "";
		public virtual string name { get { return object_name; } set { object_name = value; } }
		// A destroyed object equals null and is false, as in the engine.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return !a || !b ? !a && !b : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Clones the whole hierarchy; fields that point into the original's hierarchy point into the clone's.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			// The original is cast to GameObject, so passing a component here throws; Unity clones
			// the component's whole object and returns the cloned component.
			GameObject clone = Clone((GameObject) original, null, map);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Value is Component) || pair.Value is Transform) continue;
				for (Type t = pair.Value.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Only fields that hold an Object directly are pointed at the clone; Unity
						// also redirects Objects inside serialized arrays and lists.
						Object target = f.GetValue(pair.Value) as Object;
						if (!ReferenceEquals(target, null) && map.ContainsKey(target))
							f.SetValue(pair.Value, map[target]);
					}
			}
			Host.Enable(clone, true);
			return clone;
		}

		static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(original.name);
			clone.tag = original.tag;
			clone.layer = original.layer;
			clone.active_self = original.active_self;
			Transform from = original.transform, to = clone.transform;
			to.localPosition = from.localPosition;
			to.local_rotation = from.local_rotation;
			to.localScale = from.localScale;
			if (parent != null)
			{
				to.parent_transform = parent;
				parent.children.Add(to);
			}
			map[original] = clone;
			map[from] = to;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				Component copy = c.Copy();
				copy.go = clone;
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in from.children) Clone(child.gameObject, to, map);
			return clone;
		}

		// Takes effect at the end of the frame, children included.
		public static void Destroy(Object obj) { if (obj) Host.doomed.Add(obj); }
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool active_self = true, prefab;
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active_self; } }
		public bool activeInHierarchy { get { return active_self && (transform.parent_transform == null || transform.parent_transform.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool prefab_part { get { return transform.parent_transform == null ? prefab : transform.parent_transform.gameObject.prefab_part; } }
		internal bool live { get { return !destroyed && activeInHierarchy && !prefab_part; } }

		public void SetActive(bool value)
		{
			if (value == active_self) return;
			if (!value) Host.Enable(this, false);
			active_self = value;
			if (value) Host.Enable(this, true);
		}

		public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.Find(c => c.GetType().Name == type && !c.destroyed); }
		public T GetComponent<T>() where T : Component { return (T) GetComponent(typeof(T)); }
		/// <summary>
		/// No Awake or OnEnable reaches the new component here, whereas Unity calls them at once
		/// when the object is active.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.go = this;
			components.Add(c);
			return c;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Host.Send(this, method, value, options, false); }
		public void SendMessage(string method, SendMessageOptions options) { Host.Send(this, method, null, options, false); }
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Host.Send(this, method, value, options, true); }
		public void BroadcastMessage(string method, SendMessageOptions options) { Host.Send(this, method, null, options, true); }

		// Only active objects in the scene are found.
		public static GameObject Find(string name) { return Host.objects.Find(o => o.live && o.name == name); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return Host.objects.Find(o => o.live && o.tag == tag); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal Component Copy()
		{
			// MemberwiseClone copies every field, serialized or not, and leaves any list or array
			// shared with the original; Unity's Instantiate copies only serialized fields and
			// gives the clone its own collections.
			Component copy = (Component) MemberwiseClone();
			MonoBehaviour b = copy as MonoBehaviour;
			if (b != null) b.started = b.enabled_sent = false;
			return copy;
		}
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return go.renderer; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
		public GUIText guiText { get { return go.GetComponent<GUIText>(); } }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parent_transform;
		internal List<Transform> children = new List<Transform>();
		internal Quaternion local_rotation = Quaternion.identity;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return parent_transform; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (parent_transform != null) parent_transform.children.Remove(this);
				parent_transform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}
		public Vector3 lossyScale { get { return parent_transform == null ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return parent_transform == null ? local_rotation : parent_transform.rotation * local_rotation; }
			set { local_rotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
		}
		public Vector3 position
		{
			get { return parent_transform == null ? localPosition : parent_transform.TransformPoint(localPosition); }
			set { localPosition = parent_transform == null ? value : parent_transform.InverseTransformPoint(value); }
		}
		public Vector3 localEulerAngles { get { return local_rotation.eulerAngles; } set { local_rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public void Rotate(Vector3 eulers) { local_rotation = local_rotation * Quaternion.Euler(eulers); }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}
		public void DetachChildren() { foreach (Transform child in children.ToArray()) child.parent = null; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string invoke;
		internal double wake;
		internal int frame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Component
	{
		internal bool started, enabled_sent;

		// Runs to its first yield at once; stops when this object is destroyed or made inactive.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Host.routines.Add(c);
			Host.Resume(c);
			return c;
		}
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value) { return StartCoroutine((IEnumerator) Host.Method(this, method, value != null).Invoke(this, value == null ? null : new[] { value })); }
		public void Invoke(string method, float time)
		{
			Host.routines.Add(new Coroutine { owner = this, invoke = method, wake = Time.now + time, frame = Time.frameCount });
		}
		public static void print(object message) { Debug.Log(message); }
	}
}
