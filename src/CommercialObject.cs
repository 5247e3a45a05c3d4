/*
 * Deactivates this object at start when Game.Instance.isCommercial is set.
 */
using UnityEngine;

public class CommercialObject : MonoBehaviour {

	void Start() {
		if (Game.Instance.isCommercial) {
			gameObject.SetActive(false);
		}
	}
}
