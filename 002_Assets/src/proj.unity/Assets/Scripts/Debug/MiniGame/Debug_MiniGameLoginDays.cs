/*
 * Formats the slider value as a day label, e.g. 5 gives 5日目.
 */
using UnityEngine;
using UnityEngine.UI;

public class Debug_MiniGameLoginDays : Debug_MiniGameSliderTextLinker
{
	protected override string GetFormatedText(int value)
	{
		return string.Format("{0}日目", value);
	}
}
