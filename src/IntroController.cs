using DG.Tweening;
using UnityEngine;

/// <summary>
/// First skip input shows a skip prompt for 2 seconds; a second press inside that window fades out
/// and loads the game scene.
/// </summary>
public class IntroController : MonoBehaviour {

	#region Variables
	public SceneReference GameScene;
	public bool KillBlackScreen = true;
	public bool AutoHideLoadScreen = true;

	[Space]
	public bool HideCursor;

	bool skipCutscene;
	float timer;
	bool ignoreInputs;
	#endregion
	public void Start() {
		ignoreInputs = false;

		if (KillBlackScreen) {
			MasterManager.Menu.KillBlackScreen();
		}

		if (HideCursor) {
			MasterManager.InputManager.HideCursor = true;
		}
	}

	//---Intro sequence
	private void FixedUpdate() {
		if (!KillBlackScreen) {
			return;
		}

		// When the window runs out the prompt hides and the next press starts over.
		if (timer > 0f) {
			timer -= Time.unscaledDeltaTime;
		} else if (skipCutscene) {
			skipCutscene = false;
			MasterManager.InputManager.HideInfoButtons();
		}
	}
	public void Update() {
		if (!ignoreInputs && KillBlackScreen && ((MasterManager.InputManager.CancelButton || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Mouse1) || Input.GetKeyDown(KeyCode.Space) || MasterManager.InputManager.PauseButton))) {
			if (!skipCutscene) {
				MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Skip", InputManager.PlayerAction.Menu_Back_B));
				skipCutscene = true;
				timer = 2f;
			} else {
				MasterManager.InputManager.HideInfoButtons();
				// Inputs are ignored from now on so the fade and scene load start only once.
				ignoreInputs = true;

				MasterManager.Menu.FadeIn(1f, 0.01f, () => { End(); }, true, Ease.InOutQuad);
			}
		}
	}
	public void End() {
		MasterManager.LoadingScreen.LoadScene(GameScene, AutoHideLoadScreen);
	}
	public void FadeEnd() {
		MasterManager.InputManager.HideInfoButtons();
		MasterManager.Menu.Raycaster.enabled = false;
		MasterManager.Menu.UsingMenu = false;
		MasterManager.Menu.FadeIn(0.5f, 0.01f, () => { MasterManager.Menu.ToggleMenu(false); End(); }, true, Ease.InOutQuad);
	}
}
