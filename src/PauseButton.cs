using UnityEngine;

public class PauseButton : MonoBehaviour {

	/// <summary>
	/// The menu prefab, opened on its pause panel.
	/// </summary>
	public GameObject menu;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Pause opens only from gameplay, so Escape in other states does nothing here.
		if(Game.state == GameState.Action) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				Menu.state = (int)MenuState.Pause;
				Instantiate(menu);
			}
		}
	}
	
	public void Click()
	{
		if(Game.state == GameState.Action) {
			Menu.state = (int)MenuState.Pause;
			Instantiate(menu);
		}
	}
}
