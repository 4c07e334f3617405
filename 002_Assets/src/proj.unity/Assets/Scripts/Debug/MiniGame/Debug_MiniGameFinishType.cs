/*
 * Labels slider values 1 to 6 with six fixed names; any other value, including 0, gives an empty
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Debug_MiniGameFinishType : Debug_MiniGameSliderTextLinker
{
	protected override string GetFormatedText(int value)
	{
		switch (value)
		{
			case 1:	return "おそ松";
			case 2:	return "カラ松";
			case 3:	return "チョロ松";
			case 4:	return "一松";
			case 5:	return "十四松";
			case 6:	return "トド松";
		}
		return string.Empty;
	}
}
