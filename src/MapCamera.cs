/*
 * Keeps the camera over the player's x and z every frame, at the height it had at Start, and stays
 * still while no PlayerController instance exists.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
	private float initialHeight;
	
	void Start()
	{
		initialHeight = transform.position.y;
	}

	void Update()
	{
		PlayerController p = PlayerController.instance;
		if(p == null)
			return;
			
		transform.position = new Vector3(p.transform.position.x, initialHeight, p.transform.position.z);
	}
}
