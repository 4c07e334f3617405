using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 持っているキャラが重なった時のモーダル
/// </summary>
public class ModalCharaOverlap : ModalBase
{
	public Text messageText;
	[SerializeField]
	private Button closeButton;

	private Action closeAction;

	/// <param name="isLevelUp">重なって限界突破レベルが上がったか</param>
	/// <param name="closeAction">閉じ終わった時</param>
	public static ModalCharaOverlap Open(int unitId, int kind, bool isLevelUp, Action closeAction = null, GameObject other = null)
	{
		ModalCharaOverlap modal = ModalBase.Open<ModalCharaOverlap>("ModalCharaOverlap", other);
		UnitData unit = GlobalData.Get().GetUnitData(unitId, kind);
		modal.messageText.text = isLevelUp
			? string.Format("{0}が重なりました！\n限界突破Lv.{1}", unit.name, unit.getExceedLevel())
			: string.Format("{0}が重なりました！\nこれ以上限界突破できません", unit.name);
		modal.closeAction = closeAction;
		modal.closeButton.onClick.AddListener(modal.Close);
		return modal;
	}

	protected override void FinishCloseAnimation()
	{
		base.FinishCloseAnimation();
		if (closeAction != null) {
			closeAction();
		}
	}
}
