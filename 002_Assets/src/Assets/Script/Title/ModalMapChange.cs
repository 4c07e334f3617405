using UnityEngine;

/// <summary>
/// タイトルの読み込み後、次のシーンへ移る間のモーダル。開催中のイベントがあれば知らせる
/// ログインボーナスがあればログインボーナス(その後はLoginBonusScene側でMapへ)、無ければMapへ
/// </summary>
public class ModalMapChange : ModalBase
{
	public GameObject eventObject;

	private string nextScene;

	/// <param name="events">イベントチェックの結果 ({"open_events":"1,2"} 無ければ "nodata" か空)</param>
	public static void Open(string events, bool loginBonusFlag)
	{
		ModalMapChange modal = ModalBase.Open<ModalMapChange>("ModalMapChange");
		modal.eventObject.SetActive(events != string.Empty && !new JSONObject(events).GetField("open_events").ToString().Contains("nodata"));
		modal.nextScene = loginBonusFlag ? "LoginBonus" : "Map";
	}

	public override void FinishOpenAnimation()
	{
		SceneTransition.Instance.LoadLevel(nextScene);
	}
}
