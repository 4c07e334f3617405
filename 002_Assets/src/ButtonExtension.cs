/*
 * Sets a button's interactable flag and recolours its child images and texts to match. Images take
 * the normal or disabled colour; texts are multiplied by the disabled colour when disabled and
 * divided by it when enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buttonのイベント付与時、同時に色を制御をしたい時のExtension
/// </summary>
public static class ButtonExtension
{

	/// <summary>
	/// Activeに沿って、明るさを変更します。
	/// Inspectorで指定した値の情報は、この関数を呼ぶと失われます。
	/// </summary>
	/// <param name="b">Button</param>
	/// <param name="onoff">有効無効（true:有効, false:無効</param>
	public static void SetInteractiveWithColor(this Button b, bool onoff)
	{
		Color aNextColor = default(Color);
		if (onoff)
		{
			aNextColor = b.colors.normalColor;
		}
		else
		{
			aNextColor = b.colors.disabledColor;
		}

		var imgs = b.GetComponentsInChildren<Image>();
		for (int i = imgs.Length - 1; i >= 0; i--)
		{
			imgs[i].color = aNextColor;
		}

		var texts = b.GetComponentsInChildren<Text>();
		for (int i = texts.Length - 1; i >= 0; i--)
		{
			var c = texts[i].color;
			if (onoff)
			{
				// 有効時は disabledColor で割ることで明るくしています
				aNextColor = b.colors.disabledColor;
				// Reverses the multiply in the disabled branch: with a disabled channel of 0.5,
				// disabling turns a text channel of 0.8 into 0.4, and enabling turns it back into
				// 0.8.
				texts[i].color = new Color(c.r / aNextColor.r, c.g / aNextColor.g, c.b / aNextColor.b);
			}
			else
			{
				texts[i].color = c * aNextColor;
			}
		}
		b.interactable = onoff;
	}
}
