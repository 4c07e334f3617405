using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャの何枚目を表示しているかを示すボタン。押すとそのガチャへ移る
/// </summary>
public class GachaChangeButton : MonoBehaviour {
	private int index;

	public void Init(int index)
	{
		this.index = index;
		GetComponent<Button>().onClick.AddListener(TouchButton);
	}

	public void ChangeButton(bool isSelect)
	{
		GetComponent<Image>().color = isSelect ? Color.white : Color.grey;
	}

	public void TouchButton()
	{
		GachaUIList list = GetComponentInParent<GachaUIList>();
		list.ChangeGacha(index - list.index);
	}
}
