using System;
using UnityEngine;
using UnityEngine.UI;

// アイテムで上限が上がった: アイテムと 前 → 後 の数。閉じ終わったら closeAction
public class ModalItemRelease : ModalBase
{
	public Image itemImage;
	public Text nameText;
	public Text beforeText;
	public Text afterText;

	private Action closeAction;

	public static ModalItemRelease Open(int itemCategory, int before, int after, Action closeAction, GameObject other = null)
	{
		ModalItemRelease modal = ModalBase.Open<ModalItemRelease>("ModalItemRelease", other);
		modal.itemImage.sprite = ItemData.GetItemSprite(itemCategory);
		modal.nameText.text = ItemData.GetNameByCategory(itemCategory, 0);
		modal.beforeText.text = before.ToString();
		modal.afterText.text = after.ToString();
		modal.closeAction = closeAction;
		modal.closeSe = SoundManager.SE.BUTTON_OK;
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
