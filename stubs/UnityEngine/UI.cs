// Stand-in for Unity's UI, events, pointer events and navigation (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.AI): they keep their state; the host taps the buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() {
			foreach (UnityAction call in calls.ToArray()) call();
		}

		/// <summary>
		/// For Instantiate: listeners on objects inside the copy are bound to the copies.
		/// </summary>
		internal UnityEvent Copy(Func<object, object> map) {
			var copy = new UnityEvent();
			foreach (UnityAction call in calls) {
				object target = call.Target is Object ? map(call.Target) : call.Target;
				copy.calls.Add(target == call.Target ? call : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method));
			}
			return copy;
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
		public float fillAmount = 1;
	}

	public class Button : Behaviour {
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }

	public interface IPointerDownHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler {
		void OnPointerUp(PointerEventData eventData);
	}
}

namespace UnityEngine.AI {
	/// <summary>
	/// Moves its object straight toward the destination at speed each frame.
	/// </summary>
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f, radius = 0.5f, height = 2;
		public Vector3 destination;
		bool hasPath;

		public bool SetDestination(Vector3 target) {
			destination = target;
			hasPath = true;
			return true;
		}

		void Update() {
			if (hasPath) transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
		}
	}
}
