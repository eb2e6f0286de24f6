/*
 * Slider option whose control moves in steps from 0 to 20. Each step is mapped linearly onto the
 * range SliderValues.x to SliderValues.y before the value is reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSliderParameter : MenuOptionParameter
{
	[Space]
	public Slider Slider;
	public Vector2 SliderValues;
	public void SetFakeValue (float _value)
	{
		// Maps a real value back to steps, the inverse of the x..y map in UpdateSlidersValue.
		float val = Mathf.Lerp(0, 20, Mathf.InverseLerp(SliderValues.x, SliderValues.y, _value));
		Slider.SetValueWithoutNotify(val);
		UpdateSlidersValue(val);
	}

	private void Start ()
	{
		Slider.onValueChanged.AddListener(UpdateSlidersValue);
	}

	void UpdateSlidersValue (float _value)
	{
		Slider.value = _value;
		// For example, with a range of 0 to 1, step 10 gives 0.5, reported as "0.5 3" for
		// parameter 3.
		float value = Mathf.Lerp(SliderValues.x, SliderValues.y, _value / 20f);
		OnValueChanged?.Invoke(value.ToString() + " " + ParameterID.ToString());
		MasterManager.Menu.ValueChanged = true;
        }

        public void ChangeSliderValue(bool _right)
	{
		// Truncates the value to a whole step and moves one step within the slider's limits; a
		// changed value fires onValueChanged, which reaches UpdateSlidersValue.
		int value = (int)Slider.value;
		if (_right)
		{
			if (value < Slider.maxValue)
				++value;

			Slider.value = value;
		}
		else
		{
			if (value > Slider.minValue)
				--value;
			Slider.value = value;
		}
	}
}
