using UnityEngine;

/// <summary>
/// Holds the craft at hoverHeight over the ground below and drives it along its heading.
/// </summary>
public class HoverController : MonoBehaviour {
	public float throttle;
	public float brake;
	public float acceleration = 15;
	public float topSpeed = 30;
	public float brakeForce = 30;
	public float hoverHeight = 1;

	Rigidbody rb;

	void Awake() {
		rb = GetComponent<Rigidbody>();
	}

	void Update() {
		Vector3 local = transform.InverseTransformDirection(rb.velocity);
		RaycastHit hit;
		if (Physics.Raycast(transform.position, Vector3.down, out hit, hoverHeight * 2, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)) {
			Vector3 position = transform.position;
			position.y = hit.point.y + hoverHeight;
			transform.position = position;
			local.y = 0;
		}
		// Sideways slide is removed so the craft grips like a car.
		local.x = 0;
		local.z = Mathf.MoveTowards(local.z, throttle * topSpeed, acceleration * Time.deltaTime);
		local.z = Mathf.MoveTowards(local.z, 0, brake * brakeForce * Time.deltaTime);
		rb.velocity = transform.TransformDirection(local);
	}
}
