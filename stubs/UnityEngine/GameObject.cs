// Stand-in for the Unity engine: GameObject (components, activation, Find by name and tag). Not the real engine; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool prefab;
		bool active = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject (string name) : this(name, false) {
		}

		public GameObject (string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0) {
			foreach (Type t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		internal GameObject (string name, bool rect) {
			this.name = name;
			Transform t = rect ? new RectTransform() : new Transform();
			t.go = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.parentT)
					if (!t.go.active) return false;
				return true;
			}
		}

		internal void SetActiveQuiet (bool value) {
			active = value;
		}

		public void SetActive (bool value) {
			if (active == value) return;
			active = value;
			if (value && Engine.sceneLoaded && !prefab && activeInHierarchy) Engine.AwakeTree(this);
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent (Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			Component c = Engine.CreateComponent(type, this);
			Cloner.InitSerializedLists(c);
			if (Engine.sceneLoaded && !prefab && activeInHierarchy) Engine.AwakeTree(this);
			return c;
		}

		public T GetComponent<T> () {
			foreach (Component c in components)
				if (c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T> () {
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T> (GameObject go, List<T> list, bool includeInactive) {
			foreach (Component c in go.components)
				if (c is T) list.Add((T)(object)c);
			foreach (Transform child in go.transform.children)
				if (includeInactive || child.go.active) Collect(child.go, list, includeInactive);
		}

		public static GameObject Find (string name) {
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// Any tag string is accepted, and an unmatched one gives null here (or an empty array
		/// below). Unity instead throws a UnityException for a tag that is not defined in the Tag
		/// Manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) {
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
