using UnityEngine;

public class Waypoints : MonoBehaviour {
	public static Waypoints instance;
	/// <summary>
	/// This object's own transform comes first, followed by its children.
	/// </summary>
	public Transform[] points;

	void Awake() {
		instance = this;
		points = GetComponentsInChildren<Transform>();
	}
}
