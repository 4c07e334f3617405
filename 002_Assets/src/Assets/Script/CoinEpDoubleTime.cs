/*
 * Shows an mm:ss countdown on the Map scene for a timed period flagged in GlobalData. Update does
 * nothing on other scenes. On its first Map frame it runs Init, which hides the display object.
 * From the next frame on, it counts down while the flag is set or keeps the object hidden
 * otherwise. When the end time passes, the flag is cleared and the object hidden, so the countdown
 * stops on its own.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Standard;

public class CoinEpDoubleTime : MonoBehaviour {

    private GameObject mCoinEpDoubleTimeObject = null;   //無課金限定2倍期間の表示オブジェクト.

    private Text mCoinEpDoubleTimeText = null;      //無課金限定2倍期間の残り時間テキスト.

    private float drawUntileCoinEpDoubleTime = 0;   //表示用の変数

    /// <summary>
    /// Set once and never cleared, so Init runs only on the first Map frame this component sees.
    /// </summary>
    private bool initFlg = false;        //初期化したかどうか。
    
    // Update is called once per frame
	void Update ()
    {
        bool canUpdate = (SceneManager.GetActiveScene().name == "Map");

        if (canUpdate)
        {

            if (!initFlg)
            {
                Init();
                // The first Map frame only hides the object; the countdown starts on the next
                // frame.
                return;
            }

            if (GlobalData.Get().coin_ep_double_time_flg)
            {
                UpdateCoinEpDoubleTime();

                UpdateCoinEpDoubleTimeView();
            }
            else
            {
                GameObject obj = GetCoinEpDoubleTimeObject();

                if (obj != null)
                {
                    if (obj.activeSelf)
                    {
                        obj.gameObject.SetActive(false);
                    }
                }
            }
        }
 
    }

    /// <summary>
    /// 無課金限定お得な2倍イベントの初期化。
    /// </summary>
    private void Init()
    {
        GameObject obj = GetCoinEpDoubleTimeObject();

        // GameObject.Find only finds active objects, so the object must be active in the scene
        // when Init first looks for it.
        obj.gameObject.SetActive(false);

        initFlg = true;
    }

    /// <summary>
    /// 無課金限定お得な2倍イベント残り期間計算の更新を行う。
    /// </summary>
    private void UpdateCoinEpDoubleTime()
    {
        //現在時間と2倍期間終了時間の差を計算
        TimeSpan time_span = GlobalData.Get().coin_ep_double_time.Subtract(GlobalData.Get().NowDateTime);
        long spanSecond = TicksToSecond(time_span.Ticks);
        // Whole seconds to the end time, zero or negative once it has passed.
        drawUntileCoinEpDoubleTime = spanSecond;

        // When the end time is reached the flag is cleared, so later frames take the hiding branch
        // of Update.
        GameObject obj = GetCoinEpDoubleTimeObject();

        //制限時間があるかどうか。
        if (spanSecond <= 0)
        {
            //切り替えフラグをfalseに
            GlobalData.Get().coin_ep_double_time_flg = false;

            if (obj != null)
            {
                obj.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// 無課金限定お得な2倍イベントの表示処理を行う
    /// </summary>
    private void UpdateCoinEpDoubleTimeView()
    {

        //テキスト表示用
        GameObject obj = GetCoinEpDoubleTimeObject();


        if (obj != null)
        {
            // The flag is read again here: if time ran out earlier this frame it is already false,
            // so an expired countdown is not reactivated.
            if (GlobalData.Get().coin_ep_double_time_flg)
            {
                if (obj.gameObject.activeSelf == false)
                {
                    obj.gameObject.SetActive(true);
                }
            }

            string second;

            // Example: 125 s remaining gives 02:05.
            second = (Mathf.FloorToInt((drawUntileCoinEpDoubleTime) / 60)).ToString("D2") + ":" + (Mathf.FloorToInt((drawUntileCoinEpDoubleTime) % 60)).ToString("D2");

            if (mCoinEpDoubleTimeText == null)
            {
                //サブテキストにセットする
                GameObject subText = obj.gameObject.transform.FindChild("TextCoin_EP_DoubleTime").gameObject;
                // The child text component is looked up once and cached.
                mCoinEpDoubleTimeText = subText.GetComponent<Text>();
            }

            mCoinEpDoubleTimeText.text = second;
        }
    }

    /// <summary>
    /// 無課金限定お得な2倍イベントの表示ゲームオブジェクトを取得する
    /// </summary>
    public GameObject GetCoinEpDoubleTimeObject()
    {
        if (mCoinEpDoubleTimeObject == null)
        {
            mCoinEpDoubleTimeObject = GameObject.Find("Coin_EP_DoubleTime");
        }
        return mCoinEpDoubleTimeObject;
    }

    /// <summary>
    /// 10,000,000 ticks per second; truncation drops the fraction.
    /// </summary>
    private long TicksToSecond(long _ticks) { return (_ticks / 10000000); }

}
