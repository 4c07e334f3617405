/*
 * Keeps a Text in step with a Slider. OnValueChanged truncates the value to int and writes the
 * result of GetFormatedText, which subclasses override; Start shows the slider's starting value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Debug_MiniGameSliderTextLinker : MonoBehaviour
{
	[SerializeField]
	protected Slider slider_;

	[SerializeField]
	protected Text text_;

	public void OnValueChanged(float value)
	{
		if (null == text_)
		{
			return;
		}

		text_.text = GetFormatedText((int)value);
	}

	protected virtual string GetFormatedText(int value)
	{
		return string.Empty;
	}

	// MonoBehaviour Method --------------------------------------------------

	void Start()
	{
		if (null == slider_)
		{
			return;
		}
		OnValueChanged(slider_.value);
	}

}
