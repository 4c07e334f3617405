/*
 * Waits until the asset manager is ready, then builds one cell per login bonus day under the list
 * view, stamps the days already received and plays today's stamp animation once the fade is over.
 * It then moves the saved lap and day counters on to the next day and saves them. A static wait
 * flag is set when the scene starts and cleared only after that save, and touch handling does
 * nothing while it is set. TouchView opens a display-only reward modal for the lap and day that
 * were read before the counters were advanced.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LoginBonusScene : MonoBehaviour {
	public Transform listView;			// リストビュー.
	public int lineNum = 5;				// 1行の表示数.
	private List<LoginBonusCell> cells = new List<LoginBonusCell>();

	private int today_lap;				// ボーナスの周回数.
	private int today_day;				// ボーナスの日数.

	/// <summary>
	/// Static, so other code can read it through GetIsWait without an instance.
	/// </summary>
	private static bool mIsWait;

	public static bool GetIsWait()
	{
		return mIsWait;
	}

	// ログインボーナスの起動.
	private IEnumerator Start ()
	{
		mIsWait = true;
		// Checks once per frame; the cells below load a prefab, so building starts only after the
		// assets are ready.
		while ( !AssetManager.instance.isReady ) {
			yield return null;
		}

		LoginBonusInitialize();

		if( GlobalData.Get().gaObj != null )
		{
			GlobalData.Get().gaObj.LogEvent ( "Login", "GetDailyBonus", "", 1 );
		}
		BindingMetaps.sendEvent("GetDailyBonus", "n", 1);
	}

	// ログインボーナスの初期化.
	private void LoginBonusInitialize() {
		var loginBonusNumber = GlobalData.Get().LOGIN_BONUS_NUMBER; // ボーナス分の総数.
		var loginBonusLap = GlobalData.Get().login_bonus_lap;	// ボーナスの周回数.

		for (int i = 0; i < loginBonusNumber; ++i) {
			var obj = Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad ("Prefabs/Common/LoginBonusCell"));
			var rectTrans = obj.transform;
			rectTrans.SetParent(listView);
			rectTrans.localScale = Vector3.one;
			var data = rectTrans.GetComponent<LoginBonusCell>();
			// ログインボーナスデータの設定.
			data.SetData(loginBonusLap, i);
			// 受取日数を表示.
			data.numText.text = GameStrings.GetInstance().GetString("LOGIN_BONUS_DAYS_FORMAT", i + 1);
			cells.Add(data);

			// Picks the last cell of each row: with lineNum 5, that is i = 4, 9, 14 and so on.
			// Those cells are scaled up and given the under image.
			if (i % lineNum == lineNum - 1) {
				rectTrans.localScale = Vector3.one * 1.2f;
				data.SetUnderImage(true);
			}
		}
		// リストビューの間隔を一行ごとに開ける.
		var size = listView.GetComponent<RectTransform>().sizeDelta;
		// The division is integer division, so FloorToInt sees a whole number. For example, with
		// 12 bonuses and lineNum 5, 12 / 5 = 2 gives 340 + 50 = 390. The remainder of 2 then adds
		// one more 170-high row, for 560.
		size.y = Mathf.FloorToInt(170 * (loginBonusNumber / lineNum)) + 50;
		if ((loginBonusNumber % lineNum) > 0) {
			size.y += 170;
		}
		listView.GetComponent<RectTransform>().sizeDelta = size;
		UpdateLoginBonusStamp();
	}

	// ログインボーナススタンプの更新（モーダルのアニメ開始）.
	private void UpdateLoginBonusStamp() {

		var tmpLap = GlobalData.Get().login_bonus_lap;

		var tmpDay = GlobalData.Get().login_bonus_date_id;
		Debug.Log("lap : " + tmpLap + "   day : " + tmpDay);

		today_lap = tmpLap;
		today_day = tmpDay;

		// ログイン分のスタンプを表示状態.
		for (int i = 0; i < tmpDay; ++i) {
			cells[i].stamp.SetActive(true);
		}

		// モーダルを開かずにスタンプアニメのみ再生.
		StartCoroutine(Wait(() => {
			// Runs after the fade and a one-second delay, which is later than the save further
			// down.
			cells[tmpDay].StampAnimation();
		}, 1.0f));

		// ６行目以降の見切れ防止のためにリストビューを一行ごとにずらす.
		if (tmpDay >= lineNum) {
			var pos = listView.GetComponent<RectTransform>().anchoredPosition;
			// For example, tmpDay 7 with lineNum 5 gives 7 / 5 = 1, which shifts the list by one
			// 170-high row.
			pos.y = 170 * Mathf.FloorToInt(tmpDay / lineNum);
			listView.GetComponent<RectTransform>().anchoredPosition = pos;
		}

		// 全ての報酬を受取った場合.
		if (GlobalData.Get().LOGIN_BONUS_NUMBER == tmpDay + 1) {
			GlobalData.Get().login_bonus_lap++;
			GlobalData.Get().login_bonus_date_id = 0;
			
			var maxLap = GlobalData.Get().LOGIN_BONUS_RAP_MAX;
			if (GlobalData.Get().login_bonus_lap >= maxLap) {
				GlobalData.Get().login_bonus_lap = maxLap - 1;
			}
		} else {
			GlobalData.Get().login_bonus_date_id = tmpDay + 1;
		}
		GlobalData.Get().GameDataSave();
		mIsWait = false;
	}

	// 指定時間まで待つ.
	private IEnumerator Wait(System.Action action, float waitTime) {
		// Waits while the fade image is active, so the delay counts from when the screen becomes
		// visible.
		while (FadeManager.Instance.fadeImage.activeSelf) {
			yield return null;
		}
		yield return new WaitForSeconds(waitTime);
		action();
	}

	// タッチでボーナス内容を表示.
	public void TouchView() {
		if (mIsWait) {
			return;
		}

		var data = LoginBonusData.Get(today_lap, today_day);
		// Categories below 1000 pass effect_id as an item kind and check the open flag at
		// effect_value - 1. Other categories pass the category itself. In both cases the negated
		// open flag is passed to the modal.
		if (data.item_category < 1000) {
			ModalBonusGet.OpenDispOnly(ModalBonusGet.Kind.Login, (ItemData.Kind)data.effect_id, data.effect_value, !GlobalData.Get().UnitOpenFlag(data.effect_value - 1, data.effect_id), null);	// Modalを表示.
		}
		else {
			ModalBonusGet.OpenDispOnly(ModalBonusGet.Kind.Login, data.item_category, data.effect_value, !GlobalData.Get().UnitOpenFlagByItemCategory(data.effect_value, data.item_category), null);	// Modalを表示.
		}
		SingletonMonoBehaviour<SoundManager>.Instance.playVoice(SoundManager.VOICE.LOGIN_BONUS);
	}

}
