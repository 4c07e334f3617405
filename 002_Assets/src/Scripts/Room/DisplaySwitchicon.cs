using System;
using UnityEngine;
using UnityEngine.EventSystems;

// キャラクター表示切替ボタン: 押すたびに一覧のセルの詳細表示を切り替える
public class DisplaySwitchicon : MonoBehaviour, IPointerClickHandler
{
	public bool isOn;
	public event Action<bool> onSwitch;

	public void OnPointerClick(PointerEventData eventData)
	{
		isOn = !isOn;
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
		if (onSwitch != null) {
			onSwitch(isOn);
		}
	}
}
