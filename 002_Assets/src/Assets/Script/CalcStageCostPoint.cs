/*
 * Regenerates the player's stage cost points by one point per fixed interval, working from a start
 * time stored in GlobalData rather than from frame counts, and shows the state on the Map scene. A
 * single instance survives scene changes. Its Update runs Init once to apply points earned while
 * away. On each later frame, CalcPoint adds whole elapsed intervals through AddStageCostPoint and
 * recomputes the time to full recovery. On Map the remaining time is drawn in a display mode that
 * a button toggles, and an unlimited-points period replaces it with its own countdown. Local push
 * notifications for the recovery time are registered on pause or quit and removed on resume or
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using Standard;
using UnityEngine.Events;

public class CalcStageCostPoint : SingletonMonoBehaviour<CalcStageCostPoint> {

	//ゲームオブジェクトの名前
	private const string OBJECT_NAME_HEALPOINT = "TextStageCostPoint";
	/// <summary>
	/// GameObject.Find matches these names among active scene objects only, so each object must be
	/// active when it is first looked up.
	/// </summary>
	private const string OBJECT_NAME_HEALTIME  = "TextStageCostPointHealTime";
	private const string OBJECT_NAME_BUTTON	   = "HpStatus";
	private const string OBJECT_NAME_INFINITSCPTIME = "InfiniteStageCoistPointTime";

	private GameObject mHealPointObject = null;   //現在のポイントを表示しているオブジェクト.
	private GameObject mHealTimeObject  = null;	//次の回復時間を表示しているオブジェクト
	private Text mHealTimeText		  	= null;	//次の回復時間のテキスト
	private GameObject mHealIndicationButton = null;	//ボタンで次回復自動切り替えを表示しているオブジェクト
	private GameObject mInfinitSCPTimeObject = null;			//無限スコアポイントの残り時間オブジェクト

	/// <summary>
	/// Starts as Once. It switches to Infinite whenever GlobalData's unlimited flag is seen, and
	/// back to Once when that period runs out.
	/// </summary>
	private HealIndicationMode mHealIndicationMode = HealIndicationMode.Once;	//回復系の表示モード

	enum HealIndicationMode
	{
		Once,	//1回復分.
		All,	//全回復分.
		None,	//非表示.
		/// <summary>
		/// UpdateHealTime draws nothing in None mode.
		/// </summary>
		Infinite,	//無限回復.
	}

	//時間計算系の変数.
	private bool startCalc = false;							//時間の計算をしているか.
	/// <summary>
	/// 180 seconds, three minutes per recovered point.
	/// </summary>
	private float  healInterval =  1 * 60 * 3;	//回復に掛かる時間(単位：秒)
	/// <summary>
	/// Seconds until the count reaches its maximum. CalcPoint recomputes it every calculating
	/// frame, and the push notification delay uses it.
	/// </summary>
	private float untileHealTime = 0;						//全回復までの時間.
	/// <summary>
	/// The value last drawn in All mode, compared to skip redundant text updates; Once mode
	/// overwrites it every frame.
	/// </summary>
	private float drawUntileHealTime = 0;					//次の回復時間表示用.
	private float drawUntileInfiniteTime = 0;				//無限スコアポイントの残り時間表示用

	/// <summary>
	/// ポイント回復までの残り時間や次回回復までの残り時間表示用のゲームオブジェクトを取得する.
	/// </summary>
	/// <returns>ポイント回復までの残り時間や次回回復までの残り時間表示用のゲームオブジェクト.</returns>
	public GameObject GetHealTimeObject()
	{
		// A destroyed object compares equal to null in Unity, so after a scene change this cache
		// is refilled by a fresh search.
		if (mHealTimeObject == null)
		{
			mHealTimeObject = GameObject.Find(OBJECT_NAME_HEALTIME);
		}
		return mHealTimeObject;
	}

	/// <summary>
	/// ポイント回復までの残り時間や次回回復までの残り時間表示用のテキストを取得する.
	/// </summary>
	/// <returns>ポイント回復までの残り時間や次回回復までの残り時間表示用のテキスト.</returns>
	public Text GetHealTimeText()
	{
		if(mHealTimeText == null)
		{
			GameObject obj = GetHealTimeObject();
			if(obj != null)
			{
				mHealTimeText = obj.GetComponent<Text>();
			}
		}
		return mHealTimeText;
	}

	/// <summary>
	/// 現在のポイントと最大ポイントを表示している楕円形のゲームオブジェクトを取得する.
	/// </summary>
	/// <returns>現在のポイントと最大ポイントを表示している楕円形のゲームオブジェクト.</returns>
	public GameObject GetHealPointObject()
	{
		if(mHealPointObject == null)
		{
			mHealPointObject = GameObject.Find(OBJECT_NAME_HEALPOINT);
		}
		return mHealPointObject;
	}

	/// <summary>
	/// スコアポイント回復表示制御用ボタンのゲームオブジェクトを取得する.
	/// </summary>
	/// <returns>スコアポイント回復表示制御用ボタンのゲームオブジェクト</returns>
	public GameObject GetHealIndicationButton()
	{
		if(mHealIndicationButton == null)
		{
			mHealIndicationButton = GameObject.Find(OBJECT_NAME_BUTTON);
		}
		return mHealIndicationButton;
	}

	/// <summary>
	/// 無限スコアポイントの残り時間ゲームオブジェクトを取得する.
	/// </summary>
	/// <returns>無限スコアポイントの残り時間ゲームオブジェクト</returns>
	public GameObject GetInfiniteSCPTimeObject()
	{
		if(mInfinitSCPTimeObject == null)
		{
			mInfinitSCPTimeObject = GameObject.Find(OBJECT_NAME_INFINITSCPTIME);
		}
		return mInfinitSCPTimeObject;
	}

	/// <summary>
	/// スコアポイント回復表示制御用のタッチイベント設定.
	/// </summary>
	public void SetHealModeTouchEvent()
	{
		// Unlimited mode gets no toggle button, so the mode is set before the button check below.
		if(GlobalData.Get().infinite_scp_time_flg)
		{
			mHealIndicationMode = HealIndicationMode.Infinite;
		}

		GameObject obj = GetHealIndicationButton();
		if(obj != null && mHealIndicationMode != HealIndicationMode.Infinite)
		{
			Button button = obj.GetComponent<Button>();
			// The Button and listener are added only when the object has no Button yet, so
			// repeated calls do not stack listeners; a Button already present gets no listener
			// from here.
			if(button == null)
			{
				button = obj.AddComponent<Button>();
				obj.AddComponent<PushEffectButton>();
				button.onClick.AddListener( OnTouchHealModeIndication );
			}
		}
	}

	void Awake()
	{
		//シーンが切り替わってもデストロイしない処理.
		if(this != CalcStageCostPoint.Instance)
		{
			// Any copy that is not the reported Instance destroys itself, so only one copy keeps
			// calculating.
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);

		//スコアポイントが回復するタイミングでのローカルプッシュを削除.
		Util.DeregistLocalPushAll();
	}

	// Update is called once per frame
	void Update ()
	{
		// Display work happens only on the Map scene; elsewhere the point calculation still runs
		// but no text is touched.
		bool canHealIndication = (SceneManager.GetActiveScene().name == "Map");

		if(canHealIndication)
		{
			//回復モードが無限以外だったら.
			if(mHealIndicationMode != HealIndicationMode.Infinite)
			{
				GameObject infiniteObj = GetInfiniteSCPTimeObject();
				if(infiniteObj != null && infiniteObj.gameObject.activeSelf)
				{
					infiniteObj.gameObject.SetActive(false);
				}

				if(GlobalData.Get().infinite_scp_time_flg)
				{
					mHealIndicationMode = HealIndicationMode.Infinite;
				}
				//ポイントが最大値の場合は、未表示にして処理を抜ける.
				if(CheckPointMax())
				{
					if(canHealIndication)
					{
						Text text = GetHealTimeText();
						if(text != null)
						{
							if(text.enabled)
							{
								text.enabled = false;
							}
						}
					}
					// At the maximum no recovery is pending, so the frame ends here without
					// running Init or CalcPoint.
					return;
				}
			}
			//回復モードが無限 -> 回復時間テキストを非表示
			else
			{
				// During an unlimited period the next-recovery text is hidden;
				// UpdateInfiniteScpTimeView shows its own countdown instead.
				Text text = GetHealTimeText();
				if(text != null)
				{
					if(text.enabled)
					{
						text.enabled = false;
					}
				}
			}
		}


		//計算を開始していない場合は初期化へ.
		if(!startCalc)
		{
			// Init runs on the first calculating frame only, and that frame skips CalcPoint.
			Init();
			return;
		}

		//ポイントの計算処理.
		CalcPoint();

		if(canHealIndication)
		{
			//次回復時間の表示処理.
			UpdateHealTime();
		}
	}

	/// <summary>
	/// ポイント回復計算処理の初期化.
	/// </summary>
	public void Init()
	{
		startCalc = true;

		//回復を開始した時間と現在（今）の時間の差を使い、回復処理を行う.
		TimeSpan time_span = GlobalData.Get().NowDateTime.Subtract(GlobalData.Get().stage_cost_point_time);

		// TimeSpan ticks are 100 ns, so 10,000,000 ticks make a second; fractions are truncated.
		long spanSecond = TicksToSecond(time_span.Ticks); 	//今と始めた時間の差(単位：秒)

		// 経過時間から回復分を計算
		int calc_num =Mathf.FloorToInt(spanSecond / healInterval);
		if(calc_num <= 0)
		{
			// Nothing to recover yet, but the point text still needs its first value.
			SetText ();		//テキスト表示用に処理をしとく。
		}
		else
		{
			AddStageCostPoint(calc_num);
		}
	}

	/// <summary>
	/// ステージスコアポイントを引数分回復.
	/// GlobalDataなどに保存しているスコアポイントを操作する場合は、必ずこの関数を呼ぶこと.
	/// </summary>
	/// <param name="_addPont">回復量.</param>
	/// <returns>回復に成功したか、失敗したか.</returns>
	public bool AddStageCostPoint(int _addPont)
	{
		Debug.Log (" AddStageCostPoint : " + _addPont);

		int total_point = GlobalData.Get().stage_cost_point;	//全体回復量の計算用.

		// 回復後にマイナスになる場合は失敗
		if (total_point + _addPont < 0)
		{
			// Negative amounts spend points; spending more than the current count is rejected and
			// nothing is saved.
			return false;
		}

		total_point += _addPont;

		if (total_point > GlobalData.Get().max_stage_cost_point)
		{
			//最大値を超えている分は計算しない.
			GlobalData.Get().stage_cost_point		= GlobalData.Get().max_stage_cost_point;
			// At the cap the interval timer restarts from now, and leftover time is discarded.
			GlobalData.Get().stage_cost_point_time	= GlobalData.Get().NowDateTime;
		}
		else
		{
			//最大値を超えていない
			long spanAfterfire = 0;		//回復時に現在の時間からどの程度進んでいるか.

			if (GlobalData.Get().stage_cost_point != GlobalData.Get().max_stage_cost_point)
			{
				//現在の最大値に達していない時.
				TimeSpan time_span = GlobalData.Get().NowDateTime.Subtract(GlobalData.Get().stage_cost_point_time);

				// Keeps the part of the current interval already waited. 400 s elapsed leaves 400
				// % 180 = 40 s, so the new start time is 40 s before now and the next point comes
				// in 140 s. When the count was exactly at the maximum this stays 0, so spending
				// from a full bar starts a fresh interval.
				spanAfterfire = (time_span.Ticks) % (SecondToTicks((long)healInterval));
			}

			GlobalData.Get().stage_cost_point		= total_point;
			GlobalData.Get().stage_cost_point_time	= GlobalData.Get().NowDateTime.Subtract (new TimeSpan (spanAfterfire));
		}

		//データを保存
		GlobalData.Get().UserDataSave();
		//テキストに現在の回復状態をセットする
		SetText ();

		return true;
	}

	/// <summary>
	/// ポイントの情報を画面上のテキストに設定する.
	/// </summary>
	public void SetText()
	{
		GameObject obj = GetHealPointObject();
		if(obj != null)
		{
			// Written as current/max, e.g. 3/5.
			obj.GetComponent<Text>().text = GlobalData.Get ().stage_cost_point + "/" + GlobalData.Get ().max_stage_cost_point;
		}
	}

	/// <summary>
	/// ポイントの回復処理。
	/// 画像上のポイントの値と現在のポイントの値との調整をする。
	/// </summary>
	private void CalcPoint()
	{
		//使用時の時間--今日の時間
		TimeSpan time_span = GlobalData.Get().NowDateTime.Subtract(GlobalData.Get().stage_cost_point_time);

		//何秒経過しているか
		long spanSecond = TicksToSecond(time_span.Ticks);

		//3分以上経過していた場合は、スタミナ回復.
		if(spanSecond > healInterval)
		{
			//何ポイント回復するかを計算.
			int calc_num = Mathf.FloorToInt(spanSecond / healInterval);

			//回復.
			AddStageCostPoint(calc_num);
		}

		//全回復までの経過時間を計算.
		untileHealTime = (GlobalData.Get().max_stage_cost_point - GlobalData.Get().stage_cost_point) * healInterval - (spanSecond % healInterval);

		//使用スコアポイントを回復した瞬間だけは３分を減算.
		if((spanSecond % healInterval) == 0)
		{
			// Example with max 5 and 3 points: 50 s into the interval gives 2 * 180 - 50 = 310 s,
			// and on an exact interval boundary another 180 s is taken off. spanSecond was
			// measured before AddStageCostPoint moved the start time, so a frame that adds points
			// uses the earlier elapsed time.
			untileHealTime -= healInterval;
		}
	}

	/// <summary>
	/// 次のポイント回復時間表示テキストの更新処理.
	/// </summary>
	private void UpdateHealTime()
	{
		//回復モードによって更新処理を分ける.
		switch(mHealIndicationMode)
		{
			case HealIndicationMode.All:
				UpdateAllHealTime();
				break;
			case HealIndicationMode.Once:
				UpdateOnceHealTime();
				break;
			// UpdateInfiniteScpTime may switch the mode back to Once when the period has ended,
			// and the view method then draws nothing for it.
			case HealIndicationMode.Infinite:
				UpdateInfiniteScpTime();
				UpdateInfiniteScpTimeView();
				break;
		}
	}

	/// <summary>
	/// スコアポイント全回復分までの時間を更新処理.
	/// </summary>
	private void UpdateAllHealTime()
	{
		//残り時間が前回と同じ時は表示に反映しない
		if(untileHealTime == drawUntileHealTime){return;}
		// Remembered so identical values on later frames skip the redraw.
		drawUntileHealTime = untileHealTime;

		//テキスト表示用
		Text text = GetHealTimeText();

		if(text != null)
		{
			//テキスト表示OFFならONにする.
			if(!text.enabled)
			{
				text.enabled = true;
			}
			//00:00 の形で表示しているため、処理.
			string second	= (Mathf.FloorToInt((drawUntileHealTime) / 60)).ToString("D2") + ":" + (Mathf.FloorToInt((drawUntileHealTime) % 60)).ToString("D2");

			// Minutes and seconds in two digits each: 310 s becomes 05:10, and minutes are not
			// capped at 59.
			text.text = "全回復まで" + second;
		}
	}

	/// <summary>
	/// スコアポイント1回復分までの時間を更新処理.
	/// </summary>
	private void UpdateOnceHealTime()
	{
		//回復するまでの時間を計算(ローカルに保存されたアプリ終了時間を使用するために、ここで更新)
		TimeSpan time_span		= GlobalData.Get().NowDateTime.Subtract(GlobalData.Get().stage_cost_point_time);
		long spanSecond			= TicksToSecond(time_span.Ticks);
		// Example: 50 s into the interval shows 180 - 50 = 130 s, drawn as 02:10; exactly on a
		// boundary it shows 00:00.
		drawUntileHealTime		= healInterval - (spanSecond % healInterval);
		if((spanSecond % healInterval) <= 0)
		{
			drawUntileHealTime  = 0;
		}

		//テキスト表示用
		Text text = GetHealTimeText();
		if(text != null)
		{
			if(!text.enabled)
			{
				text.enabled = true;
			}

			string second;

			second	= (Mathf.FloorToInt((drawUntileHealTime) / 60)).ToString("D2") + ":" + (Mathf.FloorToInt((drawUntileHealTime) % 60)).ToString("D2");

			text.text = "次の回復まで" + second;
		}
	}

	/// <summary>
	/// 無限スコアポイントの残り時間を更新処理.
	/// </summary>
	private void UpdateInfiniteScpTime()
	{
		//現在時間と無限スコアポイント終了時間の差を計算
		TimeSpan time_span		= GlobalData.Get().infinite_scp_time.Subtract(GlobalData.Get().NowDateTime);
		long spanSecond			= TicksToSecond(time_span.Ticks);
		drawUntileInfiniteTime	= spanSecond;

		GameObject obj = GetInfiniteSCPTimeObject();

		//制限時間があるかどうか。
		if(spanSecond <= 0)
		{
			// Period over: return to the single-recovery display and clear the flag so Update does
			// not set Infinite again. Then hide the countdown and install the toggle button.
			mHealIndicationMode = HealIndicationMode.Once;

			GlobalData.Get().infinite_scp_time_flg = false;

			if(obj != null)
			{
				obj.gameObject.SetActive(false);
			}

			//触ることが出来るようにする。
			SetHealModeTouchEvent();
		}
	}

	/// <summary>
	/// 無限スコアポイントの残り時間の表示処理.
	/// </summary>
	private void UpdateInfiniteScpTimeView()
	{
		GameObject obj = GetInfiniteSCPTimeObject();
		if(mHealIndicationMode == HealIndicationMode.Infinite)
		{
			if(obj != null)
			{
				if(!obj.gameObject.activeSelf)
				{
					obj.gameObject.SetActive(true);
				}

				string second;

				second	= (Mathf.FloorToInt((drawUntileInfiniteTime) / 60)).ToString("D2") + ":" + (Mathf.FloorToInt((drawUntileInfiniteTime) % 60)).ToString("D2");

				//テキスト表示.
				GameObject textObject = obj.gameObject.transform.FindChild("Text" + OBJECT_NAME_INFINITSCPTIME).gameObject;
				// The text is read from a child whose name is the container's name prefixed with
				// Text.
				textObject.GetComponent<Text>().text = second;
			}
		}
	}

	/// <summary>
	/// スコアポイント回復表示切り替えボタンのタッチイベント.
	/// </summary>
	public void OnTouchHealModeIndication()
	{
		// SE再生
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		//表示を切り替える.
		if(mHealIndicationMode == HealIndicationMode.All)
		{
			// Only All and Once toggle; a tap in None or Infinite leaves the mode unchanged.
			mHealIndicationMode = HealIndicationMode.Once;
		}
		else if(mHealIndicationMode == HealIndicationMode.Once)
		{
			mHealIndicationMode = HealIndicationMode.All;
		}
	}

	private bool CheckPointMax()
	{
		// The >= comparison also treats a count above the maximum as full.
		return GlobalData.Get().stage_cost_point >= GlobalData.Get().max_stage_cost_point;
	}

	private long TicksToSecond(long _ticks){return (_ticks / 10000000);}

	private long SecondToTicks(long _second){return (_second * 10000000);}

	void OnApplicationQuit()
	{
		 if(!CheckPointMax())
		{
			// Schedules notifications after the seconds until full recovery, truncated to an int;
			// a full bar passes 0.
			Util.RegistLocalPushAll(Mathf.FloorToInt(untileHealTime));
		}else
		{
			Util.RegistLocalPushAll(0);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Pausing schedules the same notifications as quitting, and resuming removes them, as
		// Awake does at startup.
		if(pause)
		{
			if(!CheckPointMax())
			{
				Util.RegistLocalPushAll(Mathf.FloorToInt(untileHealTime));
			}else
			{
				Util.RegistLocalPushAll (0);
			}
		}else
		{
			//スコアポイントが回復するタイミングでのローカルプッシュを削除.
			Util.DeregistLocalPushAll();
		}
	}
}
