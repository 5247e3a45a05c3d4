/*
 * Turns the objects in the inspector-assigned array on or off by index, so animation events or
 * other scripts can toggle them.
 */
using UnityEngine;

public class AnimationObjectHandler : MonoBehaviour {

    public GameObject[] objects;

    void Start() {

    }

    void Update() {

    }

    public void EnableObject(int objectIndex) {
        objects[objectIndex].SetActive(true);
    }

    public void DisableObject(int objectIndex) {
        objects[objectIndex].SetActive(false);
    }
}
