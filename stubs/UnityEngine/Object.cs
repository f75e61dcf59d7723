// Stand-in for the Unity engine: UnityEngine.Object (fake null, Destroy, Instantiate) and the plain asset types. Not the real engine; see README.
using System;

namespace UnityEngine {
	public class Object {
		static long nextId;
		internal long id = ++nextId;
		internal bool destroyed;
		internal bool destroyPending;
		string objectName = "";

		public string name {
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName () {
			return objectName;
		}

		internal virtual void SetName (string value) {
			objectName = value;
		}

		// Destroy takes effect at the end of the frame (Engine.Frame).
		public static void Destroy (Object obj) {
			if ((object)obj == null || obj.destroyed || obj.destroyPending) return;
			obj.destroyPending = true;
			Engine.pendingDestroys.Add(obj);
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Instantiate(original, position, rotation);
		}

		static bool IsNull (Object o) {
			return (object)o == null || o.destroyed;
		}

		public static bool operator == (Object a, Object b) {
			if ((object)a == null || (object)b == null) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool (Object o) {
			return !IsNull(o);
		}

		public override bool Equals (object other) {
			if (other == null) return destroyed;
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode () {
			return base.GetHashCode();
		}

		public override string ToString () {
			return name + " (" + GetType().FullName + ")";
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	public class Sprite : Object {
	}

	public class Material : Object {
	}

	public class Texture : Object {
	}

	public class AudioClip : Object {
		/// <summary>
		/// Defaults to 1 second and can be set here, unlike Unity, where length is read-only and
		/// comes from the clip's audio data.
		/// </summary>
		public float length { get; set; } = 1;
	}
}
