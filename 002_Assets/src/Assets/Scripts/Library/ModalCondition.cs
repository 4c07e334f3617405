using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ロックされているものの開放条件を見せるモーダル
/// </summary>
public class ModalCondition : ModalBase
{
	public Text titleText;
	public Text conditionText;

	public static ModalCondition Open(string title, string condition, GameObject other = null)
	{
		ModalCondition modal = ModalBase.Open<ModalCondition>("ModalCondition", other);
		modal.titleText.text = title;
		modal.conditionText.text = condition;
		return modal;
	}
}
