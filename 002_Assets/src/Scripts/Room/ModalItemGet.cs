using UnityEngine;
using UnityEngine.UI;

// アイテムをもらった: タイトル・メッセージとアイテムの絵と数
public class ModalItemGet : ModalBase
{
	public Text titleText;
	public Text messageText;
	public Image itemImage;
	public Text amountText;

	public static ModalItemGet Open(string title, string message, int itemType, int amount, GameObject other = null)
	{
		ModalItemGet modal = ModalBase.Open<ModalItemGet>("ModalItemGet", other);
		modal.titleText.text = title;
		modal.messageText.text = message;
		modal.itemImage.sprite = ItemData.GetItemSprite(itemType);
		modal.amountText.text = "×" + amount.ToString("#,0");
		modal.closeSe = SoundManager.SE.BUTTON_OK;
		return modal;
	}
}
