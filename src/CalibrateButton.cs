/*
 * Click stores the current accelerometer reading as the zero point for tilt steering.
 */
using UnityEngine;

public class CalibrateButton : MonoBehaviour {

	void Start() {

	}

	void Update() {

	}

	public void Click() {
		Inputs.Calibrate();
	}
}
