/*
 * Shows only the panel at index state, where state is static and any script can set it. Exit, a
 * static method, sets a flag, and the next Update then restores the previous game state and
 * destroys this menu.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	
	public GameObject[] menus;
	public static int state = 0;
	static int lastState = -1;
	static bool setExit = false;
	public static bool introPlayed = false;
	
	void Start()
	{
		// Resetting lastState makes each new menu instance switch its panels on the first frame.
		lastState = -1;
		Game.SetState(GameState.Menu);
	}
	
	public static void Exit()
	{
		setExit = true;
	}
	
	void Update() {
		if (lastState != state) {
			for (int i = 0; i < menus.Length; i++) {
				menus[i].SetActive(false);
			}	
			menus[state].SetActive(true);
			lastState = state;
		}
		
		if(setExit)
		{
			setExit = false;
			// The exit runs here in Update, so the Destroy happens in this object's own frame.
			Game.SetState(Game.previousState);
			Destroy(gameObject);
		}
	}
	
	

}
