// Stand-in for the Unity engine's player loop: the host (the example or a test) builds the scene,
// calls Load, then Step once a frame. Not part of Unity's API; it does the host's part plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Object> destroyQueue = new List<Object>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// While the host builds its scene, Awake and OnEnable wait for Load.
		/// </summary>
		public static bool loading;
		/// <summary>
		/// Exceptions thrown by the game's scripts; each is printed and the frame goes on, as in Unity.
		/// </summary>
		public static List<Exception> errors = new List<Exception>();

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public float wake;
			public int frame;
		}

		/// <summary>
		/// Marks a root object as a prefab: outside the running scene, only copied by Instantiate.
		/// </summary>
		public static void Prefab(GameObject root) { root.prefab = true; }

		public static void Load() {
			loading = false;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && go.live && go.active) Activated(go, true);
		}

		/// <summary>
		/// Empties the scene and restores time, input, prefs in memory, device and screen.
		/// </summary>
		public static void Reset() {
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			errors.Clear();
			loading = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.file = null;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.quitRequested = false;
			Screen.width = 1280;
			Screen.height = 720;
			AudioListener.volume = 1;
			Random.InitState(0);
		}

		/// <summary>
		/// One frame in Unity's order: Start, physics and its messages, Update, coroutines,
		/// LateUpdate, visibility messages, then the objects destroyed in the frame are removed.
		/// </summary>
		public static void Step(float seconds) {
			Time.Advance(seconds);
			Input.BeginFrame();
			foreach (Behaviour b in Behaviours(false))
				if (!b.started && Runs(b)) {
					b.started = true;
					Call(b, "Start");
				}
			// Physics runs once per frame with the frame's own delta time and no FixedUpdate is
			// called, whereas Unity steps physics, with FixedUpdate before each step, at a fixed
			// interval, zero or more times a frame.
			Physics.Simulate(Time.deltaTime);
			Each("Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.owner.destroyed || !r.owner.go.live || !r.owner.go.activeInHierarchy) routines.Remove(r);
				else if (r.frame != Time.frameCount && Time.time >= r.wake && !Advance(r)) routines.Remove(r);
			}
			Each("LateUpdate");
			Camera cam = Camera.main;
			foreach (GameObject go in Running())
				foreach (Renderer r in go.GetComponents<Renderer>()) {
					// Only the renderer's position is tested against the main camera; Unity counts
					// a renderer as visible when any camera would draw its bounds, so objects
					// straddling the view edge can differ.
					bool visible = cam != null && cam.Sees(r.transform.position);
					if (visible == r.isVisible) continue;
					r.isVisible = visible;
					Send(go, visible ? "OnBecameVisible" : "OnBecameInvisible", null);
				}
			Flush();
		}

		internal static IEnumerable<GameObject> Running() {
			foreach (GameObject go in objects.ToArray())
				if (go.live && go.activeInHierarchy) yield return go;
		}

		static List<Behaviour> Behaviours(bool started) {
			var list = new List<Behaviour>();
			foreach (GameObject go in Running())
				foreach (Component c in go.components)
					if (c is Behaviour b && b.awoken && (b.started || !started)) list.Add(b);
			return list;
		}

		static bool Runs(Behaviour b) { return b.enabled && !b.destroyed && b.go.live && b.go.activeInHierarchy; }

		static void Each(string method) {
			foreach (Behaviour b in Behaviours(true)) if (Runs(b)) Call(b, method);
		}

		internal static void Send(GameObject go, string method, object arg) {
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && b.awoken && Runs(b)) Call(b, method, arg);
		}

		internal static void Call(Behaviour b, string method, object arg = null) {
			var key = (b.GetType(), method);
			if (!methods.TryGetValue(key, out MethodInfo m)) {
				for (Type t = b.GetType(); m == null && t != typeof(Behaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == method && mi.GetParameters().Length <= 1) m = mi;
				methods[key] = m;
			}
			if (m == null) return;
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e) {
				Report(e.InnerException, b.GetType().Name + "." + method);
			}
		}

		static void Report(Exception e, string where) {
			errors.Add(e);
			Console.WriteLine("[error] " + where + ": " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		internal static void Activated(GameObject go, bool on) {
			if (loading || !go.live) return;
			foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>()) {
				if (on) Wake(b);
				else Sleep(b);
			}
		}

		internal static void Wake(Behaviour b) {
			if (loading) return;
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled && !b.onEnableCalled && !b.destroyed && b.go.activeInHierarchy) {
				b.onEnableCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Sleep(Behaviour b) {
			if (!b.onEnableCalled) return;
			b.onEnableCalled = false;
			Call(b, "OnDisable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body) {
			var r = new Routine { owner = owner, body = body };
			if (Advance(r)) routines.Add(r);
			return new Coroutine();
		}

		static bool Advance(Routine r) {
			try {
				if (!r.body.MoveNext()) return false;
			}
			catch (Exception e) {
				Report(e, r.owner.GetType().Name + " coroutine");
				return false;
			}
			r.frame = Time.frameCount;
			// Only WaitForSeconds delays a routine; any other yielded value, a Coroutine included,
			// resumes it on the next frame, while Unity waits for a yielded Coroutine to finish.
			r.wake = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			return true;
		}

		internal static void Destroy(Object obj) {
			if (obj != null && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		static void Flush() {
			foreach (Object obj in destroyQueue.ToArray()) {
				if (obj.destroyed) continue;
				if (obj is GameObject go) {
					if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
					Remove(go);
				}
				else if (obj is Component c) {
					Finish(c);
					c.go.components.Remove(c);
				}
			}
			destroyQueue.Clear();
		}

		static void Remove(GameObject go) {
			foreach (Transform child in go.transform) Remove(child.gameObject);
			foreach (Component c in go.components) Finish(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Finish(Component c) {
			if (c is Behaviour b) {
				Sleep(b);
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		/// <summary>
		/// Copies the whole hierarchy with its components; references that lead inside it are pointed
		/// at the copies. The copy is live at once.
		/// </summary>
		internal static Object Copy(Object original, Vector3? position = null, Quaternion? rotation = null) {
			GameObject src = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, map);
			foreach (Object o in map.Values) {
				for (Type t = o.GetType(); t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string))
							f.SetValue(o, Map(f.GetValue(o), map));
			}
			copy.name = src.name + "(Clone)";
			copy.transform.parentTransform = null;
			copy.transform.localPos = position ?? src.transform.position;
			copy.transform.localRot = rotation ?? src.transform.rotation;
			if (copy.active) Activated(copy, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var go = (GameObject)src.Clone();
			go.components = new List<Component>();
			go.prefab = false;
			objects.Add(go);
			map[src] = go;
			foreach (Component c in src.components) {
				// The memberwise copy keeps every field, private and non-serialized ones too,
				// which Unity's Instantiate leaves at their initial values.
				var copy = (Component)c.Clone();
				if (copy is Behaviour b) b.awoken = b.started = b.onEnableCalled = false;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, map);
			return go;
		}

		static object Map(object value, Dictionary<Object, Object> map) {
			switch (value) {
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array a:
					var array = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) array.SetValue(Map(a.GetValue(i), map), i);
					return array;
				case IList l when value.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in l) list.Add(Map(item, map));
					return list;
				case Events.UnityEvent e:
					return e.Copy(target => Map(target, map));
				default:
					return value;
			}
		}
	}
}
