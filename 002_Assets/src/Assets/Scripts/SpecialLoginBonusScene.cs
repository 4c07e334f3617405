using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 特別ログインボーナス（通常のログインボーナスの後に表示）.
public class SpecialLoginBonusScene : MonoBehaviour {
	public Transform listView;			// リストビュー.
	private List<SpecialLoginBonusCell> cells = new List<SpecialLoginBonusCell>();

	private int logbo_id;				// 特別ボーナスのID.
	private int today_step;				// ボーナスの日数（1から）.

	private bool mIsWait = true;

	// 特別ログインボーナスの起動.
	private IEnumerator Start ()
	{
		while ( !AssetManager.instance.isReady ) {
			yield return null;
		}

		SpecialLoginBonusInitialize();
	}

	// 特別ログインボーナスの初期化.
	private void SpecialLoginBonusInitialize() {
		logbo_id = int.Parse(GlobalData.Get().special_login_bonus_logbo_id);
		var maxStep = GlobalData.Get().special_login_bonus_max_step;	// ボーナス分の総数.

		for (int i = 0; i < maxStep; ++i) {
			var obj = Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad ("Prefabs/Common/SpecialLoginBonusCell"));
			var rectTrans = obj.transform;
			rectTrans.SetParent(listView);
			rectTrans.localScale = Vector3.one;
			var data = rectTrans.GetComponent<SpecialLoginBonusCell>();
			// 特別ログインボーナスデータの設定（マスターの日数は1から）.
			data.SetData(logbo_id, i + 1);
			// 最終日の報酬は下地を変える.
			data.SetUnderImage(i == maxStep - 1);
			cells.Add(data);
		}
		UpdateSpecialLoginBonusStamp();
	}

	// 特別ログインボーナススタンプの更新.
	private void UpdateSpecialLoginBonusStamp() {
		today_step = GlobalData.Get().special_login_bonus_step;
		Debug.Log("logbo_id : " + logbo_id + "   step : " + today_step);

		// 前日までのスタンプを表示状態.
		for (int i = 0; i < today_step - 1; ++i) {
			cells[i].stamp.SetActive(true);
		}

		// 今日のスタンプアニメを再生.
		StartCoroutine(StampToday());
		mIsWait = false;
	}

	// フェードが明けてから今日のスタンプを押す.
	private IEnumerator StampToday() {
		while (FadeManager.Instance.fadeImage.activeSelf) {
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		cells[today_step - 1].StampAnimation();
	}

	// タッチで今日のボーナス内容を表示.
	public void TouchView() {
		if (mIsWait) {
			return;
		}

		var data = SpecialLoginBonusData.Get(logbo_id, today_step);
		int num = (data.item_category < (int)ItemData.ItemCategory.NormalUnit) ? data.amount : 0;	// ユニットは種別から.
		ModalBonusGet.OpenDispOnly(ModalBonusGet.Kind.SpecialLogin, data.item_category, num, !GlobalData.Get().UnitOpenFlagByItemCategory(num, data.item_category), null);	// Modalを表示.
		SingletonMonoBehaviour<SoundManager>.Instance.playVoice(SoundManager.VOICE.LOGIN_BONUS);
	}

}
