/*
 * Formats the slider value with the 拠点 prefix, e.g. 3 gives 拠点3.
 */
using UnityEngine;
using UnityEngine.UI;

public class Debug_MiniGameBaseType : Debug_MiniGameSliderTextLinker
{
	protected override string GetFormatedText(int value)
	{
		return string.Format("拠点{0}", value);
	}
}
