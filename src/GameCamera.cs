/*
 * Stores this object's Camera in the static main field at Start.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {
	public static Camera main;
	public static Camera map;

	void Start() {
		main = GetComponent<Camera>();
	}

	void Update() {

	}
}
