/*
 * Drives the in-game overlay from static game and player state, re-evaluated every frame in
 * Update: the reward button, the joystick, the land or flight control sets and mode buttons, the
 * revive button, a pause progress bar in place of the stars icon, and a health bar that fades out
 * at full health. Revive runs a coroutine that fades a curtain in, calls the player's revive, then
 * fades it out. The reviving flag keeps the revive button hidden during that time. Start publishes
 * the component as HUD.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HUD : MonoBehaviour {
	public static HUD Instance;
	public ParticleSystem unlockParticles;
	public AudioSource unlockSound;
	public Image reportedImage;
	/// <summary>
	/// Last collected count seen by this HUD; PlayUnlockAnim compares the current count with it so
	/// the effects play once per change.
	/// </summary>
	int starsCollected;

	public GameObject stars;
	public GameObject starsProgrss;
	public Image starsBar;

	public CanvasGroup healthGroup;
	public Image healthBar;

	public GameObject landControls;
	public GameObject flightControls;

	public CanvasGroup respawnCurtain;
	public GameObject reviveButton;
	bool reviving;

	public GameObject landMode;
	public GameObject flightMode;

	public GameObject joystick;

	public GameObject rewardButton;

	void Start () { 
		Instance = this;
		starsCollected = Collectable.GetCollected();
	}

	public void ToggleFlight() {
		PlayerController.instance.flight = !PlayerController.instance.flight;
	}

	void Update () {
		// The reward button shows only while some collectables remain, connectivity is on and a
		// video ad is loaded; the activeSelf checks make each change happen once.
		if (Collectable.GetCollected() < Collectable.GetTotal() && Game.connectivity) {
			if (!rewardButton.activeSelf && Game.videoAd.IsLoaded()) {
				rewardButton.SetActive(true);
			}
			else if (!Game.videoAd.IsLoaded() && rewardButton.activeSelf) {
				rewardButton.SetActive(false);
			}
		}
		else if (rewardButton.activeSelf) {
			rewardButton.SetActive(false);
		}
		
		if (Game.useTilt) {
			joystick.SetActive(false);
		}
		else {
			joystick.SetActive(true);
		}
		
		// The mode objects run opposite to the control sets: landMode is visible while flying and
		// flightMode while on land.
		if (PlayerController.instance.flight) {
			if (landControls.activeSelf) {
				landControls.SetActive(false);
			}
			if (!flightControls.activeSelf) {
				flightControls.SetActive(true);
			}
			if (flightMode.activeSelf) {
				flightMode.SetActive(false);
			}
			if (!landMode.activeSelf) {
				landMode.SetActive(true);
			}
		}
		else {
			if (!landControls.activeSelf) {
				landControls.SetActive(true);
			}
			if (flightControls.activeSelf) {
				flightControls.SetActive(false);
			}
			if (!flightMode.activeSelf) {
				flightMode.SetActive(true);
			}
			if (landMode.activeSelf) {
				landMode.SetActive(false);
			}
		}

		// Shown only at exactly zero health, and kept hidden while a revive is already fading the
		// curtain.
		if (!reviving && PlayerController.healthPercent == 0) {
			reviveButton.SetActive(true);
		}
		else {
			reviveButton.SetActive(false);
		}

		// pauseTimer is an absolute Time.time deadline, and the bar fills as it nears, on a 120 s
		// scale: with 30 s left, delta is 0.25 and the fill is 0.75.
		if (HoverNPC.pauseTimer > Time.time) {
			float time = HoverNPC.pauseTimer - Time.time;
			float delta = Mathf.Clamp01(time / 120);
			starsBar.fillAmount = 1f-delta;
			stars.SetActive(false);
			starsProgrss.SetActive(true);
		}
		else {
			stars.SetActive(true);
			starsProgrss.SetActive(false);
		}

		healthBar.fillAmount = PlayerController.healthPercent;
		// Below full health the group snaps to opaque, being reactivated first if it had faded
		// out. At full health alpha drops by deltaTime per frame, so it fades over one second,
		// then the object is deactivated.
		if (PlayerController.healthPercent < 1) {
			if (healthGroup.alpha == 0) {
				healthGroup.gameObject.SetActive(true);
			}
			healthGroup.alpha = 1;
		}
		else {
			healthGroup.alpha = Mathf.MoveTowards(healthGroup.alpha, 0, Time.deltaTime);
			if (healthGroup.alpha == 0) {
				healthGroup.gameObject.SetActive(false);
			}
		}
	}

	public void Revive() {
		reviveButton.SetActive(false);
		StartCoroutine(ReviveRoutine());
	}

	/// <summary>
	/// Fades in at 0.5 per second (2 s), holds 1 s, revives the player, then fades out at 2 per
	/// second (0.5 s) before clearing reviving.
	/// </summary>
	IEnumerator ReviveRoutine() {
		respawnCurtain.gameObject.SetActive(true);
		respawnCurtain.alpha = 0;
		reviving = true;
		while (respawnCurtain.alpha < 1) {
			respawnCurtain.alpha = Mathf.MoveTowards(respawnCurtain.alpha, 1, Time.deltaTime * 0.5f);
			yield return null;
		}
		yield return new WaitForSeconds(1);
		PlayerController.instance.Revive();
		while (respawnCurtain.alpha > 0) {
			respawnCurtain.alpha = Mathf.MoveTowards(respawnCurtain.alpha, 0, Time.deltaTime * 2);
			yield return null;
		}
		reviving = false;
		respawnCurtain.gameObject.SetActive(false);
	}

	public void PlayUnlockAnim() {
		if (starsCollected == Collectable.GetCollected()) {
			return;
		}
		starsCollected = Collectable.GetCollected();
		unlockParticles.Play();
		unlockSound.Play();
		PlayReportedAnim();
	}

	public void PlayReportedAnim() { 
		StartCoroutine(FlashImage());
	}

	/// <summary>
	/// Flashes for 4 s, with alpha swinging between 0.5 and 1 on a sine of 20 rad/s. Each call
	/// starts its own coroutine, and whichever ends first disables the image.
	/// </summary>
	IEnumerator FlashImage() {
		Color col = new Color(1, 1, 1, 0.5f);
		float timer = Time.time + 4;
		reportedImage.enabled = true;
		while (Time.time < timer) {
			float sin = (Mathf.Sin(Time.time * 20) + 1) / 2;
			col.a = Mathf.Lerp(0.5f, 1, sin);
			reportedImage.color = col;
			yield return null;
		}
		reportedImage.enabled = false;
	}
}
