using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's car: drives through HoverController on land and flies along its heading.
/// </summary>
public class PlayerController : MonoBehaviour {
	public static PlayerController instance;
	public static float healthPercent = 1;
	/// <summary>
	/// Past positions of the car, oldest first; police respawn there out of sight.
	/// </summary>
	public static List<Vector3> npcSpawnPos = new List<Vector3>();

	public bool flight;
	public float turnSpeed = 90;
	public float nitroBoost = 1.5f;
	public float flightSpeed = 30;
	public float spawnPosDistance = 20;

	Health health;
	HoverController controller;
	Rigidbody rb;
	Vector3 lastSpawnPos;

	void Awake() {
		instance = this;
		health = GetComponent<Health>();
		controller = GetComponent<HoverController>();
		rb = GetComponent<Rigidbody>();
		lastSpawnPos = transform.position;
	}

	void Update() {
		healthPercent = health.current / health.max;

		if (Vector3.Distance(transform.position, lastSpawnPos) >= spawnPosDistance) {
			lastSpawnPos = transform.position;
			npcSpawnPos.Add(lastSpawnPos);
		}

		// Full fuel (3) lasts three minutes.
		Game.fuel = Mathf.MoveTowards(Game.fuel, 0, Time.deltaTime / 60);
		bool canDrive = Game.fuel > 0 && health.current > 0;
		float turn = canDrive ? turnSpeed * Time.deltaTime : 0;

		controller.enabled = !flight;
		rb.useGravity = !flight;
		if (flight) {
			transform.Rotate(-Inputs.steer.y * turn, Inputs.steer.x * turn, 0);
			rb.velocity = canDrive ? transform.forward * flightSpeed : Vector3.zero;
		}
		else {
			// Back on land the car levels out to its heading.
			Vector3 heading = transform.forward;
			heading.y = 0;
			transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
			transform.Rotate(0, Inputs.steer.x * turn, 0);
			controller.throttle = canDrive ? Mathf.Clamp(Inputs.throttle, -1, 1) * (Inputs.nitro ? nitroBoost : 1) : 0;
			controller.brake = canDrive ? 0 : 1;
		}
	}

	public void Respawn() {
		transform.position = Game.Instance.respawn.position;
		transform.rotation = Game.Instance.respawn.rotation;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
	}

	public void Revive() {
		health.Set(health.max);
	}
}
