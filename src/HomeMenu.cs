/*
 * Shows the game menu if the previous state was Action, otherwise the main menu.
 */
using UnityEngine;

public class HomeMenu : MonoBehaviour {

	public GameObject mainMenu;
	public GameObject gameMenu;

	void Start () {
		mainMenu.SetActive(Game.previousState != GameState.Action);
		gameMenu.SetActive(Game.previousState == GameState.Action);
	}
	
	void Update () {
		
	}
}
