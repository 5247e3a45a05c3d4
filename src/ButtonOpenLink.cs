/*
 * Opens the URL held in the link field whenever Click is called.
 */
using UnityEngine;

public class ButtonOpenLink : MonoBehaviour {

	public string link;

	public void Click() {
		Application.OpenURL(link);
	}
}
