/*
 * Drives the game camera in three modes. In third person, LateUpdate orbits a smoothed target
 * point using stick or mouse input. In first person, the camera sits at a fixed head position and
 * turns with yaw and pitch, which also rotate the player. In fly-camera mode it only updates the
 * audio listener direction. FollowTarget and SetFirstPerson switch between modes and call
 * CameraFollow(false) to snap the camera without smoothing, while Update and DOTween tweens feed
 * weights into the post-processing volumes. FixedUpdate counts StopTime down, and orbit input is
 * ignored until it expires.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using DG.Tweening;
using MireZo;

public class CameraController : MonoBehaviour{

	/// <summary>
	/// Target for the fear overlay, recomputed each Update as NumericFear / 100: a fear of 50 gives
	/// 0.5, and fearFXWeight eases toward it.
	/// </summary>
	[HideInInspector] public float FearFXWeight;

	public PostProcessLayer PostProcessingBehaviour;

	public PostProcessVolume HD_FX;

	public PostProcessVolume LD_FX;

	public PostProcessVolume GeneralFX;

	public PostProcessVolume HealingFX;

	public PostProcessVolume DeathFX;

	public PostProcessVolume HurtFX;

	public PostProcessVolume CriticalFX;

	public PostProcessVolume BlurFX;

	public PostProcessVolume FearFX;

	public PostProcessVolume ScareFX;

	public PostProcessVolume ScareTransition;

	public PostProcessVolume FearFullFX;

	public Light CameraFlashlight;

	/// <summary>
	/// Tweened values live in these floats and are copied into the matching volume weights in
	/// Update or in a tween's OnUpdate, because DOTween here only animates the float.
	/// </summary>
	private float healingFXWeight;

	private float criticalFXWeight;

	private float fearFXWeight;

	private float fearFullFXWeight;

	private float fearGlitchEffectIntensity;

	private float scareFXWeight;

	private float scareTransitionWeight;

	private bool firstPerson;

	public bool CullPlayer = false;

	/// <summary>
	/// Set when follow mode is turned off while in first person, so turning follow back on
	/// re-enters first person.
	/// </summary>
	private bool prevFirstPerson;

	/// <summary>
	/// First-person angles in degrees; yaw wraps into [0, 360) and pitch is clamped to ±75 in
	/// CameraFollow.
	/// </summary>
	private float yaw;

	private float pitch;

	public Camera CameraComponent;

	[HideInInspector] public Transform ThisTransform;

	public Transform Target;

	/// <summary>
	/// Smoothed point the third-person camera orbits; Awake detaches it from its parent so only
	/// CameraFollow moves it.
	/// </summary>
	public Transform RealTarget;

	[Space] private bool followTarget = true;

	public float CameraSpeedH = 2.0f;

	public float CameraSpeedV = 2.0f;

	private const float DEFAULT_ANGLE = 45f;

	private const float DEFAULT_DISTANCE = 3.8f;

	private const float AIMING_DISTANCE = 3.4f;

	private float outOfBoundZoomPercent;

	/// <summary>
	/// Orbit heading in degrees, wrapped into [0, 360) by input; smoothRotation chases it when
	/// smoothing.
	/// </summary>
	private float currentRotation;

	private int newRotation;

	private float lerpDistance;

	private RaycastHit outOfBoundHit;

	private bool outOfBound;

	private Vector3 lerpCameraOffset;

	private float smoothRotation;

	private float smoothAngle;

	[SerializeField] private float outOfBoundZoom = 1.0f;

	[Space] [SerializeField] private float smoothTime = 0.12f;

	[SerializeField] private float zDistance = 0.48f;

	[SerializeField] private float xDistance = 0.05f;

	[SerializeField] private float viewDistance = 3.8f;

	/// <summary>
	/// Orbit pitch, kept between 32 and DEFAULT_ANGLE (45) by input handling in CameraFollow.
	/// </summary>
	[SerializeField] private float angle = 45f;

	[SerializeField] private float firstPersonFOV = 62f;

	[Space] 
	public Transform FPSCameraPOS;

	private RaycastHit obstructedHit;

	private int obstructedHitFrameCount;

	/// <summary>
	/// Field of view saved when entering first person or leaving follow mode, and restored on the
	/// way back.
	/// </summary>
	private float lastFollowFOV;

	[Space] [SerializeField] private LayerMask gameplayLayerMask;

	[SerializeField] private LayerMask firstPersonLayerMask;

	[SerializeField] private LayerMask puzzleLayerMask;

	public GameObject FlyCameraGO;

	private bool flyCam = false;

	private RenderTexture lowResGameRT;

	private RenderTexture filesScreenshotCameraRT;

	private RenderTexture lowResInventoryRT;

	private RenderTexture lowResLockpickRT;

	/// <summary>
	/// Screen size at the last render-texture rebuild; Update compares it to rebuild after a
	/// resize.
	/// </summary>
	private int prevScreenWidth;

	private int prevScreenHeight;

	public RawImage LowResRender;

	/// <summary>
	/// Seconds left before orbit input and the movement tip; counted down in FixedUpdate.
	/// </summary>
	[HideInInspector] public float StopTime;

	private bool movementTips;

	[System.Serializable]
	public struct CameraParameters{
		public bool useCamera;
		public Transform point;
		public float fov;
		public Vector3 position => point.position;
		public Quaternion rotation => point.rotation;

		public CameraParameters(Transform _point, float _fov = 60f){
			point = _point;
			fov = _fov;
			useCamera = _point != null;
		}
	}

	/// <summary>
	/// The setter only acts on a change. Turning it off leaves first person first, which restores
	/// the follow FOV, so the FOV saved next is the third-person one. Turning it on restores that
	/// FOV, snaps the orbit camera, then re-enters first person if it was active before.
	/// </summary>
	public bool FollowTarget{
		get => followTarget;
		set{
			if(followTarget != value){
				if(value){
					HurtFX.enabled = true;
					MasterManager.Scene.GlobalCulling.ShowCull = true;
					CameraComponent.fieldOfView = lastFollowFOV;
					CameraFollow(false);
					if(prevFirstPerson){
						prevFirstPerson = false;
						SetFirstPerson(true);
					}
				}
				else{
					HurtFX.enabled = false;
					MasterManager.Scene.GlobalCulling.ShowCull = false;
					if(firstPerson){
						prevFirstPerson = true;
					}
					SetFirstPerson(false, true);
					lastFollowFOV = CameraComponent.fieldOfView;
					CameraFollow(false);
				}
				UpdateFakeReflection();
			}
			followTarget = value;
		}
	}

	public Vector3 OrientationDirection => Quaternion.Euler(new Vector3(0, newRotation, 0)) * Vector3.forward;
	public Quaternion OrientationRotation => Quaternion.Euler(new Vector3(0, newRotation, 0));

	public bool FirstPerson => firstPerson;

	public bool FlyCam => flyCam;

	/// <summary>
	/// Reading these mask properties also switches lights. The gameplay and first-person masks turn
	/// the camera flashlight off and show the player's. The puzzle mask turns it on when the player
	/// flashlight is on or lights are off, and hides the player's.
	/// </summary>
	public LayerMask GameplayLayerMask{
		get{
			CameraFlashlight.enabled = false;
			MasterManager.Scene.Player.HideFlashlight(false);
			return gameplayLayerMask;
		}
		set => gameplayLayerMask = value;
	}

	public LayerMask FirstPersonLayerMask{
		get{
			CameraFlashlight.enabled = false;
			MasterManager.Scene.Player.HideFlashlight(false);
			return firstPersonLayerMask;
		}
		set => firstPersonLayerMask = value;
	}

	public LayerMask PuzzleLayerMask{
		get{
			CameraFlashlight.enabled = MasterManager.Scene.Player.Flashlight || MasterManager.Scene.LightsOff;
			MasterManager.Scene.Player.HideFlashlight(true);
			return puzzleLayerMask;
		}
		set => puzzleLayerMask = value;
	}

	/// <summary>
	/// Moves the camera to a fixed pose. While FollowTarget is false, CameraFollow's smoothed path
	/// returns early, so the pose is kept.
	/// </summary>
	public void SetCameraParameters(CameraParameters _params){
		transform.position = _params.position;
		transform.rotation = _params.rotation;
		CameraComponent.fieldOfView = _params.fov;
	}

	/// <summary>
	/// The room's reflection-probe event is skipped while the flashlight is on or lights are off.
	/// </summary>
	void UpdateFakeReflection(){
		if(MasterManager.Scene.Player.Flashlight || MasterManager.Scene.LightsOff){
			return;
		}

		MasterManager.Scene.CurrentRoom.OnReflectionProbeUpdate?.Invoke();
	}

	/// <summary>
	/// Releases and destroys the previous texture before making a new point-filtered one for the
	/// files camera, then records the screen size so Update only reruns this on a resize.
	/// </summary>
	void SetLowResGame(){
		if(filesScreenshotCameraRT != null){
			filesScreenshotCameraRT.Release();
			Destroy(filesScreenshotCameraRT);
		}
		filesScreenshotCameraRT = new RenderTexture(2358, 1326, 24, RenderTextureFormat.ARGB32);
		filesScreenshotCameraRT.filterMode = FilterMode.Point;
		MasterManager.Scene.Player.FilesCamera.targetTexture = filesScreenshotCameraRT;
		
		prevScreenHeight = Screen.height;
		prevScreenWidth = Screen.width;
	}

	/// <summary>
	/// Fades the ScareTransition volume from full to zero over 0.4 unscaled seconds. A start
	/// transition plays a gasp and calls _onWhiteScreen when the fade begins. An end transition
	/// calls it at once; if fear has reached 100, it switches to the red transition and game-over
	/// screen with no fade.
	/// </summary>
	public void DoScareTransition(bool _end, UnityEngine.Events.UnityAction _onWhiteScreen, float _delay = 0f, UnityEngine.Events.UnityAction _onEnd = null){
		// Killing by the shared id stops an earlier sequence from still writing the weight.
		DOTween.Kill(ScareTransition);

		Sequence seq = DOTween.Sequence();
		seq.SetId(ScareTransition);

		scareTransitionWeight = 0f;
		ScareTransition.weight = scareTransitionWeight;
		
		bool died = MasterManager.Scene.Player.NumericFear >= 100f;

		if(!_end){
			scareTransitionWeight = 1f;
			ScareTransition.weight = scareTransitionWeight;
			
			MasterManager.SelectedCharacterData.GaspSound.Play(1, MasterManager.Scene.Player.ThisTransform);
			MasterManager.Scene.Player.ScareEvent.EndAO.PlayIgnoringPause(transform.position);
			seq.Append(DOTween.To(() =>{
				return scareTransitionWeight;
			}, x =>{
				scareTransitionWeight = x;
			}, 0f, 0.4f)
			.SetDelay(_delay)
			.SetUpdate(true)
			.OnStart(() =>{
				// Runs after _delay, while the screen is still fully white, just as the fade
				// starts.
				_onWhiteScreen.Invoke();
			}));
		}
		else{
			if(!died){
				scareTransitionWeight = 1f;
				ScareTransition.weight = scareTransitionWeight;
			}
			else{
				MasterManager.Scene.Player.RedTransition.enabled = true;
			}
			_onWhiteScreen.Invoke();
			if(!died){
				seq.Append(DOTween.To(() =>{
					return scareTransitionWeight;
				}, x =>{
					scareTransitionWeight = x;
				}, 0f, 0.4f)
				.SetDelay(_delay)
				.SetUpdate(true));
			}
			else{
				MasterManager.Scene.Player.isDead = true;
				MasterManager.GameTimer.StopTimer();
				MasterManager.Scene.Player.ShowGameOverScreen(true);
			}
		}

		// _onEnd is only hooked for an end transition that does not kill the player; otherwise it
		// is never called.
		if(_end && !died){
			seq.OnComplete(() =>{
				_onEnd?.Invoke();
			});
		}

		// The tween only changes the float, so each tick pushes it into the volume.
		seq.OnUpdate(() =>{
			ScareTransition.weight = scareTransitionWeight;
		});

		seq.SetUpdate(true);

		// Re-aims the orbit at the player's facing and snaps there, so the view is settled when
		// the white fades.
		if(!died){
			MasterManager.Scene.Player.GameCamera.ResetCamera();
			MasterManager.Scene.Player.GameCamera.CameraFollow(false);
		}
		else if(_end){
			MasterManager.SelectedCharacterData.DeathSound.PlayIgnoringPause(1, MasterManager.Scene.Player.ThisTransform);
		}
	}

	public void UpdateQualitySettings(){
		// Quality level 0 gets the low-detail volume and no anti-aliasing; any higher level gets
		// HD and SMAA.
		if(QualitySettings.GetQualityLevel() > 0){
			HD_FX.enabled = true;
			LD_FX.enabled = false;
			PostProcessingBehaviour.antialiasingMode =
				PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
		}
		else{
			HD_FX.enabled = false;
			LD_FX.enabled = true;
			PostProcessingBehaviour.antialiasingMode =
				PostProcessLayer.Antialiasing.None;
		}
	}

	public void ToggleFlyCamera(bool _enable = true){
		flyCam = _enable;
		FlyCameraGO.SetActive(_enable);
		FlyCameraGO.transform.rotation = MasterManager.Scene.Player.ThisTransform.rotation;
		// With false, SetFirstPerson returns at its first check, so turning the fly camera off
		// leaves first-person state as it was.
		SetFirstPerson(_enable);
		// The main camera is disabled while the fly object is active.
		CameraComponent.enabled = !_enable;
	}

	public void PlayGlitchSequence(){
	}

	public void DoHealingFX(){
		healingFXWeight = 1.0f;
		// Jumps to full and fades to zero over 1.25 s after a 0.05 s delay.
		DOTween.To(() =>{ return healingFXWeight; }, x =>{ healingFXWeight = x; }, 0.0f, 1.25f).SetDelay(0.05f);
	}

	public void DoCriticalFX(){
		// Killing by id makes a repeated hit restart at full instead of two tweens writing the
		// same float.
		DOTween.Kill("criticalFX");
		criticalFXWeight = 1.0f;
		DOTween.To(() =>{ return criticalFXWeight; }, x =>{ criticalFXWeight = x; }, 0.0f, 1.5f)
			.SetId("criticalFX");
	}

	public void ToggleBlurFX(bool _toggle){
		BlurFX.weight = _toggle ? 1.0f : 0f;
	}

	void Update(){
		
		HealingFX.weight = healingFXWeight;

		CriticalFX.weight = criticalFXWeight;
		
		FearFXWeight = MasterManager.Scene.Player.NumericFear / 100f;

		// Eases toward the target with MathTools.ExponentialLerp at rate 2.
		fearFXWeight = MathTools.ExponentialLerp(fearFXWeight, FearFXWeight, 2f, false);
		FearFX.weight = fearFXWeight;

		// The full-fear volume aims for 1 only above 99 fear, otherwise 0.
		fearFullFXWeight = MathTools.ExponentialLerp(fearFullFXWeight,
			MasterManager.Scene.Player.NumericFear > 99f ? 1 : 0, 3f, false);
		FearFullFX.weight = fearFullFXWeight;

		if(prevScreenWidth != Screen.width || prevScreenHeight != Screen.height){
			SetLowResGame();
		}
	}

	public void ToggleScareFX(bool _toggle){
		DOTween.Kill(ScareFX);
		// Tweens from the current weight over 3 unscaled seconds, so reversing mid-fade continues
		// smoothly from where it was.
		DOTween.To(() =>{ return scareFXWeight; }, x =>{ scareFXWeight = x; }, _toggle ? 1f : 0f, 3f).SetEase(Ease.OutCirc)
			.SetUpdate(true).SetId(ScareFX).OnUpdate(() =>{
				ScareFX.weight = scareFXWeight;
			});
	}

	void Awake(){
		StopTime = 100f;
		currentRotation = 0.0f;
		UpdateQualitySettings();
		ThisTransform = transform;
		// Detached so the parent's movement does not drag the orbit point.
		RealTarget.parent = null;
		CameraComponent = GetComponent<Camera>();
		CameraFollow(false);
	}

	public void InitCamera(){
		// Reading GameplayLayerMask also turns the camera flashlight off.
		CameraComponent.cullingMask = GameplayLayerMask;
		MasterManager.Scene.GlobalCulling.ShowCull = true;
		SetLowResGame();
	}

	void LateUpdate(){
		// LateUpdate runs after Update, so the camera follows the player's final position for this
		// frame.
		CameraFollow();
		HideRenderMesh();
	}

	void FixedUpdate(){
		// The first step at or below zero shows the movement tip once, sets the intro flag and
		// saves it if unset, and clears a temporary quick start.
		if(StopTime > 0f){
			StopTime -= Time.deltaTime;
			return;
		}
		if(!movementTips){
			movementTips = true;
			MasterManager.Scene.Player.ShowMovementTip();
			if(!MasterManager.SaveGameManager.CurrentData.GameData.ValentinaIntro){
				MasterManager.SaveGameManager.CurrentData.GameData.ValentinaIntro = true;
				MasterManager.SaveGameManager.SaveUserConfig();
			}
			if(MasterManager.TempQuickStart){
				MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.QuickStart = false;
				MasterManager.TempQuickStart = false;
			}
		}
		// Pins the value at zero so an overshoot below zero does not linger.
		StopTime = 0f;
	}

	public void SetFirstPerson(bool _toggle = true, bool _ignoreDisable = false){

		// Leaving first person only happens when _ignoreDisable is true; calls that match the
		// current state return at the next check.
		if(!_ignoreDisable && !_toggle){
			return;
		}
		
		if(_toggle && firstPerson || (!_toggle && !firstPerson)){
			return;
		}

		if(!_toggle && flyCam){
			ToggleFlyCamera(false);
		}

		if(_toggle){
			// Snaps the orbit camera while firstPerson is still false.
			CameraFollow(false);
		}
		
		MasterManager.Scene.Player.UIIndicators.InteractableCanvas.enabled = !_toggle;

		if(firstPerson != _toggle){
			if(_toggle){
				pitch = 0;
				yaw = 0;

				if(CullPlayer){
					CameraComponent.cullingMask = FirstPersonLayerMask;	
				}
				lastFollowFOV = CameraComponent.fieldOfView;
				CameraComponent.fieldOfView = firstPersonFOV;
				// The view starts from Target's angles, which seed yaw and pitch for later input.
				ThisTransform.eulerAngles = Target.eulerAngles;
				yaw = Target.eulerAngles.y;
				pitch = Target.eulerAngles.x;
				ThisTransform.position = FPSCameraPOS.position;
			}
			else{
				CameraComponent.fieldOfView = lastFollowFOV;
				CameraComponent.cullingMask = GameplayLayerMask;
				// Flattening drops pitch so the player only turns about the vertical axis.
				Vector3 camDirection = ThisTransform.forward;
				camDirection.y = 0;
				camDirection.Normalize();
				MasterManager.Scene.Player.RotatePlayer(new Vector3(0, yaw, 0), camDirection);
			}

			MasterManager.Scene.GlobalCulling.ShowCull = !_toggle;
		}
		firstPerson = _toggle;
		
		MasterManager.InputManager.LockCursor = _toggle;
		MasterManager.Scene.Player.FPSCrosshair.enabled = _toggle;

		if(!_toggle){
			// Snaps back into the orbit position after leaving first person.
			CameraFollow(false);
		}
	}

	private void HideRenderMesh(){
		// The counter returns on values 0 to 4 and resets at 5, so the linecast runs once every
		// six LateUpdates.
		if(obstructedHitFrameCount < 5){
			obstructedHitFrameCount++;
			return;
		}
		else{
			obstructedHitFrameCount = 0;
		}
		
		if(!FollowTarget){
			return;
		}

		CameraObstacle obstacle;
		// Casts from the player to the camera; only the first hit is checked for a CameraObstacle
		// to hide.
		if(Physics.Linecast(MasterManager.Scene.Player.ThisTransform.position, ThisTransform.position,
			out obstructedHit, 131072)){
			if(obstructedHit.collider.TryGetComponent(out obstacle)){
				obstacle.Hide(true);
			}
		}
	}

	public void ResetCamera(){
		// Uses AimDirection while a target is aimed at, else LastDirection. A zero vector is
		// skipped because LookRotation cannot build a rotation from it.
		if((MasterManager.Scene.Player.AimingTarget
			    ? MasterManager.Scene.Player.AimDirection
			    : MasterManager.Scene.Player.LastDirection) != Vector3.zero){
			Quaternion lastDirection = Quaternion.LookRotation(MasterManager.Scene.Player.AimingTarget
				? MasterManager.Scene.Player.AimDirection
				: MasterManager.Scene.Player.LastDirection);
			currentRotation = lastDirection.eulerAngles.y;	
		}
	}
	
	public void RotateCamera(Vector3 _forward){
		_forward.y = 0;
		Quaternion lastDirection = Quaternion.LookRotation(_forward);
		currentRotation = lastDirection.eulerAngles.y;
	}

	public void CameraFollow(bool _lerp = true){
		// Aiming also counts during HoldAimingAfterLastEnemy.
		bool playerAiming = MasterManager.Scene.Player.AimingTarget || MasterManager.Scene.Player.HoldAimingAfterLastEnemy;
		if(flyCam){
			Vector3 listenerForward = FlyCameraGO.transform.forward;
			listenerForward.y = 0;
			MasterManager.Scene.Player.AudioListener.OverrideForward = listenerForward;
			return;
		}
		if(firstPerson){
			Vector3 listenerForward = ThisTransform.forward;
			listenerForward.y = 0;
			MasterManager.Scene.Player.AudioListener.OverrideForward = listenerForward;
			ThisTransform.position = FPSCameraPOS.position;
			// Look input is ignored in menus and while timeScale is 0.5 or less. Example: speed 2,
			// sensitivity 1 and mouse input 3 give 2 × 1 × 0.8 × 3 = 4.8 degrees of yaw.
			if(!MasterManager.Scene.InGameMenu && Time.timeScale > 0.5f){
				yaw = Mathf.Repeat(yaw + CameraSpeedH * MasterManager.InputManager.CameraSensitivity * (MasterManager.InputManager.UsingJoystick ? 2.5f : 0.8f) * (MasterManager.InputManager.CameraInput.x), 360);
				pitch = Mathf.Clamp(pitch - CameraSpeedV * MasterManager.InputManager.CameraSensitivity * (MasterManager.InputManager.UsingJoystick ? 2.5f : 0.8f) * (MasterManager.InputManager.CameraInput.y), -75, 75);
				transform.eulerAngles = new Vector3(pitch, yaw, 0);
				Vector3 camDirection = ThisTransform.forward;
				camDirection.y = 0;
				camDirection.Normalize();
				MasterManager.Scene.Player.RotatePlayer(new Vector3(0, yaw, 0), camDirection);
			}
			return;
		}

		// When not following, a smoothed call leaves the camera where it was placed and only
		// updates the listener; snap calls still run the full orbit.
		if((!firstPerson && !FollowTarget) && _lerp){
			Vector3 listenerForward = ThisTransform.forward;
			listenerForward.y = 0;
			MasterManager.Scene.Player.AudioListener.OverrideForward = listenerForward;
			return;
		}

		if(_lerp){
			// The aim point is a quarter of the way from Target toward the enemy or last target:
			// with Target at (0,0,0) and an enemy at (8,0,0) it is (2,0,0).
			Vector3 aimingTargetPosition = playerAiming ? Vector3.Lerp(Target.position, MasterManager.Scene.Player.AimingTarget ? MasterManager.Scene.Player.CurrentTarget.TargetPoint().position : MasterManager.Scene.Player.LastTargetPosition, 0.25f) : Vector3.zero;
			Vector3 checkCenter = playerAiming ? aimingTargetPosition : Target.position;
			// Smoothing uses half of smoothTime while aiming.
			RealTarget.position = MathTools.ExponentialLerp(RealTarget.position,
				checkCenter, playerAiming ? smoothTime * 0.5f : smoothTime, true);	
		}
		else{
			Vector3 aimingTargetPosition = playerAiming ? Vector3.Lerp(Target.position, MasterManager.Scene.Player.AimingTarget ? MasterManager.Scene.Player.CurrentTarget.TargetPoint().position : MasterManager.Scene.Player.LastTargetPosition, 0.25f) : Vector3.zero;
			Vector3 checkCenter = playerAiming ? aimingTargetPosition : Target.position;
			RealTarget.position = checkCenter;
		}

		// Orbit input is blocked in cutscenes, menus, object inspection and while StopTime is
		// positive; the joystick multiplier is 4 and the mouse multiplier 0.5.
		if(!MasterManager.Scene.Player.Cutscene && !MasterManager.Scene.InGameMenu && !MasterManager.Scene.Player.InspectingObject && StopTime <= 0f){
			currentRotation = Mathf.Repeat(currentRotation + (CameraSpeedH * MasterManager.InputManager.CameraSensitivity * (MasterManager.InputManager.UsingJoystick ? 4f : 0.5f) * (MasterManager.InputManager.CameraInput.x)), 360);
			angle = Mathf.Clamp(angle - (CameraSpeedV * MasterManager.InputManager.CameraSensitivity * (MasterManager.InputManager.UsingJoystick ? 4f : 0.5f) * (MasterManager.InputManager.CameraInput.y)), 32, DEFAULT_ANGLE);
		}

		if(_lerp){
			smoothRotation = MathTools.ExponentialLerpAngle(smoothRotation, currentRotation, smoothTime, true);
			smoothAngle = MathTools.ExponentialLerpAngle(smoothAngle, angle, smoothTime * 0.5f, true);	
		}
		else{
			smoothRotation = currentRotation;
			smoothAngle = angle;
		}
		
		if(_lerp){
			lerpCameraOffset = MathTools.ExponentialLerp(lerpCameraOffset,
				MasterManager.Scene.Player.CameraTargetOffset, smoothTime * 0.5f, true);
			lerpDistance = MathTools.ExponentialLerp(lerpDistance,
				!MasterManager.Scene.Player.Aiming ? DEFAULT_DISTANCE : AIMING_DISTANCE, smoothTime * 0.5f, true);	
		}
		else{
			lerpCameraOffset = MasterManager.Scene.Player.CameraTargetOffset;
			lerpDistance = !MasterManager.Scene.Player.Aiming ? DEFAULT_DISTANCE : AIMING_DISTANCE;
		}
		
		Quaternion camTargetRotation = Quaternion.Euler(smoothAngle, smoothRotation, 0);
		// Pulls the camera back along its own view axis. With angle 45, heading 0 and distance
		// 3.8, the offset is about (0, 2.69, -2.69): above and behind, looking down.
		Vector3 offset = new Vector3(0.0f, 0.0f, -lerpDistance);

		Vector3 targetPosition = camTargetRotation * offset;

		Vector3 end = (targetPosition) + RealTarget.position + lerpCameraOffset;

		ThisTransform.rotation = camTargetRotation;

		Vector3 camForward = ThisTransform.forward;

		camForward.y = 0;

		Vector3 right = ThisTransform.right;

		right.y = 0;
		
		// camForward is flattened but not normalized, so at 45 degrees its length is about 0.707
		// and the push is about 0.48 × 0.707 ≈ 0.34.
		Vector3 finalPosition = end + (camForward * zDistance);

		// The position is left unchanged whenever MathTools.Vector3NanCheck flags the result.
		if(!MathTools.Vector3NanCheck(finalPosition)){
			ThisTransform.position = finalPosition;	
		}

		// The listener uses the flattened camera forward, matching the other modes.
		MasterManager.Scene.Player.AudioListener.OverrideForward = camForward;
	}
}
