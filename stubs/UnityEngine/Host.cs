// Stand-in for the game engine's player loop: frames, messages, coroutines, destruction. Host is the host's entry, not an engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Object> doomed = new List<Object>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		// What the stand-ins recorded (achievements, ads, messages sent), for the host to show.
		public static List<string> records = new List<string>();

		public static void Record(string line)
		{
			records.Add(line);
			Debug.Log(line);
		}

		// A prefab is outside the scene: it never updates and Find never sees it.
		public static void MakePrefab(GameObject prefab) { prefab.prefab = true; }

		public static void SetPointer(float x, float y, bool held)
		{
			Input.pointer = new Vector3(x, y, 0);
			Input.held = held;
		}

		// Clears the scene and the engine's static state, and reloads the saved PlayerPrefs.
		public static void Reset()
		{
			objects.Clear();
			routines.Clear();
			doomed.Clear();
			records.Clear();
			Physics.touching.Clear();
			Time.now = Time.deltaTime = Time.frameCount = 0;
			Input.held = Input.was_held = false;
			PlayerPrefs.Load();
			Social.Active = new Local();
			QualitySettings.antiAliasing = 0;
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f);
			AudioListener.volume = 1f;
			Random.generator = new System.Random(1);
		}

		// One frame: Start of behaviours not yet started, triggers, Update, coroutines, then destruction.
		public static void Step(float step)
		{
			// No Awake, FixedUpdate or LateUpdate is ever called in this frame, unlike Unity's
			// frame.
			Time.frameCount++;
			Time.deltaTime = step;
			Time.now += step;
			Input.was_down = Input.held && !Input.was_held;
			Input.was_up = !Input.held && Input.was_held;
			Input.was_held = Input.held;
			foreach (MonoBehaviour b in Live())
				if (!b.enabled_sent)
				{
					b.enabled_sent = true;
					Call(b, "OnEnable", null, false);
				}
			foreach (MonoBehaviour b in Live())
				if (!b.started && b.go.live)
				{
					b.started = true;
					Call(b, "Start", null, false);
				}
			Physics.Triggers();
			foreach (MonoBehaviour b in Live())
				if (b.started && b.go.live && !b.destroyed) Call(b, "Update", null, false);
			foreach (Coroutine c in routines.ToArray())
			{
				if (!routines.Contains(c)) continue;
				if (!c.owner.go.live) routines.Remove(c);
				else if (c.frame < Time.frameCount && Time.now >= c.wake) Resume(c);
			}
			foreach (Object o in doomed.ToArray())
			{
				if (o is GameObject) Remove((GameObject) o);
				else
				{
					o.destroyed = true;
					((Component) o).go.components.Remove((Component) o);
				}
			}
			doomed.Clear();
		}

		static void Remove(GameObject go)
		{
			if (go.destroyed) return;
			// Destroying an object here sends OnDisable through Enable but never OnDestroy, which
			// Unity also calls.
			Enable(go, false);
			foreach (Transform child in go.transform) Remove(child.gameObject);
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
			if (go.transform.parent_transform != null) go.transform.parent_transform.children.Remove(go.transform);
		}

		static List<MonoBehaviour> Behaviours(GameObject go)
		{
			return go.components.FindAll(c => c is MonoBehaviour && !c.destroyed).ConvertAll(c => (MonoBehaviour) c);
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray()) if (go.live) all.AddRange(Behaviours(go));
			return all;
		}

		// OnEnable or OnDisable on the live behaviours of a hierarchy; disabling stops their coroutines.
		internal static void Enable(GameObject go, bool on)
		{
			if (!go.live) return;
			foreach (MonoBehaviour b in Behaviours(go))
				if (b.enabled_sent != on)
				{
					b.enabled_sent = on;
					if (!on) routines.RemoveAll(c => c.owner == b);
					Call(b, on ? "OnEnable" : "OnDisable", null, false);
				}
			foreach (Transform child in go.transform) Enable(child.gameObject, on);
		}

		internal static MethodInfo Method(MonoBehaviour b, string name, bool with_value)
		{
			string key = b.GetType().FullName + "." + name + with_value;
			MethodInfo found;
			if (!methods.TryGetValue(key, out found))
			{
				List<MethodInfo> all = new List<MethodInfo>();
				for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					all.AddRange(Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						m => m.Name == name && m.GetParameters().Length <= 1));
				found = methods[key] = all.Find(m => m.GetParameters().Length == (with_value ? 1 : 0)) ?? all.Find(m => true);
			}
			return found;
		}

		// Calls the method by name, whatever its visibility; an IEnumerator result runs as a coroutine. Exceptions are logged.
		internal static bool Call(MonoBehaviour b, string name, object value, bool with_value)
		{
			MethodInfo m = Method(b, name, with_value);
			if (m == null) return false;
			try
			{
				IEnumerator routine = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
				if (routine != null) b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
		{
			if (!Deliver(go, name, value, broadcast) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Deliver(GameObject go, string name, object value, bool broadcast)
		{
			if (!go.live) return false;
			bool received = false;
			foreach (MonoBehaviour b in Behaviours(go)) received |= Call(b, name, value, value != null);
			if (broadcast) foreach (Transform child in go.transform) received |= Deliver(child.gameObject, name, value, true);
			return received;
		}

		internal static void Resume(Coroutine c)
		{
			c.frame = Time.frameCount;
			try
			{
				if (c.invoke != null)
				{
					routines.Remove(c);
					Call(c.owner, c.invoke, null, false);
				}
				else if (!c.routine.MoveNext()) routines.Remove(c);
				else
				{
					// Only WaitForSeconds delays a coroutine here, so any other yielded value, a
					// nested coroutine included, resumes it next frame; Unity would wait for that
					// coroutine to finish.
					WaitForSeconds wait = c.routine.Current as WaitForSeconds;
					c.wake = wait == null ? 0 : Time.now + wait.seconds;
				}
			}
			catch (Exception e)
			{
				routines.Remove(c);
				Debug.LogException(e);
			}
		}
	}
}
