using UnityEngine;
using UnityEngine.EventSystems;

public class NitroButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	bool pressed = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Copied every frame so Inputs.touchNitro always follows the button.
		Inputs.touchNitro = pressed;
	}
	
	public void OnPointerUp (PointerEventData data)
	{
		pressed = false;
	}
	
	public void OnPointerDown (PointerEventData data)
	{
		pressed = true;
	}
	
	void OnEnable()
	{
		// Cleared on enable so a pointer-up missed while disabled cannot leave nitro held.
		pressed = false;
	}
	
	void OnDisable()
	{
		// Update stops while disabled, so the shared flag is let go here.
		Inputs.touchNitro = false;
	}
}
