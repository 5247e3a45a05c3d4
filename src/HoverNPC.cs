/*
 * Runs an enemy hover craft that chases and shoots the player. It drives a HoverController on
 * land, or sets the Rigidbody directly in the air, depending on whether the player flies, the
 * shared pauseTimer has passed and fuel remains. A NavMeshAgent child is detached at Start and
 * used as a marker to follow when the target is out of sight; waypoints also serve in the air.
 * Front or rear collisions start a coroutine that backs the craft away. Death hides the body and
 * disables colliders; Respawn later moves the craft to an off-screen spawn point from
 * PlayerController or to where it started.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class HoverNPC : MonoBehaviour {
	
	/// <summary>
	/// Each instance adds itself here in Start.
	/// </summary>
	public static List<HoverNPC> npcs = new List<HoverNPC>();

	public LayerMask visibilityMask;
	public float shootDistance = 10;

	ObjectPool projectiles;
	public Transform projectilePool;
	public float fireRate = 0.2f;

	public Transform[] firePoints;
	float lastFire;

	NavMeshAgent nav;
	HoverController controller;
	Rigidbody rb;

	Rigidbody target;
	Vector3 destination = Vector3.zero;
	float destinationRadius = 1f;
	float lostNavTimer = 1f;
	float destinationSetInterval = 0.4f;
	float lastNavSeenTime;
	float lastDestinationTime;
	float bodyLength;


	public float targetDestinationRadius = 8;

	public Transform[] forwardRaycasters;
	public Transform[] backwardRaycasters;

	Vector3 initialPos;
	Quaternion initialRot;

	bool seenTarget;
	float lastTargetSeen;
	bool seesTarget;

	public Renderer rend;
	public AudioSource shootSound;

	Vector3 destinationPoint = Vector3.zero;
	Vector3 localVelocity = Vector3.zero;

	/// <summary>
	/// Absolute Time.time deadline shared by all NPCs: until it passes, every Update returns early
	/// and flight mode stays off.
	/// </summary>
	public static float pauseTimer;

	public bool isDead {
		get {
			return dead;
		}
	}

	/// <summary>
	/// Half the forward local speed, but at least 10: at 30 forward it is 15, and at 12 it stays
	/// 10.
	/// </summary>
	float turnRadius {
		get {
			return Mathf.Max(localVelocity.z * 0.5f, 10);
		}
	}

	/// <summary>
	/// The agent's position moved to the craft's height, so distance and line-of-sight checks
	/// ignore the height gap to the nav mesh.
	/// </summary>
	Vector3 navPoint {
		get {
			Vector3 result = nav.transform.position;
			result.y = transform.position.y;
			return result;
		}
	}

	bool flight {
		get {
			return PlayerController.instance.flight && pauseTimer < Time.time && Game.fuel > 0;
		}
	}

	void Start () {
		npcs.Add(this);
		initialPos = transform.position;
		initialRot = transform.rotation;
		rb = GetComponent<Rigidbody>();
		controller = GetComponent<HoverController>();
		nav = GetComponentInChildren<NavMeshAgent>();
		// The agent starts one unit ahead, then is unparented so it moves independently of the
		// craft.
		nav.transform.localPosition = Vector3.forward;
		nav.transform.parent = null;
		health = GetComponent<Health>();
		health.onDamage += OnDamage;

		// bodyLength becomes the largest world-bounds z size among the box colliders; sizes 2 and
		// 3.5 give 3.5.
		BoxCollider[] colliders = GetComponents<BoxCollider>();
		float minZ = 0;
		float maxZ = 0;
		for (int i = 0; i < colliders.Length; i++) {
			float cMinZ = colliders[i].bounds.size.z;
			float cMaxZ = colliders[i].bounds.size.z;
			if (maxZ < cMaxZ) {
				maxZ = cMaxZ;
			}
			if (minZ > cMinZ) {
				minZ = cMinZ;
			}
		}

		bodyLength = Mathf.Abs(maxZ - minZ);

		destination = transform.position;
		projectiles = new ObjectPool(false, projectilePool);
		// The player is found by the PLAYER tag; Update repeats this lookup while target is null.
		if (target == null) {
			target = GameObject.FindGameObjectWithTag("PLAYER").GetComponent<Rigidbody>();
			if (target == null) {
				return;
			}
		}
		destinationPoint = target.position;
		Respawn();
	}

	void OnDamage() {
		if (health.current == 0) {
			Die();
		}
	}

	public GameObject body;
	Health health;
	public GameObject explosion;
	/// <summary>
	/// dead makes repeat calls return; dieTime lets Update bring the craft back 20 s later.
	/// </summary>
	void Die() {
		if (dead) {
			return;
		}
		dead = true;
		Instantiate(explosion, transform.position, Quaternion.identity);

		Collider[] cols = GetComponentsInChildren<Collider>();
		for (int i = 0; i < cols.Length; i++) {
			cols[i].enabled = false;
		}
		rb.isKinematic = true;
		body.SetActive(false);
		dieTime = Time.time;
	}

	bool escaping;
	bool dead;
	float dieTime;

	/// <summary>
	/// escaping stops overlapping collisions from stacking coroutines; the backing direction runs
	/// from the contact point to the craft.
	/// </summary>
	IEnumerator EscapeRoutine(Vector3 collisionPoint) {
		if (escaping) {
			yield break;
		}
		escaping = true;
		float startTime = Time.time;

		Vector3 dir = transform.position - collisionPoint;
		dir.Normalize();

		// The craft backs away for at least 1.5 s and keeps going until nothing is ahead within
		// bodyLength. At 8 s it respawns instead and the escape ends.
		while (!EnoughSpaceForward() || (Time.time - startTime < 1.5f)) {
			rb.velocity = dir * 3f + Vector3.up * 0.1f;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * 50);
			Debug.DrawRay(transform.position, dir*2, Color.green);
			if ((Time.time - startTime) >= 8f) {
				Respawn();
				break;
			}
			yield return null;
		}
		// The marker is placed 2 units ahead so path following resumes from the craft's new pose.
		nav.transform.position = transform.position + transform.forward * 2;
		destinationPoint = navPoint;
		escaping = false;
	}

	/// <summary>
	/// With the target visible, the craft steers at it if within steering range, shoots inside
	/// shootDistance and brakes inside half of it. Otherwise it follows the nav marker.
	/// </summary>
	void Land() {
		rb.useGravity = true;
		controller.enabled = true;

		if (escaping) {
			return;
		}

		// Flattened to the craft's height, so dDist is a horizontal distance.
		Vector3 flatDestination = destinationPoint;
		flatDestination.y = transform.position.y;

		float dDist = Vector3.Distance(flatDestination, transform.position);
		bool brake = false;
		if (SeesPoint(target.position)) {
			seenTarget = true;
			lastTargetSeen = Time.time;
			if (IsPointWithingSteeringRadius(target.position)) {
				destinationPoint = target.position;
			}
			if (dDist < shootDistance) {
				Shoot(shootDistance);
			}
			if (dDist < shootDistance/2) {
				brake = true;
			}
		}
		else {
			HandleNav();
			if (!(SeesPoint(flatDestination) && IsPointWithingSteeringRadius(flatDestination))) {
				GetLandDestination();
			}
			// Near the current destination (within turnRadius) it switches to the nav marker.
			if (dDist < turnRadius) {
				destinationPoint = navPoint;
			}
			if (!IsPointWithingSteeringRadius(destinationPoint)) {
				brake = true;
			}
		}

		// Braking only turns the craft toward the point; otherwise MoveToPoint sets the throttle.
		if (brake) {
			controller.brake = 1;
			RotateTo(destinationPoint);
		}
		else {
			controller.brake = 0;
			MoveToPoint(destinationPoint, 1, true);
		}
	}
	public float flightSpeed = 100;
	public float flightTargetRadius = 15;
	public float flightShootDistance = 30;
	float targetLostTime = 5;
	/// <summary>
	/// Gravity and the HoverController are off here; FlyToPoint moves the body.
	/// </summary>
	void Air() {
		rb.useGravity = false;
		controller.enabled = false;

		if (escaping) {
			return;
		}

		if (!(SeesPoint(destinationPoint) && IsPointWithingSteeringRadius(destinationPoint))) {
			GetFlyingDestination();
		}

		float dDist = Vector3.Distance(destinationPoint, transform.position);
		//Seeing player in air
		if (SeesPoint(target.position)) {
			seenTarget = true;
			lastTargetSeen = Time.time;

			// Closer than a quarter of flightShootDistance (7.5 by default), it steers to a
			// waypoint or the marker instead of the target.
			if (dDist < flightShootDistance/4) {
				GetFlyingDestination();
			}
			else if (IsPointWithingSteeringRadius(target.position)) {
				destinationPoint = target.position;
			}

			if (dDist < flightShootDistance) {
				Shoot(flightShootDistance);
			}
		}
		//Not seeing player in air
		else {
			HandleNav();
			if (dDist < turnRadius/4) {
				GetFlyingDestination();
			}
		}

		FlyToPoint(destinationPoint);
	}

	void GetFlyingDestination() {
		Vector3 waypoint = GetNearestWaypoint();
		if (SeesPoint(waypoint)) {
			destinationPoint = waypoint;
		}
		else {
			destinationPoint = navPoint;
		}
	}

	void GetLandDestination() {
		destinationPoint = navPoint;
	}

	/// <summary>
	/// Compares squared distances and skips points in the steering exclusion zone. If none qualify,
	/// the element at index 0 is returned.
	/// </summary>
	Vector3 GetNearestWaypoint() {
		float minDist = Mathf.Infinity;
		int index = 0;
		for (int i = 1; i < Waypoints.instance.points.Length; i ++) {
			if (IsPointWithingSteeringRadius(Waypoints.instance.points[i].position) == false) {
				continue;
			}
			
			float dist = (Waypoints.instance.points[i].position - transform.position).sqrMagnitude;
			if (dist < minDist) {
				minDist = dist;
				index = i;
			}
		}
		return Waypoints.instance.points[index].position;
	}

	/// <summary>
	/// The dot term is 0 straight ahead, 0.5 sideways and 1 behind. At a forward speed of 40, a
	/// point behind must be at least 20 away, while a point ahead always passes.
	/// </summary>
	bool IsPointWithingSteeringRadius(Vector3 point) {
		float dot = (1-Vector3.Dot(transform.forward, (point-transform.position).normalized))/2;
		if (Vector3.Distance(transform.position, point) < (localVelocity.z * 0.5f) * dot) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Turns up to 100 degrees per second, pushes forward while below flightSpeed, damps sideways
	/// and vertical local velocity by 5% per frame, then sets the velocity from localVelocity.
	/// </summary>
	void FlyToPoint(Vector3 point) {
		Quaternion lookRot = Quaternion.LookRotation(point - transform.position, Vector3.up);
		rb.rotation = Quaternion.RotateTowards(rb.rotation, lookRot, Time.deltaTime * 100);
		
		if (localVelocity.z < flightSpeed) {
			rb.AddRelativeForce(Vector3.forward*20000);
		}

		localVelocity.x *= 0.95f;
		localVelocity.y *= 0.95f;

		rb.velocity = transform.TransformDirection(localVelocity);
	}

	/// <summary>
	/// Paused or out of fuel, nothing runs, including the 20 s respawn wait of a dead craft.
	/// </summary>
	void Update () {
		if (pauseTimer > Time.time) {
			return;
		}
		if (Game.fuel == 0) {
			return;
		}

		if (dead){
			if (Time.time - dieTime >= 20f) {
				health.Set(health.max);
				body.SetActive(true);
				Respawn();
			}
			return;
		}

		if (target == null) {
			target = GameObject.FindGameObjectWithTag("PLAYER").GetComponent<Rigidbody>();
			if (target == null) {
				return;
			}
		}


		// An inverse built from rotation only turns world velocity into local axes, with z
		// forward.
		Matrix4x4 worldToLocalMatrix = Matrix4x4.TRS(Vector3.zero, transform.rotation, Vector3.one).inverse;
        localVelocity = worldToLocalMatrix.MultiplyVector(rb.velocity);

		controller.brake = 0;
		if (flight) {
			Air();
		}
		else {
			Land();
		}

		// Respawn clears seenTarget, so a lost target triggers one respawn 5 s after its last
		// sighting.
		if (seenTarget && Time.time - lastTargetSeen > targetLostTime) {
			Respawn();
		}
	}

	/// <summary>
	/// If the craft cannot see the marker, the marker moves to one unit ahead with the craft's
	/// rotation. The agent is retargeted at the player once more than destinationSetInterval has
	/// passed since lastDestinationTime.
	/// </summary>
	void HandleNav() {
		if (!SeesPoint(navPoint)) {
			nav.transform.position = transform.position + transform.forward;
			nav.transform.rotation = transform.rotation;
		}

		if (Time.time - lastDestinationTime > destinationSetInterval) {
			nav.SetDestination(target.position);
		}

		float dist = Vector3.Distance(navPoint, transform.position);
		// The agent stops while farther than 3 radii from the craft. Otherwise it runs at 10 times
		// the craft's speed, at least 1, so craft speed 2 gives 20.
		if (dist > nav.radius * 3) {
			nav.speed = 0;
		}
		else {
			nav.speed = Mathf.Max(1, rb.velocity.magnitude * 10);
		}
	}

	/// <summary>
	/// The cooldown restarts on each attempt after it expires, even with no shot fired. A shot
	/// needs the target within range and a horizontal angle of at most 20 degrees in flight or 10
	/// on land.
	/// </summary>
	void Shoot(float distance) {
		if (Time.time - lastFire >= fireRate) {
			if (Vector3.Distance(transform.position, target.position) < distance) {
				
				Vector3 dirA = target.position - transform.position;
				dirA.y = 0;
				dirA.Normalize();
				Vector3 dirB = transform.forward;
				dirB.y = 0;
				dirB.Normalize();
				
				if (Vector3.Angle(dirA, dirB) <= (flight ? 20 : 10)) {
					if (shootSound != null) {
						shootSound.Stop();
						shootSound.Play();
					}

					// Each projectile spawns with the fire point's current aim. The point is
					// re-aimed with jitter afterward, so the new aim serves the next shot; the
					// projectile also inherits the craft's velocity plus 100 forward.
					for (int i = 0; i < firePoints.Length; i++) {
						GameObject obj = projectiles.Spawn(firePoints[i].position, firePoints[i].rotation);
						firePoints[i].LookAt(target.position + Random.insideUnitSphere * 0.5f + target.transform.up * 0.5f);
						obj.GetComponent<Rigidbody>().velocity = rb.velocity + obj.transform.forward*100;
					}	
				}

			}	
			lastFire = Time.time;
		}

	}

	/// <summary>
	/// True when no forward ray hits within bodyLength; an empty array gives true.
	/// </summary>
	bool EnoughSpaceForward() {
		for (int i = 0; i < forwardRaycasters.Length; i++) {
			Debug.DrawRay(forwardRaycasters[i].position, forwardRaycasters[i].forward * bodyLength, Color.cyan);
			if (Physics.Raycast(forwardRaycasters[i].position, forwardRaycasters[i].forward, bodyLength, visibilityMask, QueryTriggerInteraction.Ignore)) {
				return false;
			}
		}
		return true;
	}

	bool EnoughSpaceBackward() {
		for (int i = 0; i < backwardRaycasters.Length; i++) {
			Debug.DrawRay(backwardRaycasters[i].position, backwardRaycasters[i].forward * bodyLength, Color.magenta);
			if (Physics.Raycast(backwardRaycasters[i].position, backwardRaycasters[i].forward, bodyLength, visibilityMask, QueryTriggerInteraction.Ignore)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// side flips for points behind. Steering scales with angle up to 10 degrees and is 0 at 3 or
	/// less: 5 degrees gives 0.5.
	/// </summary>
	float GetSteeringValue(Vector3 point, bool steerBackwards) {
		Vector3 dir = transform.InverseTransformPoint(point);
		float side = Mathf.Sign(dir.x);
		if (dir.z < 0) {
			side = -side;
		}
		float angle = Vector2.Angle(new Vector2(dir.x, dir.z), steerBackwards ? -Vector2.up : Vector2.up);
		Vector3 angularV = transform.InverseTransformDirection(rb.angularVelocity);


		float maxAngularV = 10;
		float angleCompensation = Mathf.Clamp01(Mathf.Abs(angularV.y)/maxAngularV);

		float steering = side * Mathf.Clamp01(angle / 10);
		if (angle <= 3) {
			return 0;
		}
		return steering;
	}

	/// <summary>
	/// True when nothing on visibilityMask lies between the craft's centre and the point.
	/// </summary>
	bool SeesPoint(Vector3 point) {
		return !Physics.Linecast(transform.position, point, visibilityMask);
	}

	bool SeesNavigation() {
		return !Physics.Linecast(transform.position, nav.transform.position + nav.transform.up * nav.height * 0.5f, visibilityMask);
	}

	/// <summary>
	/// Full throttle toward points in the front half; reverse only if allowed and within 2.5
	/// destinationRadius; otherwise the throttle is 0.
	/// </summary>
	void MoveToPoint(Vector3 point, float maxTorque, bool useBackwardMovement) {
		Vector3 direction = transform.InverseTransformPoint(point);
		direction.y = 0;
		direction.Normalize();
		float dot = Vector3.Dot(Vector3.forward, direction);
		if (dot >= 0) {
			controller.throttle = maxTorque;
		}
		else if (useBackwardMovement && Vector3.Distance(transform.position, point) <= destinationRadius*2.5f) {
			controller.throttle = -maxTorque;
		}
		else {
			controller.throttle = 0;
		}
		
		RotateTo(point);
	}

	bool IsDestinationReached() {
		return Vector3.Distance(transform.position, destination) <= destinationRadius;
	}

	/// <summary>
	/// Contacts with the player or the target are ignored.
	/// </summary>
	void OnCollisionEnter(Collision col) {
		if (col.contacts[0].otherCollider.GetComponent<PlayerController>() != null) {
			return;
		}
		Vector3 colPoint = col.contacts[0].point;
		Vector3 colNormal = col.contacts[0].normal;
		float dot = Vector3.Dot(colPoint - transform.position, transform.forward);
		float dot2 = Vector3.Dot(transform.forward, colNormal);
		// Only steep surfaces count (normal up under 0.3), struck head-on at the front or the
		// rear.
		if (Vector3.Dot(colNormal, transform.up) < 0.3f) {
			if ((dot > 0 && dot2 < 0) || (dot < 0 && dot2 > 0)) {
				if (col.transform != target.transform) {
		   			StartCoroutine(EscapeRoutine(col.contacts[0].point));    
		   		}
		   	}
		}
	}

	/// <summary>
	/// Sphere-casts along the normal up to 5 times. It returns a point 3 body lengths out along the
	/// first clear normal, otherwise the last hit point.
	/// </summary>
	Vector3 GetEscapePoint(Vector3 hitPoint, Vector3 hitNormal) {
		for (int i = 0; i < 5; i++) {
			RaycastHit r;
			if (Physics.SphereCast(transform.position, 0.3f, hitNormal, out r, bodyLength * 3, visibilityMask)) {
				hitPoint = r.point;
				hitNormal = r.normal;
			}
			else {
				return hitPoint + hitNormal * bodyLength * 3;
			}
		}
		return hitPoint;
	}

	/// <summary>
	/// Goes kinematic with zero velocity and takes the first spawn position that Camera.main cannot
	/// see. Without such a spot it uses the start position, and it always faces the target.
	/// </summary>
	void Respawn() {
		rb.isKinematic = true;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		int index = -1;
		if (PlayerController.npcSpawnPos.Count > 0 && Camera.main != null) {
			for (int i = 0; i < PlayerController.npcSpawnPos.Count; i++) {
				if (IsPointVisible(Camera.main, PlayerController.npcSpawnPos[i]) == false) {
					index = i;
					break;
				}
			}
		}


		if (index >= 0) {
			transform.position = PlayerController.npcSpawnPos[index];
			transform.rotation = Quaternion.LookRotation(target.position-transform.position);
			// Removes the chosen entry and all earlier ones: index 2 drops three.
			for (int i = index; i >= 0; i--) {
				PlayerController.npcSpawnPos.RemoveAt(i);
			}
		}
		else {
			transform.position = initialPos;
			transform.rotation = Quaternion.LookRotation(target.position-transform.position);
		}
		seenTarget = false;
		dead = false;
		Collider[] cols = GetComponentsInChildren<Collider>();
		for (int i = 0; i < cols.Length; i++) {
			cols[i].enabled = true;
		}
		// Physics returns a frame later, once the teleported pose has taken effect.
		StartCoroutine(TurnOnPhysics());
	}

	IEnumerator TurnOnPhysics() {
		yield return null;
		rb.isKinematic = false;
	}

	/// <summary>
	/// Visible means inside the 0 to 1 viewport x and y range with an unobstructed line from the
	/// camera.
	/// </summary>
	bool IsPointVisible(Camera cam, Vector3 point) {
		Vector3 p = cam.WorldToViewportPoint(point);
		bool isScreenInFrustrum = p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1;
		if (!isScreenInFrustrum) {
			return false;
		}

		if (Physics.Linecast(cam.transform.position, point, visibilityMask)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Flattens the target into the craft's horizontal plane. Turning is 90 degrees per second,
	/// scaled down under 3 degrees: at 1.5 degrees, half speed.
	/// </summary>
	void RotateTo(Vector3 dest) {
		Vector3 localDir = transform.InverseTransformPoint(dest);
		localDir.y = 0;
		dest = transform.TransformPoint(localDir);
		Quaternion lookRotation = Quaternion.LookRotation((dest - transform.position).normalized);

		float angle = Vector3.Angle(transform.forward, (dest - transform.position).normalized);
		float angleCompensation = Mathf.Clamp01(angle / 3);

		transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, Time.deltaTime * 90 * angleCompensation);
	}
}
