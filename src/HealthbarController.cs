/*
 * Drives a health bar UI in which Value is the target fill. Each Update eases the front fill, an
 * optional delayed back fill and an edge marker toward that target. It also toggles the edge image
 * near empty or full and picks a heartbeat pulse speed and sound from the Value band. When
 * CanBeHurt is set, Update also starts or stops the player's low-health overlay and camera effect.
 */
using MireZo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HealthbarController : MonoBehaviour
{
	[Range(0f, 1f)]
	private float value;

	private float lerpedValue;

	private float lerpedFillBackValue;

	[Space]
	public bool Active;

	/// <summary>
	/// Seconds left before the back fill starts easing toward Value; it is set to 1 on each Value
	/// change and counted down in FixedUpdate.
	/// </summary>
	private float fillBackTimer;

	[Space]
	public bool UseBackFill;

	public bool InvertBackFill;

	[Space]
	public Image FillImage;

	public Image FillBackImage;

	private RectTransform EdgeRect;

	private Image EdgeImage;

	private Material edgeMat;

	[Space]
	public Vector2 StartEdgePos;

	public Vector2 EndEdgePos;

	public Vector2 offset;

	public bool HideWhenFilled;

	private Material edgeAnimMat;

	public Vector2 edgeMovementSpeed = new Vector2(0f, 0f);

	private Vector2 prevEdgeMovementSpeed = new Vector2(0f, 0f);

	public bool DoLerp = true;

	/// <summary>
	/// Makes the first Update snap lerpedValue to Value instead of easing.
	/// </summary>
	private bool firstTime = true;

	[Space]
	public bool HideWhenNotFilled = true;

	[Space]
	public AudioObject[] BeatSfxs;

	private int pulseState;

	public Transform PulseTrf;

	public bool doPulseAnimation;

	private AudioObject currentBeatSfx;

	private bool startBeatNextFrame;

	public Transform HitScaleTrf;

	public Image DamageOverlay;

	public Image HurtOverlay;

	private bool hurt;

	public bool CanBeHurt;

	[Space]
	public bool TransparencyAnimation;

	private Color clearWhite = new Color(1f, 1f, 1f, 0.35f);

	public int PulseState
	{
		get
		{
			return pulseState;
		}
		set
		{
			pulseState = value;
			UpdateBeatSpeed();
		}
	}

	public float Value
	{
		get
		{
			return value;
		}
		set
		{
			// Only a real change resets the back fill, to the old value or to the new one with
			// InvertBackFill. For example, going from 0.8 to 0.5 leaves the back fill at 0.8 for
			// about a second, then it slides to 0.5.
			if (this.value != value)
			{
				UpdateBackFill(InvertBackFill ? value : this.value);
			}
			this.value = value;
		}
	}

	private void UpdateBackFill(float _value)
	{
		if (UseBackFill)
		{
			fillBackTimer = 1f;
			lerpedFillBackValue = _value;
		}
	}

	private void Awake()
	{
		EdgeRect = GetComponent<RectTransform>();
		EdgeImage = GetComponent<Image>();
		edgeMat = EdgeImage.material;
		// The edge material is copied before its scroll speeds are set, so the shared material
		// keeps its own values.
		if (edgeMovementSpeed.magnitude > 0f)
		{
			if (edgeAnimMat == null)
			{
				edgeAnimMat = new Material(edgeMat);
			}
			edgeAnimMat.SetFloat("_speedX", edgeMovementSpeed.x);
			edgeAnimMat.SetFloat("_speedY", edgeMovementSpeed.y);
			EdgeImage.material = edgeAnimMat;
		}
		if (doPulseAnimation)
		{
			UpdateBeatSpeed();
		}
		if (TransparencyAnimation)
		{
			EdgeImage.DOColor(clearWhite, 0.5f).SetLoops(-1, LoopType.Yoyo);
		}
		lerpedValue = Value;
		lerpedFillBackValue = lerpedValue;
	}

	private void FixedUpdate()
	{
		if (UseBackFill && fillBackTimer > 0f)
		{
			fillBackTimer -= Time.deltaTime;
		}
	}

	private void Update()
	{
		if (!Active)
		{
			return;
		}
		if (CanBeHurt)
		{
			// The hurt flag makes this fire once per drop to 30 or below. Fear is applied only
			// while the boss health group's alpha is at most 0.1.
			if (MasterManager.Scene.Player.Health <= 30 && !hurt && MasterManager.Scene.Player.Health > 0)
			{
				hurt = true;
				if (MasterManager.Scene.Player.BossHealthCanvasGroup.alpha <= 0.1f)
				{
					MasterManager.Scene.Player.SetFear(15, true, true, true);
				}
				Color color = HurtOverlay.color;
				color.a = 0f;
				Color endValue = HurtOverlay.color;
				endValue.a = 0.2f;
				HurtOverlay.DOColor(endValue, 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic)
					.SetUpdate(isIndependentUpdate: true);
				float _hurtFX = 0f;
				// Raises the camera hurt weight from 0 to 1 over 0.5 s; the fixed id lets the
				// recovery branch kill it.
				DOTween.To(() => _hurtFX, delegate(float x)
				{
					_hurtFX = x;
				}, 1f, 0.5f).SetEase(Ease.Linear).OnUpdate(delegate
				{
					MasterManager.Scene.Player.GameCamera.HurtFX.weight = _hurtFX;
				})
					.SetId(12345696);
			}
			// Healing above 30 or dying fades the weight from 1 to 0, over 0.1 s when alive and
			// over 1 s on death.
			if ((MasterManager.Scene.Player.Health > 30 && hurt) || (MasterManager.Scene.Player.Health <= 0 && hurt))
			{
				float _hurtFX = 1f;
				DOTween.Kill(12345696);
				if (MasterManager.Scene.Player.Health > 0)
				{
					DOTween.To(() => _hurtFX, delegate(float x)
					{
						_hurtFX = x;
					}, 0f, 0.1f).SetEase(Ease.Linear).OnUpdate(delegate
					{
						MasterManager.Scene.Player.GameCamera.HurtFX.weight = _hurtFX;
					})
						.SetId(12345696);
				}
				else
				{
					DOTween.To(() => _hurtFX, delegate(float x)
					{
						_hurtFX = x;
					}, 0f, 1f).SetEase(Ease.Linear).OnUpdate(delegate
					{
						MasterManager.Scene.Player.GameCamera.HurtFX.weight = _hurtFX;
					})
						.SetId(12345696);
				}
				// The overlay loop is completed, then its alpha is forced to 0 so it ends
				// invisible.
				DOTween.Kill(HurtOverlay, complete: true);
				hurt = false;
				Color color2 = HurtOverlay.color;
				color2.a = 0f;
				HurtOverlay.color = color2;
			}
		}
		if (DoLerp && !firstTime)
		{
			MathTools.ExponentialLerp(ref lerpedValue, Value, 15f, true);
		}
		else
		{
			lerpedValue = Value;
		}
		if (UseBackFill && fillBackTimer <= 0f)
		{
			MathTools.ExponentialLerp(ref lerpedFillBackValue, Value, 15f, true);
		}
		// Reads edgeAnimMat, creating it here when Awake did not because the starting speed was zero.
		if (prevEdgeMovementSpeed != edgeMovementSpeed)
		{
			if (edgeAnimMat == null)
			{
				edgeAnimMat = new Material(edgeMat);
			}
			edgeAnimMat.SetFloat("_speedX", edgeMovementSpeed.x);
			edgeAnimMat.SetFloat("_speedY", edgeMovementSpeed.y);
			prevEdgeMovementSpeed = edgeMovementSpeed;
			EdgeImage.material = edgeAnimMat;
		}
		// These checks read fillAmount before this frame's value is written below, so the edge
		// lags by one frame. With neither flag set, the edge is left alone.
		if (HideWhenFilled && !HideWhenNotFilled)
		{
			if (!EdgeImage.enabled && FillImage.fillAmount < 0.995f)
			{
				EdgeImage.enabled = true;
			}
			if (EdgeImage.enabled && FillImage.fillAmount >= 0.995f)
			{
				EdgeImage.enabled = false;
			}
		}
		else if (!HideWhenFilled && HideWhenNotFilled)
		{
			if (!EdgeImage.enabled && FillImage.fillAmount > 0.005f)
			{
				EdgeImage.enabled = true;
			}
			if (EdgeImage.enabled && FillImage.fillAmount <= 0.005f)
			{
				EdgeImage.enabled = false;
			}
		}
		else if (HideWhenFilled && HideWhenNotFilled)
		{
			if (!EdgeImage.enabled && FillImage.fillAmount > 0.005f && FillImage.fillAmount < 0.995f)
			{
				EdgeImage.enabled = true;
			}
			if (EdgeImage.enabled && (FillImage.fillAmount <= 0.005f || FillImage.fillAmount >= 0.995f))
			{
				EdgeImage.enabled = false;
			}
		}
		FillImage.fillAmount = lerpedValue;
		if (UseBackFill)
		{
			FillBackImage.fillAmount = lerpedFillBackValue;
		}
		// The edge sits at the fill's fraction between StartEdgePos and EndEdgePos, plus offset; a
		// lerpedValue of 0.25 puts it a quarter of the way along.
		EdgeRect.anchoredPosition = Vector2.Lerp(StartEdgePos, EndEdgePos, lerpedValue) + offset;
		if (doPulseAnimation)
		{
			// The bands are: above 0.6 up to 1 gives state 1 at normal speed, above 0.3 gives
			// 1.5x, above 0 gives 2x, and 0 or below stops the pulse. A Value above 1 matches no
			// band.
			if (Value > 0.6f && (double)Value <= 1.0 && pulseState != 1)
			{
				pulseState = 1;
				UpdateBeatSpeed();
			}
			else if (Value > 0.3f && Value <= 0.6f && pulseState != 2)
			{
				pulseState = 2;
				UpdateBeatSpeed();
			}
			else if (Value > 0f && Value <= 0.3f && pulseState != 3)
			{
				pulseState = 3;
				UpdateBeatSpeed();
			}
			else if (Value <= 0f && pulseState != 4)
			{
				pulseState = 4;
				UpdateBeatSpeed();
			}
		}
		if (firstTime)
		{
			firstTime = false;
		}
	}

	public void SetInstantFillValue(float _value)
	{
		Value = _value;
		lerpedValue = _value;
		FillImage.fillAmount = _value;
	}

	/// <summary>
	/// timeScale speeds up the 1-second loop, so 2 gives a beat every half second. A beat sound
	/// plays at once and at each loop end.
	/// </summary>
	public void StartAnimation(float timeScale = 1f)
	{
		BeatSfx();
		PulseTrf.DOScale(0.95f, 1f).SetEase(Ease.OutElastic).SetLoops(-1, LoopType.Restart)
			.OnStepComplete(BeatSfx)
			.SetUpdate(isIndependentUpdate: true)
			.timeScale = timeScale;
	}

	public void HitAnimation()
	{
		// Completing and resetting first makes repeated hits restart from scale 1: up to 1.25 in
		// 0.2 s, then back in 0.4 s.
		DOTween.Kill(HitScaleTrf, complete: true);
		HitScaleTrf.localScale = Vector3.one;
		DOTween.Sequence().Append(HitScaleTrf.DOScale(1.25f, 0.2f)).Append(HitScaleTrf.DOScale(1f, 0.4f))
			.SetEase(Ease.OutCirc)
			.SetUpdate(isIndependentUpdate: true);
		Color color = DamageOverlay.color;
		color.a = 0f;
		Color endValue = DamageOverlay.color;
		endValue.a = 0.7f;
		DOTween.Kill(DamageOverlay, complete: true);
		DOTween.Sequence().Append(DamageOverlay.DOColor(endValue, 0.4f)).Append(DamageOverlay.DOColor(color, 1.5f))
			.SetEase(Ease.OutCirc)
			.SetUpdate(isIndependentUpdate: true);
	}

	public void EndAnimation()
	{
		DOTween.Kill(PulseTrf, complete: true);
		PulseTrf.localScale = Vector3.one;
	}

	public void BeatSfx()
	{
		// The beat is heard only while the in-game menu with MenuID 1 is open, the examine view
		// has faded out and no puzzle item is being selected.
		if (MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == 1 && MasterManager.Scene.Player.PlayerInventory.ExamineGroupFade.alpha <= 0f && !MasterManager.Scene.Player.PlayerInventory.SelectingPuzzleItem)
		{
			currentBeatSfx.PlayIgnoringPause(Vector3.zero);
		}
	}

	private void UpdateBeatSpeed()
	{
		switch (pulseState)
		{
		case 1:
			currentBeatSfx = BeatSfxs[0];
			EndAnimation();
			StartAnimation();
			break;
		case 2:
			currentBeatSfx = BeatSfxs[1];
			EndAnimation();
			StartAnimation(1.5f);
			break;
		case 3:
			currentBeatSfx = BeatSfxs[2];
			EndAnimation();
			StartAnimation(2f);
			break;
		case 4:
			EndAnimation();
			break;
		}
	}
}
