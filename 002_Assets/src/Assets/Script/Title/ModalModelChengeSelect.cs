using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 機種変更(引き継ぎ)の選択。引き継ぎの画面はこのコードに無いので閉じるだけ
/// </summary>
public class ModalModelChengeSelect : ModalBase
{
	[SerializeField]
	private Button closeButton;

	public static void Open()
	{
		ModalModelChengeSelect modal = ModalBase.OpenOnce<ModalModelChengeSelect>("ModalModelChengeSelect");
		if (modal != null) {
			modal.closeButton.onClick.AddListener(modal.Close);
		}
	}
}
