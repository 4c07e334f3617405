/*
 * Shows a scrolling notice that counts down to maintenance. MaintenancePreNoticeUpdate, called
 * repeatedly on the singleton, creates the telop prefab under the Panel object when none exists,
 * sets the global pause flag and requests the remaining seconds from the maintenance API. The
 * callback LoadMaintenanceTime stores those seconds in mTime. Each later call rebuilds the label
 * text, which also counts mTime down, and scrolls the label; after two passes the telop is hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// メンテナンス事前告知テロップ
/// </summary>
public class MaintenancePreNotice
{
	// 定数
	private const int PRE_MAINTE_START_SECOND = (1*60*60); // メンテナンス事前告知のテロップを流し始める時間
	
	// メンバ変数
	private static MaintenancePreNotice sInstance = null;
	private float mTime;
	private GameObject mTelop;

	// ループカウント
	private int mLoopCount;

	public void MaintenancePreNoticeUpdate()
	{
		// テロップ消した時と前回処理した日時が違っていれば再度表示
		if(GetInstance().mTelop == null)
		{
			GlobalData.Get().pauseFlag = true;

			mTelop = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Modal/PreMaintetelop"));
			mTelop.transform.SetParent(GameObject.Find("Panel").transform);
			mTelop.transform.localScale = Vector3.one;

			// APIへ接続してメンテナンス時間を取得
			APIConnector.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.MAINTENANCE_CHECK),null,
			                          LoadMaintenanceTime
			                          );

			mLoopCount = 0;
		}

		// テロップを表示
		UpdateTelop();
	}

	public void ExitTelop()
	{
		sInstance.mTime = 0;
		Object.Destroy(sInstance.mTelop);
	}

	
	// テロップを表示
	void UpdateTelop()
	{
		if(mTelop == null)
			return;

		if (2 <= mLoopCount)
		{
			sInstance.mTime = -1;
			mTelop.SetActive(false);
			return;
		}

		GameObject telop = mTelop.transform.FindChild("Label").gameObject;

		RectTransform telopRectTransform = telop.transform.GetComponent<RectTransform>();

		telop.GetComponent<Text>().text = GetMentenancePreNorticeText();

		MyTween.Add(telop, 100f, 0f, MyTween.Loop.ONCE).Move2D(new Vector2(-2500, 0f));

		// Once the label has scrolled past x -500, the telop is replaced by a fresh instance and
		// the pass is counted. Passes 0 and 1 each recreate it, and the third instance is hidden
		// on the next call because the count has reached 2.
		if (telopRectTransform.anchoredPosition.x <= -500)
		{
			Object.Destroy(mTelop);

			if (mLoopCount < 2)
			{
				mTelop = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Modal/PreMaintetelop"));
				mTelop.transform.SetParent(GameObject.Find("Panel").transform);
				mTelop.transform.localScale = Vector3.one;
			}

			mLoopCount++;
		}
	}

	public static string GetMentenancePreNorticeText()
	{
		int time = (int)GetInstance().mTime;
		string telopText = string.Empty;

		// Outside 0 to 3600 seconds nothing is shown and the countdown stops.
		if(0 > time || PRE_MAINTE_START_SECOND < time)
		{
			sInstance.mTime = -1;
			GetInstance().mTelop.SetActive(false);
			return telopText;
		}

		// PRE_MAINTE_START_SECOND equals 3600, so it also serves as seconds per hour. For example,
		// 1250 seconds gives 0 hours, 20 minutes and 50 seconds, shown as 20分50秒, and 3600 gives
		// 1時間0分.
		int hour		= (time / (PRE_MAINTE_START_SECOND)) % 24;
		int minutes		= (time / 60) % 60;
		int second		= (time % (60));

		telopText += "メンテナンスまであと";

		if (1 <= hour)		telopText += hour + "時間";
		if (1 <= hour ||
			1 <= minutes)	telopText += minutes + "分";
		if (1 <= second)	telopText += second + "秒";

		telopText += "です。直前までのプレイはデータ不整合を起こす可能性があります。";

		// Building the text is what drives the countdown, so each extra call within a frame makes
		// the countdown run faster.
		GetInstance().mTime -= Time.deltaTime;
		return telopText;
	}
	
	/// <summary>
	/// APIにアクセスして時間をロード
	/// </summary>
	/// <param name="iJSonString"></param>
	private void LoadMaintenanceTime(string iJSonString){

		JSONObject json = new JSONObject(iJSonString);
		MaintetelopApiVersion checker = new MaintetelopApiVersion();
		checker.Check(json);

		// A result equal to the quoted string nodata leaves the notice off.
		if(json == null || (json.HasField("result") && json.GetField("result").ToString() == "\"nodata\""))
		{
			mTime = -1;
			return;
		}

		int time = 0;
		if(json.HasField("time"))
			time = json.GetFieldAsInt("time");

		sInstance.mTime = time;
		if(0 < mTime && PRE_MAINTE_START_SECOND > mTime){
			sInstance.mTelop.SetActive(true);
		}

    }//LoadMaintenanceTime()

	//しんぐるとん
	public static MaintenancePreNotice GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new MaintenancePreNotice();
		}
		return sInstance;
	}
}
