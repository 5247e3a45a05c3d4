/*
 * Handles a menu button click. It destroys the root object, exits the menu or switches Menu.state,
 * in that order of precedence. Only exit buttons also listen for Escape.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {

	public MenuState setState = MenuState.Home;
	
	public bool exitMenu;
	public bool destroyRoot;

	public void Update()
	{
		if(exitMenu)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
				Menu.Exit();
		}
	}
	
	public void Click()
	{
		if(destroyRoot)
			Destroy(transform.root.gameObject);
		else if(exitMenu)
			Menu.Exit();
		else
			Menu.state = (int)setState;
	}
}
