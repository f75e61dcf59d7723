// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, Transform and the built-in components (state only). Not the real engine; see README.
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		internal bool awoken;
		internal bool started;

		internal override string GetName () {
			return go != null ? go.name : base.GetName();
		}

		internal override void SetName (string value) {
			if (go != null) go.name = value;
			else base.SetName(value);
		}

		public GameObject gameObject {
			get { return go; }
		}

		public Transform transform {
			get { return go != null ? go.transform : null; }
		}

		public string tag {
			get { return go.tag; }
		}

		public T GetComponent<T> () {
			return go.GetComponent<T>();
		}

		public T[] GetComponents<T> () {
			return go.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			return go.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;

		public bool isActiveAndEnabled {
			get { return enabled && go != null && go.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour {
		public void Invoke (string methodName, float time) {
			Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = methodName, due = Engine.time + time });
		}
	}

	public class Transform : Component {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		// Rotation is only stored: it turns Translate but not the children.
		public Quaternion rotation = Quaternion.identity;

		internal Vector3 lossyScale {
			get { return parentT == null ? localScale : Mul(parentT.lossyScale, localScale); }
		}

		// world position = parent position + parent scale × local position
		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.position + Mul(parentT.lossyScale, localPosition); }
			set { localPosition = parentT == null ? value : Div(value - parentT.position, parentT.lossyScale); }
		}

		public Transform parent {
			get { return parentT; }
		}

		public void SetParent (Transform parent) {
			SetParent(parent, true);
		}

		public void SetParent (Transform parent, bool worldPositionStays) {
			Vector3 pos = position;
			Vector3 scale = lossyScale;
			if (parentT != null) parentT.children.Remove(this);
			parentT = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				localScale = parent == null ? scale : Div(scale, parent.lossyScale);
			}
			if (Engine.sceneLoaded && !go.prefab && go.activeInHierarchy) Engine.AwakeTree(go);
		}

		/// <summary>
		/// This matches direct children by exact name only, unlike Unity, whose Find also takes a
		/// path such as "a/b" to reach deeper descendants.
		/// </summary>
		public Transform Find (string name) {
			foreach (Transform c in children)
				if (c.go.name == name) return c;
			return null;
		}

		public Transform FindChild (string name) {
			return Find(name);
		}

		public void Translate (Vector3 translation) {
			position = position + rotation.Rotate(translation);
		}

		public Vector3 InverseTransformPoint (Vector3 position) {
			return Div(position - this.position, lossyScale);
		}

		internal void CopyFrom (Transform src) {
			localPosition = src.localPosition;
			localScale = src.localScale;
			rotation = src.rotation;
		}

		static Vector3 Mul (Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static float Div (float a, float b) {
			return b == 0 ? 0 : a / b;
		}

		static Vector3 Div (Vector3 a, Vector3 b) {
			return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);

		public Rect rect {
			// The rect is always centered as if the pivot were (0.5, 0.5). In Unity the rect's
			// position follows the pivot.
			get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
		}
	}

	public class Renderer : Component {
		public int sortingOrder;
		public Material material;
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[2];

		public void SetPosition (int index, Vector3 position) {
			// An index past the end grows the array, unlike Unity, which reports an out-of-bounds
			// index unless positionCount was raised first.
			if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		bool playing;
		float playStart;

		public void Play () {
			playing = clip != null;
			playStart = Engine.time;
		}

		public void Stop () {
			playing = false;
		}

		// Silent: "plays" for clip.length seconds, or until Stop when looping.
		public bool isPlaying {
			get { return playing && (loop || Engine.time - playStart < clip.length); }
		}
	}

	public class Animator : Behaviour {
		string state;

		/// <summary>
		/// The state switches at once, any name is accepted, and layerIndex below is ignored. In
		/// Unity the crossfade takes time and an unknown state name is reported.
		/// </summary>
		public void CrossFade (string stateName, float normalizedTransitionDuration) {
			state = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) {
			return new AnimatorStateInfo(state);
		}
	}

	public struct AnimatorStateInfo {
		readonly string state;

		internal AnimatorStateInfo (string state) {
			this.state = state;
		}

		public bool IsName (string name) {
			return state != null && state == name;
		}
	}

	public class ParticleSystem : Component {
		bool paused;

		public bool isPaused {
			get { return paused; }
		}

		public void Pause () {
			paused = true;
		}

		public void Play () {
			paused = false;
		}
	}

	public class Collider2D : Behaviour {
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;
	}

	public class PolygonCollider2D : Collider2D {
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;

		// The first active, enabled camera whose object is tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Camera c in Engine.cameras)
					if (!c.destroyed && !c.go.prefab && c.enabled && c.go.tag == "MainCamera" && c.go.activeInHierarchy) return c;
				return null;
			}
		}

		float UnitsPerPixel {
			get { return 2 * orthographicSize / Screen.height; }
		}

		public Vector3 ScreenToWorldPoint (Vector3 position) {
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(cam.x + (position.x - Screen.width / 2f) * k, cam.y + (position.y - Screen.height / 2f) * k, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3((position.x - cam.x) / k + Screen.width / 2f, (position.y - cam.y) / k + Screen.height / 2f, position.z - cam.z);
		}
	}
}
