using UnityEngine;

/// <summary>
/// Debug free-fly camera; movement uses unscaled time so it still works while the game is paused.
/// </summary>
public class FlyCamera : MonoBehaviour {
	#region Variables
	public float speedMultiplier = 1.0f;
	#endregion
	///wsad + rf
	///mouse to rotate
	///left shift to speed up

	Camera cam;
	float mainSpeed = 4.0f;
	float shiftAdd = 2.0f;
	float maxShift = 15.0f;
	float camSens = 0.35f;
	/// <summary>
	/// Screen size is read when the field is initialised.
	/// </summary>
	Vector3 lastMouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	float totalRun = 1.0f;
	float yaw;
	float pitch;
	void OnEnable() {
		cam = GetComponent<Camera>();

		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		yaw = transform.eulerAngles.x;
		pitch = transform.eulerAngles.y;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
			speedMultiplier += 0.1f;
		}
		if (Input.GetKeyDown(KeyCode.KeypadMinus)) {
			speedMultiplier -= 0.1f;
		}
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			cam.fieldOfView += 1.0f;
			cam.fieldOfView = Mathf.Clamp(cam.fieldOfView, 40.0f, 100.0f);
		}
		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			cam.fieldOfView -= 1.0f;
			cam.fieldOfView = Mathf.Clamp(cam.fieldOfView, 40.0f, 100.0f);
		}
		speedMultiplier = Mathf.Clamp(speedMultiplier, 0.0f, 2.0f);

		// Mouse delta since last frame is turned into pitch and yaw: vertical motion pitches and
		// horizontal motion yaws, both scaled by camSens.
		lastMouse = Input.mousePosition - lastMouse;
		lastMouse = new Vector3(-lastMouse.y * camSens, lastMouse.x * camSens, 0);
		lastMouse = new Vector3(transform.eulerAngles.x + lastMouse.x, transform.eulerAngles.y + lastMouse.y, 0);
		transform.eulerAngles = lastMouse;
		lastMouse = Input.mousePosition;

		// The input-driven yaw and pitch then overwrite the mouse rotation; yaw wraps at 360 and
		// pitch stays between -75 and 75 degrees.
		yaw = Mathf.Repeat(yaw + camSens * (MasterManager.InputManager.UsingJoystick ? 2.5f : 0.8f) * MasterManager.InputManager.CameraInput.x, 360);
		pitch = Mathf.Clamp(pitch - (camSens * (MasterManager.InputManager.UsingJoystick ? 2.5f : 0.8f) * MasterManager.InputManager.CameraInput.y), -75, 75);
		transform.eulerAngles = new Vector3(pitch, yaw, 0);

		Vector3 p = getDirection();
		// Holding shift grows speed with time held and clamps each axis to 15 units per second,
		// for example after 2 seconds (totalRun 3) the factor is 3*2=6.
		if (Input.GetKey(KeyCode.LeftShift)) {
			totalRun += Time.deltaTime;
			p = p * totalRun * shiftAdd * speedMultiplier;
			p.x = Mathf.Clamp(p.x, -maxShift, maxShift);
			p.y = Mathf.Clamp(p.y, -maxShift, maxShift);
			p.z = Mathf.Clamp(p.z, -maxShift, maxShift);
		} else {
			// Releasing shift halves the build-up each frame down to a floor of 1.
			totalRun = Mathf.Clamp(totalRun * 0.5f, 1f, 1000f);
			p = p * mainSpeed * speedMultiplier;
		}

		p = p * Time.unscaledDeltaTime;
		Vector3 newPosition = transform.position;
		// Holding V keeps the height fixed, moving only on X and Z.
		if (Input.GetKey(KeyCode.V)) {//If player wants to move on X and Z axis only
			transform.Translate(p);
			newPosition.x = transform.position.x;
			newPosition.z = transform.position.z;
			transform.position = newPosition;
		} else {
			transform.Translate(p);
		}
	}

	private Vector3 getDirection() {
		Vector3 p_Velocity = new Vector3();
		if (Input.GetKey(KeyCode.W)) {
			p_Velocity += new Vector3(0, 0, 1);
		}
		if (Input.GetKey(KeyCode.S)) {
			p_Velocity += new Vector3(0, 0, -1);
		}
		if (Input.GetKey(KeyCode.A)) {
			p_Velocity += new Vector3(-1, 0, 0);
		}
		if (Input.GetKey(KeyCode.D)) {
			p_Velocity += new Vector3(1, 0, 0);
		}
		if (Input.GetKey(KeyCode.R)) {
			p_Velocity += new Vector3(0, 1, 0);
		}
		if (Input.GetKey(KeyCode.F)) {
			p_Velocity += new Vector3(0, -1, 0);
		}
		return p_Velocity;
	}

	public void resetRotation(Vector3 lookAt) {
		transform.LookAt(lookAt);
	}
}
