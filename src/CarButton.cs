/*
 * Each frame, shows one car slot's state from Game.Instance.upgrades[index]. Unlocked cars appear
 * white; locked ones appear gray with a lock icon and a collected/required star count. Click asks
 * Game to switch to this car.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarButton : MonoBehaviour {
	public int index;
	public Text unlockText;
	public GameObject lockIcon;
	public Image image;

	void Start() {

	}

	void Update() {
		if (Game.Instance.upgrades[index].unlocked) {
			image.color = Color.white;
			lockIcon.SetActive(false);
			unlockText.enabled = false;
		} else {
			lockIcon.SetActive(true);
			image.color = Color.gray;
			unlockText.enabled = true;
			unlockText.text = Collectable.GetCollected() + "/" + Game.Instance.upgrades[index].starsRequired;
		}
	}

	public void Click() {
		Game.Instance.ChangeCar(index);
	}
}
