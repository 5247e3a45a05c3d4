/*
 * Flashes a lens flare on a sine wave and fades it with distance from the main camera. At Start it
 * also gives its AudioSource a random clip. Setting isOn to false blacks out the flare each frame.
 */
using UnityEngine;

public class LightAmbulance : MonoBehaviour
{
	public LensFlare flare;
	public float rotSpeed;
	public float rotOffset;
	public float maxIntensity;
	public bool isOn = true;
	public AudioClip[] clips;
	float newIntensity;
	float cronometro = 1;
	public AnimationCurve fadeCurve;
	
	public float maxDistance = 30;
	Transform camTransform;
	
	void Start ()
	{
		camTransform = Camera.main.transform;
		// The integer Random.Range excludes its upper bound, so any index into clips can be
		// picked.
		GetComponent<AudioSource>().clip = clips[Random.Range(0, clips.Length)];
	}
	
	void Update ()
	{
		if(!isOn)
		{
			flare.brightness = 0;
			return;
		}
		
		cronometro += Time.deltaTime;
		// rotOffset is in degrees, so an offset of 90 shifts this light's flash by a quarter cycle.
		newIntensity = Mathf.Sin(cronometro * rotSpeed + rotOffset * Mathf.Deg2Rad) * maxIntensity;
		// The negative half of the sine wave clamps to 0, so the flare stays dark for half of each
		// cycle.
		flare.brightness = Mathf.Clamp(newIntensity, 0, maxIntensity);
		
		float aDist = Vector3.Distance(transform.position, camTransform.position);
		if(aDist >= maxDistance)
		{
			flare.brightness = 0;
		}
		else
		{
			// The curve is sampled at the distance as a fraction of maxDistance. Example: 15 units
			// with a maxDistance of 30 samples it at 0.5.
			flare.brightness *= fadeCurve.Evaluate(aDist / maxDistance);
		}
	}
}
