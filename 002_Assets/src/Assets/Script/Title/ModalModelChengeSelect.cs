using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 機種変更(引き継ぎ)の選択。
/// 渡す側: この端末のユーザーIDと引き継ぎパスワードを表示する
/// 受け取る側: 入力したIDとパスワードで引き継ぎ、タイトルへ戻る(次の開始で引き継いだIDに切り替わる)
/// </summary>
public class ModalModelChengeSelect : ModalBase
{
	[SerializeField]
	private Button closeButton;

	// 渡す側
	[SerializeField]
	private Text userIdText;
	[SerializeField]
	private Text passwordText;

	// 受け取る側
	[SerializeField]
	private InputField idInput;
	[SerializeField]
	private InputField passwordInput;
	[SerializeField]
	private Button decideButton;

	public static void Open()
	{
		ModalModelChengeSelect modal = ModalBase.OpenOnce<ModalModelChengeSelect>("ModalModelChengeSelect");
		if (modal != null) {
			modal.closeButton.onClick.AddListener(modal.Close);
			modal.userIdText.text = GlobalData.Get().user_id;
			modal.passwordText.text = GlobalData.Get().password;
		}
	}

	/// <summary>
	/// 決定: 入力したIDとパスワードを引き継ぎAPIへ送る
	/// </summary>
	public void TouchDecide()
	{
		if (string.IsNullOrEmpty(idInput.text) || string.IsNullOrEmpty(passwordInput.text)) {
			return;
		}
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("user_id", idInput.text);
		dic.Add("password", passwordInput.text);
		// 失敗(引き継ぎエラー)はAPIConnectorがメッセージを出す
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.USER_TAKEOVER), dic, SuccessTakeOver);
	}

	private void SuccessTakeOver(string str)
	{
		JSONObject j = new JSONObject(str);
		GlobalData gd = GlobalData.Get();

		// 今のユーザー(引き継ぎに失敗したらこちらに戻す)
		gd.takeover_pre_user_id = gd.user_id;
		gd.takeover_pre_uuid = gd.uuid;
		gd.takeover_pre_uuid_check = gd.uuid_check;

		// 引き継ぐユーザー
		gd.takeover_user_id = j.GetField("user_id").ToString().Replace("\"", string.Empty);
		gd.takeover_uuid = j.GetField("uuid").ToString().Replace("\"", string.Empty);
		gd.takeover_uuid_check = j.GetField("hash").ToString().Replace("\"", string.Empty);
		gd.TakeOverSave();

		// タイトルの次の開始で UserData._CheckUserData が切り替える
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
	}
}
