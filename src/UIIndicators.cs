/*
 * Places screen-space UI over world points by projecting them through the player's game camera
 * into the UI canvas. The elements are an enemy health bar, a stamina bar, a dodge button, a
 * cooldown ring, special and lock-on target markers, interactable icons and an interact button
 * prompt. Each Show property acts only when its value changes, and on showing it snaps the element
 * to its stored world position. Each Position setter stores the point and moves the element at
 * once, shown or not. LateUpdate refreshes the bar fills every frame, then, while time runs,
 * repositions and recolours the interactable icons and button; every placement goes through
 * UIWorldPosition.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIIndicators : MonoBehaviour
{
	[SerializeField]
	private PlayerBehaviour player;

	[SerializeField]
	private RectTransform uiCanvasRectTransform;

	[SerializeField]
	private Canvas uiCanvas;

	/// <summary>
	/// World-space upward offsets added to a target point before it is projected, so the element
	/// sits above the point rather than on it.
	/// </summary>
	public float EnemyHealthPositionOffset = 0.7f;

	public float LockOnTargetPositionOffset = 0.7f;

	public float DodgeButtonPositionOffset = 1.62f;

	public float StaminaPositionOffset = 0.7f;

	[SerializeField]
	private Transform enemyHealthTrf;

	[SerializeField]
	private HealthbarController enemyHealthController;

	[SerializeField]
	private Image[] enemyHealthImages;

	[SerializeField]
	private Image enemyHealthCriticalHighlightImage;

	private Vector3 enemyHealthPosition;

	private bool showEnemyHealth;

	[SerializeField]
	private Transform staminaTrf;

	[SerializeField]
	private HealthbarController staminaController;

	[SerializeField]
	private Image[] staminaImages;

	[SerializeField]
	private Transform dodgeButtonTrf;

	[SerializeField]
	private CanvasGroup dodgeButtonCanvasGroup;

	private Vector3 dodgeButtonPosition;

	private bool showDodgeButton;

	[SerializeField]
	private Transform cooldownTrf;

	[SerializeField]
	private CanvasGroup cooldownCanvasGroup;

	[SerializeField]
	private Image coolDownCircle;

	/// <summary>
	/// Starts at -1 so that the first ID assigned differs from it and triggers an instant fill
	/// refresh in the EnemyHealthID setter.
	/// </summary>
	private int enemyHealthID = -1;

	private Vector3 cooldownPosition;

	private bool showCooldownTimer;

	private float cooldownFill;

	private Vector3 staminaPosition;

	private bool showStamina;

	[SerializeField]
	private Transform specialTargetTrf;

	private Vector3 specialTargetPosition;

	[SerializeField]
	private Transform lockOnTargetTrf;

	private Vector3 lockOnTargetPosition;

	private bool showSpecialTarget;

	private bool showLockOnTarget;

	[SerializeField]
	private Image specialTargetImage;

	[SerializeField]
	private Image lockTargetImage;

	/// <summary>
	/// Fixed pool of 20 slots that LateUpdate walks every frame, so every slot needs Icon and
	/// Transform assigned, and any slot with FollowPosition set also needs FollowPositionTrf.
	/// </summary>
	public UIIndicators.InteractableIndicatorIcon[] InteractableIndicatorIcons = new UIIndicators.InteractableIndicatorIcon[20];

	public CanvasGroup InteractableIndicatorButtonCanvasGroup;

	public CanvasGroup InteractableIndicatorRotation;

	public Image InteractableIndicatorHidden;

	private bool interactableIndicatorHiddenShow;

	public Image InteractableIndicatorNormal;

	private bool interactableIndicatorNormalShow;

	public Transform InteractableIndicatorButtonTrf;

	public Transform InteractableIndicatorButtonFollowPositionTrf;

	public Vector3 InteractableIndicatorButtonLastFollowPosition;

	public bool InteractableIndicatorButtonFollowPosition;

	/// <summary>
	/// Index of the icon slot that the button prompt replaces; that slot's icon is kept clear and
	/// stops following.
	/// </summary>
	public int InteractableButtonID;

	public float InteractableIndicatorButtonYOffset;

	public bool InteractableIndicatorButtonCulled;

	public bool InteractableIndicatorButtonHidden;

	public bool InteractableIndicatorButtonNormal;

	public Canvas InteractableCanvas;

	/// <summary>
	/// White with zero alpha, so only the transparency changes when it is swapped with white or
	/// faded toward opaque.
	/// </summary>
	private readonly Color clearWhite = new Color(1f, 1f, 1f, 0f);

	private readonly Color transparentWhite = new Color(1f, 1f, 1f, 0.4f);

	private bool applicationQuit;

	public bool ShowEnemyHealth
	{
		get => showEnemyHealth;
		set
		{
			// Enables the controller and images only on a change; on showing, the bar is placed at
			// the last stored EnemyHealthPosition so it does not first appear wherever it was last
			// left.
			if (showEnemyHealth != value)
			{
				enemyHealthController.Active = value;
				for (int i = 0; i < enemyHealthImages.Length; i++)
				{
					enemyHealthImages[i].enabled = value;
				}
				if (value)
				{
					enemyHealthTrf.position = UIWorldPosition(EnemyHealthPosition, EnemyHealthPositionOffset);
				}
			}
			showEnemyHealth = value;
		}
	}

	public bool ShowStamina
	{
		get => showStamina;
		set
		{
			if (showStamina != value)
			{
				staminaController.Active = value;
				for (int i = 0; i < staminaImages.Length; i++)
				{
					staminaImages[i].enabled = value;
				}
				if (value)
				{
					staminaTrf.position = UIWorldPosition(StaminaPosition, StaminaPositionOffset);
				}
			}
			showStamina = value;
		}
	}

	public bool ShowDodgeButton
	{
		get => showDodgeButton;
		set
		{
			if (showDodgeButton != value)
			{
				// Hidden through CanvasGroup alpha, so the object stays active and its position
				// keeps updating.
				dodgeButtonCanvasGroup.alpha = (value ? 1 : 0);
				if (value)
				{
					dodgeButtonTrf.position = UIWorldPosition(DodgeButtonPosition, DodgeButtonPositionOffset);
				}
			}
			showDodgeButton = value;
		}
	}

	public bool ShowCooldown
	{
		get => showCooldownTimer;
		set
		{
			if (showCooldownTimer != value)
			{
				cooldownCanvasGroup.alpha = (value ? 1 : 0);
				if (value)
				{
					// The cooldown ring takes the dodge button's offset, so both sit at the same
					// height above their points.
					cooldownTrf.position = UIWorldPosition(CooldownPosition, DodgeButtonPositionOffset);
				}
			}
			showCooldownTimer = value;
		}
	}

	public float CooldownFill
	{
		get => cooldownFill;
		set
		{
			cooldownFill = value;
			coolDownCircle.fillAmount = cooldownFill;
		}
	}

	public bool ShowSpecialTarget
	{
		get => showSpecialTarget;
		set
		{
			if (showSpecialTarget != value)
			{
				// Stops any running fade first, so a hide issued during a fade-in is not
				// overwritten by the tween's later frames.
				specialTargetImage.DOKill();
				if (value)
				{
					// Fades to opaque over 0.2 seconds, with the image itself as the tween ID;
					// hiding instead drops alpha to zero at once.
					specialTargetImage.DOFade(value ? 1 : 0, 0.2f).SetId(specialTargetImage);
				}
				else
				{
					specialTargetImage.color = clearWhite;
				}
				if (value)
				{
					// The special target is projected with no height offset, unlike the lock-on
					// marker.
					specialTargetTrf.position = UIWorldPosition(SpecialTargetPosition);
				}
			}
			showSpecialTarget = value;
		}
	}

	public bool ShowLockOnTarget
	{
		get => showLockOnTarget;
		set
		{
			// Reads the property getter, which returns the same field that the other Show setters
			// compare directly.
			if (ShowLockOnTarget != value)
			{
				lockTargetImage.DOKill();
				if (value)
				{
					lockTargetImage.DOFade((value ? 1 : 0), 0.2f).SetId(lockTargetImage);
				}
				else
				{
					lockTargetImage.color = clearWhite;
				}
				if (value)
				{
					lockOnTargetTrf.position = UIWorldPosition(LockOnTargetPosition);
				}
			}
			showLockOnTarget = value;
		}
	}

	public Vector3 EnemyHealthPosition
	{
		get => enemyHealthPosition;
		set
		{
			enemyHealthPosition = value;
			// Position setters move the element even while it is hidden, so a later show finds it
			// already in place.
			enemyHealthTrf.position = UIWorldPosition(value, EnemyHealthPositionOffset);
		}
	}

	public Vector3 StaminaPosition
	{
		get => staminaPosition;
		set
		{
			staminaPosition = value;
			staminaTrf.position = UIWorldPosition(value, StaminaPositionOffset);
		}
	}

	public Vector3 DodgeButtonPosition
	{
		get => dodgeButtonPosition;
		set
		{
			dodgeButtonPosition = value;
			dodgeButtonTrf.position = UIWorldPosition(value, DodgeButtonPositionOffset);
		}
	}

	public Vector3 CooldownPosition
	{
		get => cooldownPosition;
		set
		{
			cooldownPosition = value;
			cooldownTrf.position = UIWorldPosition(value, DodgeButtonPositionOffset);
		}
	}

	public Vector3 SpecialTargetPosition
	{
		get => specialTargetPosition;
		set
		{
			specialTargetPosition = value;
			specialTargetTrf.position = UIWorldPosition(value);
		}
	}

	public Vector3 LockOnTargetPosition
	{
		get => lockOnTargetPosition;
		set
		{
			lockOnTargetPosition = value;
			lockOnTargetTrf.position = UIWorldPosition(value, LockOnTargetPositionOffset);
		}
	}

	public int EnemyHealthID
	{
		get => enemyHealthID;
		set
		{
			if (enemyHealthID != value)
			{
				// On a new ID, sets the fill instantly instead of animating from the previous
				// target's value; e.g. Health 30 and MaxHealth 120 give 0.25. Requires
				// player.CurrentTarget to be an enemy when the ID is assigned.
				enemyHealthController.SetInstantFillValue((float)player.CurrentTarget.EnemyBehaviour().Health / (float)player.CurrentTarget.EnemyBehaviour().MaxHealth);
			}
			enemyHealthID = value;
		}
	}

	private void Awake()
	{
		// Starts every bar image disabled, matching the false show flags, so the first true
		// assignment is seen as a change and enables them.
		for (int i = 0; i < enemyHealthImages.Length; i++)
		{
			enemyHealthImages[i].enabled = false;
		}
		for (int j = 0; j < staminaImages.Length; j++)
		{
			staminaImages[j].enabled = false;
		}
	}

	private void OnApplicationQuit()
	{
		applicationQuit = true;
	}

	private void OnDestroy()
	{
	}

	private void LateUpdate()
	{
		if (showEnemyHealth)
		{
			// Once the target is no longer an enemy, the bar is hidden through the property so the
			// controller and images are switched off together.
			if (player.CurrentTarget.IsAnEnemy())
			{
				enemyHealthController.Value = (float)player.CurrentTarget.EnemyBehaviour().Health / (float)player.CurrentTarget.EnemyBehaviour().MaxHealth;
			}
			else
			{
				ShowEnemyHealth = false;
			}
		}
		if (showStamina)
		{
			// Stamina is divided by 6 for the fill, so a stamina of 3 gives 0.5.
			staminaController.Value = player.Stamina / 6f;
		}
		// While time scale is zero or below, the interactable indicators freeze where they are;
		// the bars above still refresh.
		if (!(Time.timeScale > 0f))
		{
			return;
		}
		for (int i = 0; i < InteractableIndicatorIcons.Length; i++)
		{
			bool followPosition = InteractableIndicatorIcons[i].FollowPosition;
			// followPosition keeps the value read before this clears the slot, so the button's
			// slot is repositioned once more this frame, but the colour check below still leaves
			// it clear.
			if (i == InteractableButtonID)
			{
				if (followPosition)
				{
					InteractableIndicatorIcons[i].FollowPosition = false;
				}
				InteractableIndicatorIcons[i].Icon.color = Color.clear;
			}
			// A slot that is not following stays pinned to its last world point, reprojected each
			// frame so it tracks camera movement.
			if (followPosition)
			{
				InteractableIndicatorIcons[i].LastFollowPos = InteractableIndicatorIcons[i].FollowPositionTrf.position + Vector3.up * InteractableIndicatorIcons[i].IndicatorYOffset;
				InteractableIndicatorIcons[i].Transform.position = UIWorldPosition(InteractableIndicatorIcons[i].LastFollowPos);
			}
			else
			{
				InteractableIndicatorIcons[i].Transform.position = UIWorldPosition(InteractableIndicatorIcons[i].LastFollowPos);
			}
			// An icon is white only when it is following, not marked Hidden, and not the button's
			// slot; otherwise it is transparent.
			InteractableIndicatorIcons[i].Icon.color = ((!InteractableIndicatorIcons[i].Hidden && followPosition && i != InteractableButtonID) ? Color.white : clearWhite);
		}
		InteractableIndicatorButtonCanvasGroup.alpha = (InteractableIndicatorButtonFollowPosition ? 1 : 0);
		// The rotation group shows while the button is culled and following; the 0.5 alpha checks
		// mean alpha is written only when its state flips.
		if (InteractableIndicatorButtonCulled && InteractableIndicatorButtonFollowPosition && !(InteractableIndicatorRotation.alpha >= 0.5f))
		{
			InteractableIndicatorRotation.alpha = 1f;
		}
		if ((!InteractableIndicatorButtonCulled || !InteractableIndicatorButtonFollowPosition) && InteractableIndicatorRotation.alpha > 0.5f)
		{
			InteractableIndicatorRotation.alpha = 0f;
		}
		// The two show flags record the current colour, so the hidden and normal images are
		// written only on a transition, not every frame.
		if (InteractableIndicatorButtonHidden && InteractableIndicatorButtonFollowPosition && !interactableIndicatorHiddenShow)
		{
			InteractableIndicatorHidden.color = Color.white;
			interactableIndicatorHiddenShow = true;
		}
		if ((!InteractableIndicatorButtonHidden || !InteractableIndicatorButtonFollowPosition) && interactableIndicatorHiddenShow)
		{
			InteractableIndicatorHidden.color = Color.clear;
			interactableIndicatorHiddenShow = false;
		}
		if (InteractableIndicatorButtonNormal && InteractableIndicatorButtonFollowPosition && !interactableIndicatorNormalShow)
		{
			InteractableIndicatorNormal.color = Color.white;
			interactableIndicatorNormalShow = true;
		}
		if ((!InteractableIndicatorButtonNormal || !InteractableIndicatorButtonFollowPosition) && interactableIndicatorNormalShow)
		{
			InteractableIndicatorNormal.color = Color.clear;
			interactableIndicatorNormalShow = false;
		}
		// The button follows its target plus a Y offset while following; otherwise it stays at the
		// last point it followed.
		if (InteractableIndicatorButtonFollowPosition)
		{
			InteractableIndicatorButtonLastFollowPosition = InteractableIndicatorButtonFollowPositionTrf.position + Vector3.up * InteractableIndicatorButtonYOffset;
			InteractableIndicatorButtonTrf.position = UIWorldPosition(InteractableIndicatorButtonLastFollowPosition);
		}
		else
		{
			InteractableIndicatorButtonTrf.position = UIWorldPosition(InteractableIndicatorButtonLastFollowPosition);
		}
	}

	public void CriticalHighlight()
	{
	}

	/// <summary>
	/// Projects the world point, raised by _yOffset, to screen space with the game camera, maps it
	/// to a local point in the canvas rect using the canvas's world camera, then converts that back
	/// to world space for assignment to Transform.position.
	/// </summary>
	public Vector3 UIWorldPosition(Vector3 _worldPosition, float _yOffset = 0f)
	{
		Vector3 vector = player.GameCamera.CameraComponent.WorldToScreenPoint(_worldPosition + Vector3.up * _yOffset);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(uiCanvasRectTransform, vector, uiCanvas.worldCamera, out var localPoint);
		return uiCanvasRectTransform.transform.TransformPoint(localPoint);
	}

	/// <summary>
	/// Static access through MasterManager's scene player: re-runs the interactable search, then
	/// hides the button and stops it following, and LateUpdate keeps its alpha at 0 afterward.
	/// </summary>
	public static void ResetButtonIndicator()
	{
		MasterManager.Scene.Player.SearchInteractables();
		MasterManager.Scene.Player.UIIndicators.InteractableIndicatorButtonCanvasGroup.alpha = 0f;
		MasterManager.Scene.Player.UIIndicators.InteractableIndicatorButtonFollowPosition = false;
	}

	[Serializable]
	public struct InteractableIndicatorIcon
	{
		public Image Icon;

		public Transform Transform;

		public Transform FollowPositionTrf;

		public bool FollowPosition;

		public bool Hidden;

		public Vector3 LastFollowPos;

		public float IndicatorYOffset;
	}
}
