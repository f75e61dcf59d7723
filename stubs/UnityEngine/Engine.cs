// Stand-in for the Unity engine: the player loop (registry, scene load, frames, messages, Invoke, deferred Destroy, mouse events). Not the real engine; see README.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		// Host side (stand-in only).
		public static List<Type> executionOrder = new List<Type>();
		public static float step = 0.02f;
		public static bool quitRequested;

		public static float time {
			get { return (float)clock; }
		}

		public static IEnumerable<GameObject> liveObjects {
			get {
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject go in objects)
					if (!go.destroyed) list.Add(go);
				return list;
			}
		}

		// Engine state.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static bool sceneLoaded;
		static double clock;
		static GameObject lastMouseHit;

		internal class PendingInvoke {
			public MonoBehaviour target;
			public string method;
			public float due;
		}

		// Forget everything; the Random generator is seeded anew with `seed`.
		public static void Reset (int seed = 0) {
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			cameras.Clear();
			pendingDestroys.Clear();
			invokes.Clear();
			sceneLoaded = false;
			quitRequested = false;
			clock = 0;
			lastMouseHit = null;
			step = 0.02f;
			Input.Reset();
			Random.rng = new System.Random(seed);
		}

		// The hierarchy becomes an asset: out of the registry, only a template for Instantiate.
		public static void MakePrefab (GameObject go) {
			List<GameObject> tree = new List<GameObject>();
			Cloner.CollectTree(go, tree);
			foreach (GameObject g in tree) {
				g.prefab = true;
				objects.Remove(g);
				foreach (Component c in g.components) {
					behaviours.Remove(c as MonoBehaviour);
					colliders.Remove(c as Collider2D);
					cameras.Remove(c as Camera);
				}
			}
		}

		// Unity's scene load: Awake on every component of active objects, executionOrder types first.
		public static void LoadScene () {
			sceneLoaded = true;
			List<Component> all = new List<Component>();
			foreach (GameObject go in objects.ToArray())
				all.AddRange(go.components);
			RunAwakes(all);
		}

		// `eventSystem` is the UI's input (the host's clicks): it runs in the Update phase, as Unity's EventSystem does.
		public static void Frame (Action eventSystem = null) {
			MonoBehaviour[] snapshot = OrderedSnapshot();
			MouseEvents();
			foreach (MonoBehaviour b in snapshot)
				if (!b.started && Runnable(b)) {
					b.started = true;
					Send(b, Messages.Of(b).start);
				}
			foreach (MonoBehaviour b in snapshot)
				if (b.started && Runnable(b)) Send(b, Messages.Of(b).fixedUpdate);
			if (eventSystem != null) {
				try {
					eventSystem();
				}
				catch (Exception e) {
					LogException(e);
				}
			}
			foreach (MonoBehaviour b in snapshot)
				if (b.started && Runnable(b)) Send(b, Messages.Of(b).update);
			RunInvokes();
			EndOfFrame();
		}

		// An exception in a message is printed and the frame goes on, as Unity logs and continues.
		public static void LogException (Exception e) {
			string at = "";
			if (e.StackTrace != null) {
				string first = e.StackTrace.Split('\n')[0].Trim();
				if (first.StartsWith("at ")) first = first.Substring(3);
				at = " at " + first;
			}
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + at);
		}

		internal static void Send (MonoBehaviour b, Action<MonoBehaviour> message) {
			if (message == null) return;
			try {
				message(b);
			}
			catch (Exception e) {
				LogException(e);
			}
		}

		static bool Runnable (MonoBehaviour b) {
			return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy;
		}

		static int OrderOf (Component c) {
			int i = executionOrder.IndexOf(c.GetType());
			return i < 0 ? int.MaxValue : i;
		}

		static MonoBehaviour[] OrderedSnapshot () {
			MonoBehaviour[] all = behaviours.ToArray();
			if (executionOrder.Count == 0) return all;
			List<MonoBehaviour> first = new List<MonoBehaviour>();
			List<MonoBehaviour> rest = new List<MonoBehaviour>(all.Length);
			foreach (MonoBehaviour b in all)
				(executionOrder.Contains(b.GetType()) ? first : rest).Add(b);
			if (first.Count == 0) return all;
			List<MonoBehaviour> sorted = new List<MonoBehaviour>();
			for (int i = 0; i < executionOrder.Count; i++)
				foreach (MonoBehaviour b in first)
					if (OrderOf(b) == i) sorted.Add(b);
			sorted.AddRange(rest);
			return sorted.ToArray();
		}

		internal static Component CreateComponent (Type type, GameObject go) {
			Component c;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				c = (Component)Activator.CreateInstance(type, true);
			else
				c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			c.go = go;
			go.components.Add(c);
			if (!go.prefab) {
				if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
				if (c is Collider2D) colliders.Add((Collider2D)c);
				if (c is Camera) cameras.Add((Camera)c);
			}
			return c;
		}

		// Awake for the components of `go`'s hierarchy that are active and not yet awoken.
		internal static void AwakeTree (GameObject go) {
			List<GameObject> tree = new List<GameObject>();
			Cloner.CollectTree(go, tree);
			List<Component> all = new List<Component>();
			foreach (GameObject g in tree)
				all.AddRange(g.components);
			RunAwakes(all);
		}

		static void RunAwakes (List<Component> all) {
			List<Component> ordered = new List<Component>();
			for (int i = 0; i < executionOrder.Count; i++)
				foreach (Component c in all)
					if (OrderOf(c) == i) ordered.Add(c);
			foreach (Component c in all)
				if (OrderOf(c) == int.MaxValue) ordered.Add(c);
			foreach (Component c in ordered) {
				if (c.awoken || c.destroyed || c.go.prefab || !c.go.activeInHierarchy) continue;
				c.awoken = true;
				if (c is MonoBehaviour) Send((MonoBehaviour)c, Messages.Of((MonoBehaviour)c).awake);
			}
		}

		// Topmost (smallest world z, then latest created) active, enabled collider under the pointer.
		static GameObject HitUnderPointer () {
			Camera cam = Camera.main;
			if (cam == null) return null;
			Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
			Collider2D best = null;
			float bestZ = 0;
			foreach (Collider2D c in colliders) {
				if (c.destroyed || !c.enabled || !c.go.activeInHierarchy) continue;
				Transform t = c.transform;
				Vector3 pos = t.position;
				Vector3 s = t.lossyScale;
				if (!Contains(c, pos, new Vector2(Math.Abs(s.x), Math.Abs(s.y)), p)) continue;
				if (best == null || pos.z < bestZ || (pos.z == bestZ && c.id > best.id)) {
					best = c;
					bestZ = pos.z;
				}
			}
			return best == null ? null : best.go;
		}

		static bool Contains (Collider2D c, Vector3 pos, Vector2 s, Vector3 p) {
			if (c is CircleCollider2D) {
				// The radius is scaled by the x scale only, unlike Unity, which scales a
				// CircleCollider2D by the larger of its x and y scale.
				float r = ((CircleCollider2D)c).radius * s.x;
				float dx = p.x - pos.x, dy = p.y - pos.y;
				return dx * dx + dy * dy <= r * r;
			}
			float minX, minY, maxX, maxY;
			if (c is BoxCollider2D) {
				BoxCollider2D box = (BoxCollider2D)c;
				minX = box.offset.x - box.size.x / 2;
				maxX = box.offset.x + box.size.x / 2;
				minY = box.offset.y - box.size.y / 2;
				maxY = box.offset.y + box.size.y / 2;
			}
			else if (c is PolygonCollider2D && ((PolygonCollider2D)c).points.Length > 0) {
				Vector2[] pts = ((PolygonCollider2D)c).points;
				minX = maxX = pts[0].x;
				minY = maxY = pts[0].y;
				foreach (Vector2 v in pts) {
					minX = Math.Min(minX, v.x);
					maxX = Math.Max(maxX, v.x);
					minY = Math.Min(minY, v.y);
					maxY = Math.Max(maxY, v.y);
				}
			}
			else return false;
			return p.x >= pos.x + minX * s.x && p.x <= pos.x + maxX * s.x && p.y >= pos.y + minY * s.y && p.y <= pos.y + maxY * s.y;
		}

		// As Unity's SendMouseEvents: OnMouseDown, then OnMouseExit / OnMouseEnter / OnMouseOver.
		static void MouseEvents () {
			GameObject hit = HitUnderPointer();
			if (Input.GetMouseButtonDown(0) && hit != null) SendTo(hit, m => m.mouseDown);
			if (hit != null && hit == lastMouseHit) SendTo(hit, m => m.mouseOver);
			else {
				if (lastMouseHit != null) SendTo(lastMouseHit, m => m.mouseExit);
				if (hit != null) {
					SendTo(hit, m => m.mouseEnter);
					SendTo(hit, m => m.mouseOver);
				}
			}
			lastMouseHit = hit;
		}

		static void SendTo (GameObject go, Func<Messages, Action<MonoBehaviour>> pick) {
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed && b.awoken && b.enabled) Send(b, pick(Messages.Of(b)));
			}
		}

		internal static void SendQuit () {
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.go.activeInHierarchy) Send(b, Messages.Of(b).applicationQuit);
		}

		static void RunInvokes () {
			foreach (PendingInvoke inv in invokes.ToArray()) {
				if (inv.due > time + 1e-4f) continue;
				invokes.Remove(inv);
				if (inv.target.destroyed) continue;
				Action<MonoBehaviour> m = Messages.Find(inv.target.GetType(), inv.method);
				if (m == null) Console.WriteLine("Error: Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
				else Send(inv.target, m);
			}
		}

		static void EndOfFrame () {
			if (pendingDestroys.Count > 0) DestroyPending();
			Input.EndFrame();
			clock += step;
		}

		static void DestroyPending () {
			foreach (Object o in pendingDestroys.ToArray()) {
				o.destroyPending = false;
				if (o is GameObject) {
					GameObject go = (GameObject)o;
					Transform t = go.transform;
					if (t.parentT != null) t.parentT.children.Remove(t);
					t.parentT = null;
					List<GameObject> tree = new List<GameObject>();
					Cloner.CollectTree(go, tree);
					foreach (GameObject g in tree) {
						g.destroyed = true;
						foreach (Component c in g.components) c.destroyed = true;
					}
				}
				else if (o is Component) {
					Component c = (Component)o;
					if (c is Transform) continue;
					if (c.go != null) c.go.components.Remove(c);
					c.destroyed = true;
				}
				else o.destroyed = true;
			}
			pendingDestroys.Clear();
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			cameras.RemoveAll(c => c.destroyed);
			invokes.RemoveAll(i => i.target.destroyed);
			if ((object)lastMouseHit != null && lastMouseHit.destroyed) lastMouseHit = null;
		}

		// Unity messages of a MonoBehaviour type, found by reflection (private too) and cached as delegates.
		internal class Messages {
			/// <summary>
			/// No OnEnable, OnDisable or OnDestroy is ever sent, so SetActive, changes to enabled
			/// and Destroy call none of them, unlike Unity.
			/// </summary>
			public Action<MonoBehaviour> awake, start, update, fixedUpdate, mouseEnter, mouseOver, mouseDown, mouseExit, applicationQuit;
			static readonly Dictionary<Type, Messages> byType = new Dictionary<Type, Messages>();
			static readonly Dictionary<string, Action<MonoBehaviour>> byName = new Dictionary<string, Action<MonoBehaviour>>();

			public static Messages Of (MonoBehaviour b) {
				Type t = b.GetType();
				Messages m;
				if (!byType.TryGetValue(t, out m)) {
					m = new Messages {
						awake = Find(t, "Awake"), start = Find(t, "Start"), update = Find(t, "Update"), fixedUpdate = Find(t, "FixedUpdate"),
						mouseEnter = Find(t, "OnMouseEnter"), mouseOver = Find(t, "OnMouseOver"), mouseDown = Find(t, "OnMouseDown"),
						mouseExit = Find(t, "OnMouseExit"), applicationQuit = Find(t, "OnApplicationQuit"),
					};
					byType[t] = m;
				}
				return m;
			}

			public static Action<MonoBehaviour> Find (Type type, string name) {
				string key = type.AssemblyQualifiedName + ":" + name;
				Action<MonoBehaviour> d;
				if (byName.TryGetValue(key, out d)) return d;
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (mi == null) continue;
					ParameterExpression p = Expression.Parameter(typeof(MonoBehaviour), "b");
					// The method's return value is dropped. A Start written as an IEnumerator only
					// creates its iterator, and none of its body runs, unlike Unity, which runs it
					// as a coroutine.
					d = Expression.Lambda<Action<MonoBehaviour>>(Expression.Call(Expression.Convert(p, t), mi), p).Compile();
					break;
				}
				byName[key] = d;
				return d;
			}
		}
	}
}
