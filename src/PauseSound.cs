/*
 * Mutes the AudioSource whenever Game.state leaves Action and restores the saved volume when
 * Action resumes.
 */
using UnityEngine;

public class PauseSound : MonoBehaviour {

	GameState lastState;
	new AudioSource audio;
	float previousVolume;
	
	void Start () {
		lastState = Game.state;
		audio = GetComponent<AudioSource>();
		previousVolume = audio.volume;
	}
	
	void Update () {
		if(lastState != Game.state) {
		
			if(Game.state != GameState.Action)
			{
				// The volume is saved only when leaving Action, so moving between two non-Action
				// states never saves the muted 0.
				if(lastState == GameState.Action)
					previousVolume = audio.volume;
				audio.volume = 0;
			}
			else
			{
				audio.volume = previousVolume;
			}
		
			lastState = Game.state;
		}
	}
}
