/*
 * Tracks collectible pickups in static arrays shared by every instance. In Awake, each instance
 * takes the next id, makes sure the collected-flag array has a slot for it, and adds itself to the
 * object list. The first instance loads the saved flags from PlayerPrefs as comma-separated
 * numbers. A pickup animates only while it is seen and is collected when a PlayerController enters
 * its trigger. After each collect, the count is updated and saved. Reset clears the shared state,
 * so the next set of instances starts again at id 0 and reloads the save.
 */
using System.Collections.Generic;
using UnityEngine;

public class Collectable : MonoBehaviour {
	static int id = 0;
	static GameObject[] all = new GameObject[0];
	static int[] collected = new int[0];
	static int collectCount = 0;

	public ParticleSystem collectParticles;
	public AudioSource sound;

	public Transform marker;
	bool work;
	int thisId;

	public Renderer lod;

	bool destroy;
	public Vector3 moveDir = Vector3.up;
	public float rotateSpeed = 90;
	Vector3 initialPos = Vector3.zero;
	Quaternion markerRoation;
	Vector3 markerScale;

	void Awake() {
		thisId = id;

		// Only the instance with id 0 reads the save and recounts the non-zero entries.
		if (id == 0) {
			if (Game.debugMode) {
				PlayerPrefs.DeleteKey("Collected");
			}

			if (PlayerPrefs.HasKey("Collected")) {
				string saved = PlayerPrefs.GetString("Collected");
				string[] entries = saved.Split(',');
				int value;
				collected = new int[entries.Length];

				for (int i = 0; i < entries.Length; i++) {
					// Entries that fail to parse stay 0, which means uncollected.
					if (int.TryParse(entries[i], out value)) {
						collected[i] = value;
					}
				}
			}

			collectCount = 0;

			for (int i = 0; i < collected.Length; i++) {
				if (collected[i] != 0) {
					collectCount++;
				}
			}
		}

		// The save can hold fewer entries than there are pickups, so each extra instance appends
		// one uncollected slot. For example, with 3 saved entries, the instance with id 3 grows
		// the array to length 4.
		if (thisId >= collected.Length) {
			int[] newCollected = new int[collected.Length + 1];

			collected.CopyTo(newCollected, 0);

			newCollected[newCollected.Length - 1] = 0;

			collected = newCollected;
		}

		GameObject[] newAll = new GameObject[all.Length + 1];
		all.CopyTo(newAll, 0);
		newAll[newAll.Length - 1] = gameObject;
		all = newAll;

		initialPos = transform.position;

		// Pickups that are already collected hide themselves as soon as they wake.
		if (IsCollected()) {
			gameObject.SetActive(false);
		}

		id++;
		markerRoation = marker.rotation;
		markerScale = marker.localScale;
	}

	/// <summary>
	/// The total equals the number of instances woken since the last Reset.
	/// </summary>
	public static int GetTotal() {
		return id;
	}

	public static int GetCollected() {
		return collectCount;
	}

	public static void Save() {
		string[] entries = new string[collected.Length];

		for (int i = 0; i < entries.Length; i++) {
			entries[i] = collected[i] + string.Empty;
		}

		PlayerPrefs.SetString("Collected", string.Join(",", entries));
	}

	public static void Reset() {
		id = 0;
		collected = new int[0];
		collectCount = 0;
	}

	bool IsCollected() {
		return collected[thisId] == 1;
	}

	void LateUpdate() {
		if (Game.mainCamera.gameObject.activeSelf) {
			return;
		}

		if (work == false) {
			// work latches on once the lod renderer is visible. OnBecameInvisible can clear it
			// again.
			work = lod.isVisible;
		}

		if (marker != null) {
			// Game.sinPercent cycles between 0 and 1, so the marker pulses between its original
			// scale and double that scale, with its rotation held fixed.
			marker.localScale = Vector3.Lerp(markerScale, markerScale * 2, Game.sinPercent);
			marker.rotation = markerRoation;
		}
	}

	void Update() {
		if (work == false) {
			return;
		}

		transform.position = initialPos + Game.sin * moveDir;

		transform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);

		// After pickup, the object remains until its particles finish, then deactivates.
		if (destroy) {
			if (collectParticles.isPlaying == false) {
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Marks the first `amount` uncollected slots as collected and destroys their objects. It then
	/// adds amount to the count, capped at the total, and saves.
	/// </summary>
	public static void Collect(int amount) {
		for (int i = 0; i < amount; i++) {
			for (int a = 0; a < collected.Length; a++) {
				if (collected[a] == 0) {
					collected[a] = 1;
					GameObject.Destroy(all[a]);
					break;
				}
			}
		}

		collectCount += amount;
		if (collectCount > Collectable.GetTotal()) {
			collectCount = Collectable.GetTotal();
		}
		Save();
	}

	void OnTriggerEnter(Collider col) {
		if (destroy) {
			return;
		}

		if (col.GetComponent<PlayerController>() == null) {
			return;
		}

		collected[thisId] = 1;
		collectParticles.Play();
		sound.Play();
		destroy = true;
		GetComponent<Renderer>().enabled = false;
		lod.enabled = false;
		marker.gameObject.SetActive(false);

		// The count is rebuilt from the flags, so it matches what Save writes.
		collectCount = 0;

		for (int i = 0; i < collected.Length; i++) {
			if (collected[i] != 0) {
				collectCount++;
			}
		}
		Save();
	}

	void OnBecameVisible() {
		work = true;
	}

	void OnBecameInvisible() {
		work = false;
	}
}
