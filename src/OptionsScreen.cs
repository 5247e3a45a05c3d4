/*
 * Each call to OnClick toggles this GameObject's own active state.
 */
using UnityEngine;

public class OptionsScreen : MonoBehaviour {
	
	public void OnClick()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}
	
}
