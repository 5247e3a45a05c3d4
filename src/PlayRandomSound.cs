/*
 * Adds a new AudioSource at Start and plays one clip from sounds, chosen at random.
 */
using UnityEngine;

public class PlayRandomSound : MonoBehaviour {
	
	public AudioClip[] sounds;

	void Start ()
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = sounds[Random.Range(0, sounds.Length)];
		source.Play();
	}

	void Update ()
	{
	}
}
