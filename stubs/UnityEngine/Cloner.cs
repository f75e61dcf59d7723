// Stand-in for the Unity engine: Instantiate as Unity's serializer does it (deep copy, inner references remapped). Not the real engine; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
	internal static class Cloner {
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static void CollectTree (GameObject go, List<GameObject> tree) {
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				CollectTree(child.go, tree);
		}

		internal static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			if (original is Component) {
				Component c = (Component)original;
				GameObject copy = (GameObject)Instantiate(c.go, position, rotation);
				return copy.components[c.go.components.IndexOf(c)];
			}
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = (GameObject)original;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			List<Component> clones = new List<Component>();
			// Objects and components first, so that every reference inside the prefab can be remapped.
			foreach (GameObject src in tree) {
				GameObject dst = new GameObject(src == root ? src.name + "(Clone)" : src.name, src.transform is RectTransform);
				dst.tag = src.tag;
				dst.layer = src.layer;
				dst.SetActiveQuiet(src.activeSelf);
				map[src] = dst;
				map[src.transform] = dst.transform;
				if (src != root) {
					Transform parent = (Transform)map[src.transform.parentT];
					dst.transform.parentT = parent;
					parent.children.Add(dst.transform);
				}
				dst.transform.CopyFrom(src.transform);
				if (src.transform is RectTransform) ((RectTransform)dst.transform).sizeDelta = ((RectTransform)src.transform).sizeDelta;
				for (int i = 1; i < src.components.Count; i++) {
					Component c = Engine.CreateComponent(src.components[i].GetType(), dst);
					map[src.components[i]] = c;
					sources.Add(src.components[i]);
					clones.Add(c);
				}
			}
			for (int i = 0; i < clones.Count; i++)
				CopyFields(sources[i], clones[i], map);
			GameObject result = (GameObject)map[root];
			result.transform.localPosition = position;
			result.transform.rotation = rotation;
			if (result.activeSelf) Engine.AwakeTree(result);
			return result;
		}

		// Unity's serializer makes a missing public List / array an empty one.
		internal static void InitSerializedLists (Component c) {
			foreach (FieldInfo f in Fields(c.GetType())) {
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (IsList(t)) f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		static void CopyFields (Component src, Component dst, Dictionary<Object, Object> map) {
			Func<object, object> remap = o => {
				Object u = o as Object;
				Object m;
				return (object)u != null && map.TryGetValue(u, out m) ? m : o;
			};
			foreach (FieldInfo f in Fields(src.GetType())) {
				object v = f.GetValue(src);
				Type t = f.FieldType;
				if (v == null) {
					if (f.DeclaringType.Assembly == typeof(Object).Assembly) f.SetValue(dst, null);
					else if (t.IsArray) f.SetValue(dst, Array.CreateInstance(t.GetElementType(), 0));
					else if (IsList(t)) f.SetValue(dst, Activator.CreateInstance(t));
					else f.SetValue(dst, null);
				}
				else if (v is UnityEventBase) f.SetValue(dst, ((UnityEventBase)v).Clone(remap));
				else if (v is Array) {
					Array a = (Array)v;
					Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(remap(a.GetValue(i)), i);
					f.SetValue(dst, copy);
				}
				else if (v is IList && IsList(t)) {
					IList copy = (IList)Activator.CreateInstance(t);
					foreach (object e in (IList)v) copy.Add(remap(e));
					f.SetValue(dst, copy);
				}
				else f.SetValue(dst, remap(v));
			}
		}

		// The fields Unity would serialize: every field of the engine's own components; of game scripts the
		// public or [SerializeField] ones (not static, const, readonly or [NonSerialized]) of serializable kinds.
		static FieldInfo[] Fields (Type type) {
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (engine ? Serializable(f.FieldType) : (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						list.Add(f);
				}
			}
			result = list.ToArray();
			fieldCache[type] = result;
			return result;
		}

		static bool Serializable (Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (IsList(t)) return Element(t.GetGenericArguments()[0]);
			return Element(t) || typeof(UnityEventBase).IsAssignableFrom(t);
		}

		/// <summary>
		/// Any value type counts here, and no plain class but string does. Unity serializes only
		/// structs and classes marked [Serializable], and it deep-copies those classes. So here a
		/// field of a custom [Serializable] class is not copied into a clone and keeps the value
		/// the new component started with.
		/// </summary>
		static bool Element (Type t) {
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static bool IsList (Type t) {
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}
	}
}
