/*
 * Follows the target at a fixed offset and turns to match the target's heading while staying
 * level.
 */
using UnityEngine;

public class CarMarker : MonoBehaviour {
	public Transform target;
	public Vector3 offset;

	void Start() {

	}

	void Update() {
		transform.position = target.position + offset;
		Vector3 f = target.forward;
		Vector3 p = transform.position + f;
		p.y = transform.position.y;

		transform.LookAt(p);
	}
}
