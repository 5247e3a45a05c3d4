/// <summary>
/// A car unlocked by the collected star count; Game checks every upgrade each frame.
/// </summary>
[System.Serializable]
public class Upgrade {
	public int starsRequired;
	public bool unlocked;

	public void Check() {
		bool wasUnlocked = unlocked;
		unlocked = Collectable.GetCollected() >= starsRequired;
		if (unlocked && !wasUnlocked) {
			HUD.Instance.PlayUnlockAnim();
		}
	}
}
