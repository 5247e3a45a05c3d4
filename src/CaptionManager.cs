/*
 * Shows timed text captions and image tips. The state is static, so any code can call ShowText,
 * ShowImageTip or HideCaptions without a reference to this component. Those calls only record the
 * text, the position, the tip index and an expiry time. Each frame, Update on the scene instance
 * compares Time.time with the expiries and switches the three Text fields and the tip objects to
 * match.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptionManager : MonoBehaviour {

    static float tipDisappearTime = 0;
    /// <summary>
    /// A value of -1 means no tip is showing. Update sets it back to -1 once the tip expires.
    /// </summary>
    static int tipId = -1;
    static string captionText = string.Empty;
    static Color captionColor = Color.white;
    static float disappearTime = 0;
    static CaptionPosition captionPosition = CaptionPosition.CenterTop;

    public Text topText;
    public Text centerText;
    public Text bottomText;

    public GameObject[] imageTips;

    public static void HideCaptions() {
        // Setting both expiries to 0 makes the next Update treat them as past due, which hides the
        // caption and any tip.
        disappearTime = 0;
        tipDisappearTime = 0;
    }

    public static void ShowImageTip(int id, float time) {
        tipDisappearTime = Time.time + time;
        tipId = id;
    }

    public static void ShowText(string text, float time, Color color, CaptionPosition position) {
        captionText = text;
        captionColor = Color.white;
        disappearTime = Time.time + time;
        captionPosition = position;
    }

    void Start() {
        topText.enabled = false;
        centerText.enabled = false;
        bottomText.enabled = false;
    }

    void Update() {
        if(Time.time >= tipDisappearTime && tipId >= 0) {
            for(int i = 0; i < imageTips.Length; i++) {
                imageTips[i].SetActive(false);
            }
            tipId = -1;
        } else if(tipId >= 0) {
            for(int i = 0; i < imageTips.Length; i++) {
                imageTips[i].SetActive(i == tipId);
            }
        }

        if(Time.time >= disappearTime) {
            topText.enabled = false;
            centerText.enabled = false;
            bottomText.enabled = false;
        } else {
            // Only the Text that matches the recorded position is switched on and given the
            // caption text.
            switch(captionPosition) {
                case CaptionPosition.Center:
                    centerText.enabled = true;
                    centerText.text = captionText;
                    break;
                case CaptionPosition.CenterTop:
                    topText.enabled = true;
                    topText.text = captionText;
                    break;
                case CaptionPosition.CenterBottom:
                    bottomText.enabled = true;
                    bottomText.text = captionText;
                    break;
            }
        }
    }
}
