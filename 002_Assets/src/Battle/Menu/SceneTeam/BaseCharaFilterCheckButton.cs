using System;
using UnityEngine;
using UnityEngine.UI;

// キャラの絞り込み・並び替えのチェックボタン (押すとチェックが切り替わる)
public class BaseCharaFilterCheckButton : MonoBehaviour
{
	public Image CheckImage;
	public Action<GameObject> onClicked;

	private bool isChecked;

	public bool IsChecked()
	{
		return this.isChecked;
	}

	public void SetIsChecked(bool isChecked)
	{
		this.isChecked = isChecked;
		this.CheckImage.gameObject.SetActive(isChecked);
	}

	public void OnClick()
	{
		this.SetIsChecked(!this.isChecked);
		if (this.onClicked != null)
		{
			this.onClicked(this.gameObject);
		}
	}
}
