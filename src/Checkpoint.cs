using UnityEngine;

public class Checkpoint : MonoBehaviour {
	/// <summary>
	/// The checkpoint the arrow points to.
	/// </summary>
	public static Checkpoint current;
	public Checkpoint next;

	void Start() {
		if (current == null) {
			current = this;
		}
	}

	void OnTriggerEnter(Collider col) {
		if (current == this && col.GetComponent<PlayerController>() != null) {
			current = next;
		}
	}
}
