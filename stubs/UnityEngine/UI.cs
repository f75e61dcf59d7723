// Stand-in for the Unity engine: UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events (values held, nothing drawn). Not the real engine; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public delegate void UnityAction<T0> (T0 arg0);

	public abstract class UnityEventBase {
		internal List<Delegate> calls = new List<Delegate>();

		public void RemoveAllListeners () {
			calls.Clear();
		}

		// A copy for Instantiate: listeners on objects inside the prefab are bound to their copies.
		internal UnityEventBase Clone (Func<object, object> remap) {
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (Delegate d in calls) {
				object target = remap(d.Target);
				copy.calls.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
			}
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener (UnityAction call) {
			calls.Add(call);
		}

		public void Invoke () {
			foreach (Delegate d in calls.ToArray()) ((UnityAction)d)();
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener (UnityAction<T0> call) {
			calls.Add(call);
		}

		public void Invoke (T0 arg0) {
			foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
		Image targetImage;

		// Unity's target graphic; as the editor sets it, the Image on the same object unless set.
		public Image image {
			get {
				if (targetImage == null && gameObject != null) targetImage = gameObject.GetComponent<Image>();
				return targetImage;
			}
			set { targetImage = value; }
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> {
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on = true;

		// Setting a different value invokes onValueChanged, as Unity does.
		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		static EventSystem instance;

		public static EventSystem current {
			get {
				if (instance == null) instance = new EventSystem();
				return instance;
			}
		}

		// UI is clicked with the host's `click`, never through the pointer.
		public bool IsPointerOverGameObject () {
			return false;
		}
	}
}
