/*
 * Turns this object so it points toward the current checkpoint as seen from the player's facing,
 * and colours it by how far away that checkpoint is. Until it finds a player tagged PLAYER, it
 * only searches for one.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
	
	public static bool topDown = false;
	
	Transform player;
	
	public Gradient arrowGradient;

	void Start () {
	
	}
	
	void Update () {
		if(player != null && Checkpoint.current != null) {
		
			Vector3 toTarget = player.position - Checkpoint.current.transform.position;
			// -toTarget runs from the player to the checkpoint. Rotating it by the inverse of the
			// player's rotation puts it in the player's local frame, so the arrow turns as the
			// player turns.
			transform.rotation = Quaternion.LookRotation(Quaternion.Inverse(player.rotation) * -toTarget);
		
			float diff = (Vector3.Distance (player.position, Checkpoint.current.transform.position) - 1);
			// Example: at a distance of 801, diff is 800 and nearness is 0.5, so the gradient is
			// sampled at 0.5. Within 401 units nearness clamps to 1, and the gradient is sampled
			// at 0.
			float nearness = Mathf.Clamp01(400.0F / diff);
			GetComponent<Renderer>().material.SetColor("_Color", arrowGradient.Evaluate(1 - nearness));
		
		} else {
			// This branch also runs whenever no checkpoint is set, so the tag lookup repeats every
			// frame until both the player and a checkpoint exist.
			GameObject p = GameObject.FindGameObjectWithTag("PLAYER");
			if(p != null) 
				player = p.transform;
		}
	}
	
	float SignedAngleBetween (Vector3 a, Vector3 b, Vector3 n)
	{
        	// angle between the vectors
        	float angle = Vector3.Angle(a, b);
       
        	// get sign by using the plane normal n
        	float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a, b)));
       
        	// angle in [-180,180]
        	float signed_angle = angle * sign;
       
       		return signed_angle;
 	}
}
