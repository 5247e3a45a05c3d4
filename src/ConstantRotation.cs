/*
 * Spins the object each frame by rotationVector × rotationSpeed × frame time, about world axes or,
 * when relative is set, its own axes.
 */
using UnityEngine;

[System.Serializable]
public class ConstantRotation : MonoBehaviour {
	
	public Vector3 rotationVector;
	public float rotationSpeed;
	public bool relative;
	public bool timescaleIndependant;
	private Transform thisTransform;
	
	public virtual void Start () {
		thisTransform = transform;
	}
	
	public virtual void Update () {
		float speed = Time.deltaTime;
		// Unscaled time keeps the spin going even when Time.timeScale is zero.
		if ( timescaleIndependant ) speed = Time.unscaledDeltaTime;
		
		if ( !relative ){
			thisTransform.Rotate(rotationVector * rotationSpeed * speed, Space.World);
		}
		else thisTransform.Rotate(rotationVector * rotationSpeed * speed, Space.Self);
	}
	
	public virtual void Main () {
	}
}
