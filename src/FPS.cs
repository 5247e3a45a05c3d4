/*
 * Shows a smoothed frame rate, taken from a running average of frame time with factor 0.1,
 * followed by Game.state.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {
	float deltaTime = 0.0f;
	Text txt;

	void Start() {
		txt = GetComponent<Text>();
	}

	void Update() {
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

		float fps = 1.0f / deltaTime;

		txt.text = fps.ToString() + " " + Game.state;
	}
}
