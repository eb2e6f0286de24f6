/*
 * Shows the controls layout for the current language and keeps the two localized sensitivity
 * sliders in step with the input manager's camera sensitivity. A language other than the two
 * listed shows neither layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsMenuController : MonoBehaviour {
    public GameObject EnglishControls;
    public GameObject SpanishControls;

    public Slider EnglishSensitivitySlider;
    public Slider SpanishSensitivitySlider;

    private void Start() {
        EnglishControls.SetActive(MasterManager.LocalizationManager.CurrentLanguage == LocalizationManager.Language.English);
        SpanishControls.SetActive(MasterManager.LocalizationManager.CurrentLanguage == LocalizationManager.Language.SpanishSpain);

        // The sliders show half the sensitivity, so a sensitivity of 3 reads as 1.5.
        EnglishSensitivitySlider.value = MasterManager.InputManager.CameraSensitivity/2f;
        SpanishSensitivitySlider.value = MasterManager.InputManager.CameraSensitivity / 2f;
        EnglishSensitivitySlider.onValueChanged.AddListener(UpdateSlidersValue);
        SpanishSensitivitySlider.onValueChanged.AddListener(UpdateSlidersValue);
    }

    private void UpdateSlidersValue(float _value) {
        // Setting the other slider re-enters this listener once. The values already match by then,
        // so Slider's unchanged-value check ends the loop.
        EnglishSensitivitySlider.value = _value;
        SpanishSensitivitySlider.value = _value;

        // Doubles the slider value, undoing the halving done in Start.
        MasterManager.InputManager.CameraSensitivity = _value * 2f;
    }
}
