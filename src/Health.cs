/*
 * Keeps hit points clamped to 0..max, starting full. Set raises onDamage only when the value
 * drops; for example, with max 100, Set(−5) gives 0. Each pooled projectile entering the trigger
 * is returned and deals hitDamage.
 */
using UnityEngine;

public class Health : MonoBehaviour {
	public delegate void DamageEvent();

	public float max = 100;
	public float current;
	/// <summary>
	/// Damage taken from each pooled projectile that enters this collider.
	/// </summary>
	public float hitDamage = 10;
	public DamageEvent onDamage;

	void Awake() {
		current = max;
	}

	public void Set(float value) {
		float previous = current;
		current = Mathf.Clamp(value, 0, max);
		if (current < previous && onDamage != null) {
			onDamage();
		}
	}

	void OnTriggerEnter(Collider col) {
		ObjectPoolInstance projectile = col.GetComponent<ObjectPoolInstance>();
		if (projectile == null) {
			return;
		}
		projectile.Destroy();
		Set(current - hitDamage);
	}
}
