/*
 * Plays an ending sequence on start. It fades the image in over 2 seconds, waits 2 more, then
 * enables the button and text and fades the text in over 0.5 seconds. The static isPlaying flag
 * marks the sequence as running; disabling or destroying the object clears it and hides the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EndScreen : MonoBehaviour {

    public Image image;
    public Button button;
    public Text text;

    public static bool isPlaying = false;

    void Start() {
        StartCoroutine(Play());
    }

    void OnDestroy() {
        isPlaying = false;
        text.enabled = false;
    }

    void OnDisable() {
        isPlaying = false;
        text.enabled = false;
    }

    IEnumerator Play() {
        isPlaying = true;

        var col = new Color(1, 1, 1, 0);
        var alpha = 0f;

        while(alpha < 1) {
            // At a rate of 0.5 per second, alpha goes from 0 to 1 in about 2 seconds of scaled
            // time.
            alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime * 0.5f);
            col.a = alpha;
            image.color = col;
            yield return null;
        }

        yield return new WaitForSeconds(2);

        alpha = 0;
        button.enabled = true;
        text.enabled = true;

        while(alpha < 1) {
            alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime * 2);
            col.a = alpha;
            text.color = col;
            yield return null;
        }
    }
}
