/*
 * Keeps Time.timeScale, a slider and a text field showing the same speed; Start resets all three
 * to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildCharacterPlaybackSpeedPanel : MonoBehaviour
{
	public Slider speedSlider;
	public InputField inputField;

	public void Start() 
	{
		speedSlider.value = 1.0f;
		inputField.text = "1.0";
		Time.timeScale = 1f;
	}

	public void SetTimeScale(float timeScale) 
	{
		// Typed values are limited to the slider's range, e.g. 5 becomes 2 on a 0-to-2 slider.
		timeScale = Mathf.Clamp(timeScale, speedSlider.minValue, speedSlider.maxValue);

        Time.timeScale = timeScale;
        if(speedSlider.value != timeScale)
        {
            speedSlider.value = timeScale;
        }

        if(inputField.text != timeScale.ToString())
        {
            inputField.text = timeScale.ToString();
        }
	}

    public void SetTimeScale(string timeScaleText)
    {
        // float.Parse throws on non-numeric text and reads it with the current culture's number
        // format.
        float timeScale = float.Parse(timeScaleText);
        SetTimeScale(timeScale);
    }
}
