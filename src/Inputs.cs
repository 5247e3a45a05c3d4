/*
 * Each frame, merges keyboard axes, the static touch values and optional tilt into the static
 * steer, throttle and nitro fields that other scripts read.
 */
using UnityEngine;

public class Inputs : MonoBehaviour {
    public static Vector2 steer = Vector2.zero;
    public static float throttle = 0;
    public static bool nitro = false;

    public static Vector2 touchSteer = Vector2.zero;
    public static bool touchNitro = false;
    public static float touchThrottle = 0;
    public static bool shooting = false;

    static Vector3 calibration = Vector3.zero;

    void Update() {
        var keyThrottle = Input.GetAxis("Vertical");

        // While the player is in flight, keyboard throttle is dropped, but touch throttle still
        // applies.
        if(PlayerController.instance.flight) {
            keyThrottle = 0;
        }

        throttle = keyThrottle + touchThrottle;

        Vector2 acce = Vector2.zero;

        if(Game.useTilt) {
            // Tilt is measured from the calibrated reading and scaled by sensitivity / 10 × 3, so
            // sensitivity 5 gives 1.5. Each axis is then rounded to three decimals, and values
            // within 0.05 are zeroed as a dead zone.
            acce = Input.acceleration - calibration;
            acce *= Game.tiltSensitivity / 10f * 3f;
            acce.x = Mathf.Round(acce.x * 1000f) / 1000f;
            if(Mathf.Abs(acce.x) <= 0.05f) {
                acce.x = 0;
            }
            acce.y = Mathf.Round(acce.y * 1000f) / 1000f;
            if(Mathf.Abs(acce.y) <= 0.05f) {
                acce.y = 0;
            }
        }

        // The vertical key axis feeds both throttle and steer.y.
        steer = (Vector2.right * Input.GetAxis("Horizontal")) + touchSteer + acce + (Vector2.up * Input.GetAxis("Vertical"));

        if((Input.GetKey(KeyCode.LeftShift)) || touchNitro) {
            nitro = true;
        } else {
            nitro = false;
        }
    }

    /// <summary>
    /// Only steer is cleared; Game.SetState calls this on every state change.
    /// </summary>
    public static void Reset() {
        steer = Vector2.zero;
    }

    public static void Calibrate() {
        calibration = Input.acceleration;
    }
}
