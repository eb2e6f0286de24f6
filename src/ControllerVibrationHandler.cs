/*
 * Plays a controller rumble at one of three preset strengths for a set duration. It can be
 * triggered by a direct call, by an MLPAS custom play method, or when the object is enabled.
 */
using UnityEngine;

public class ControllerVibrationHandler : MonoBehaviour {
    private enum MotorLevel { High, Mid, Low };
    [SerializeField] private MotorLevel motorLevel = MotorLevel.Mid;
    [Tooltip("Default: 0.2")]
    [SerializeField] private float duration = 0.2f;
    [SerializeField] private bool onEnable = false;

    private MotorLevel MotorLevel1 {
        get { return motorLevel; }
        set { motorLevel = value; }
    }

    public float Duration {
        get { return duration; }
        set { duration = value; }
    }

    public void Vibrate() {
        float highVibration = 0f;
        // Each preset is a pair: x supplies the first motor value and y the second, both read from
        // the input manager when the call is made.
        switch (motorLevel) {
            case MotorLevel.High:
                highVibration = MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x;
                break;
            case MotorLevel.Mid:
                highVibration = MasterManager.InputManager.MID_LEVEL_VIBRATION.x;
                break;
            case MotorLevel.Low:
                highVibration = MasterManager.InputManager.LOW_LEVEL_VIBRATION.x;
                break;
        }

        float lowVibration = 0f;
        switch (motorLevel) {
            case MotorLevel.High:
                lowVibration = MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y;
                break;
            case MotorLevel.Mid:
                lowVibration = MasterManager.InputManager.MID_LEVEL_VIBRATION.y;
                break;
            case MotorLevel.Low:
                lowVibration = MasterManager.InputManager.LOW_LEVEL_VIBRATION.y;
                break;
        }

        // The same duration is passed for both motors.
        MasterManager.InputManager.Vibrate(highVibration, lowVibration, duration, duration, true);
    }

    //MLPAS Custom Method
    public void MLPASVibrate(MireZo.MLPASACustomPlayMethodParameters _params) {
        // Matches the MLPAS custom play signature; the parameters are ignored.
        Vibrate();
    }

    private void OnEnable() {
        // When the flag is set, the rumble plays every time the object is enabled, not only the
        // first time.
        if (onEnable) {
            Vibrate();
        }
    }
}
