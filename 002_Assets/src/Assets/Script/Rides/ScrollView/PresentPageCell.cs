using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  プレゼント全てモーダルのページセレクタ.
/// </summary>
public class PresentPageCell : MonoBehaviour
{
	/// <summary>
	/// 表示番号
	/// </summary>
	[SerializeField]
	Text text_number_ = null;
	private int number_ = -1;

	/// <summary>
	/// ボタンを押した時に実行
	/// </summary>
	public Action<int> OnClickedButtonCallback;


	/// <summary>
	/// 番号を設定
	/// </summary>
	/// <param name="num">押したページの番号</param>
	public void SetPageNumber(int num)
	{
		number_ = num;
		if(null != text_number_)
		{
			text_number_.text = num.ToString();
		}
	}

	/// <summary>
	/// ボタンが押された
	/// </summary>
	public void OnClickButton()
	{
		if (null != OnClickedButtonCallback)
		{
			OnClickedButtonCallback(number_);
		}
	}
}
