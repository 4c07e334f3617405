/*
 * Shows a blinking movie button in the room and runs a rewarded video ad from it. Create finds or
 * builds a single holder object and calls Init, which sets up the blink animation and starts a
 * coroutine. The coroutine loads the reward data, stops if the daily limit is reached, and waits
 * for the ad to be ready before showing the button. OpenSelectModal asks the player to confirm,
 * and StartMovie plays the ad. Status changes arrive in MovieRewardCallback, which grants the
 * reward through AddRareOden. The flags mbOpenModal, mbPlayMovie and mbPlayEnd are shared across
 * these steps and feed IsPlaying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomMovieButtonManager : MonoBehaviour
{
	/// <summary>再生中フラグ</summary>
	public bool IsPlaying
	{
		get 
		{
			// Once the flow has ended (reward granted, declined, failed or not prepared), this
			// reports false even if the other flags are still set.
			if(mbPlayEnd == true)
			{
				return false;
			}
			return mbOpenModal == true || mbPlayMovie == true;
		}
	}

	private GameObject mMovieButton;

	/// <summary>工廠Test用Action</summary>
	private System.Action mUpdate;
	/// <summary>動画終了アクション</summary>
	private System.Action mEndAction;

	/// <summary>ダイアログ表示中フラグ</summary>
	private bool mbOpenModal;
	/// <summary>動画再生中フラグ</summary>
	private bool mbPlayMovie;
	/// <summary>動画終了フラグ</summary>
	private bool mbPlayEnd;
	
	/// <summary>点滅SpriteAnimation</summary>
	private AutoSpriteAnimation mAutoSprite;
	
	/// <summary>動画ボタン初期化と動画準備中の場合は準備を開始する</summary>
	public static RoomMovieButtonManager Create(GameObject movieButton)
	{
		string objName = "RoomMovieButtonManager";
		// Looking up by name lets repeated calls reuse one holder object and its component. Each
		// call still runs Init again and starts another coroutine.
		GameObject obj = GameObject.Find(objName);
		if(obj == null) 
		{
			obj = new GameObject(objName);
			
		}
		RoomMovieButtonManager instance = obj.GetComponent<RoomMovieButtonManager>();
		if(instance == null)
		{
			instance = obj.AddComponent<RoomMovieButtonManager>();
			
		}
		instance.Init(movieButton);
		return instance;
	}
	
	/// <summary>初期化</summary>
	public void Init(GameObject movieButton)
	{
		mMovieButton = movieButton;
		
		Sprite sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Room, "tv_01", "/room_common");
		
		Sprite[] anime = new Sprite[]{
		SpriteManager.GetSprite(SpriteManager.Atlas.Room, "tv_01", "/room_common"),
		SpriteManager.GetSprite(SpriteManager.Atlas.Room, "tv_02", "/room_common"),
		};
		
		// Two frames of 0.5 seconds each make a one-second blink cycle.
		float[] duration = new float[]{0.5f, 0.5f};
		
		mAutoSprite = mMovieButton.SafeGetComponent<AutoSpriteAnimation>();
		mAutoSprite.SetData(sprite, anime, duration, false, true);
		
		StartCoroutine(_MovieInit());
	}


	/// <summary>動画ボタンを初期化する</summary>
	IEnumerator _MovieInit()
	{
		// リワード情報を取得
		bool isWait = true;
		RoomMovieReward.GetRoomMovieRewardData((json) =>{
    		isWait = false;
		});
		// The callback's json is ignored here. The wait only lets the shared room_movie_data be
		// filled before the limit check below.
		while(isWait)
		{
			yield return null;
		}
		
		GlobalData gd = GlobalData.Get();
		// Example: with day_limit 3 and user_count 3, the holder object is destroyed and the
		// button is never activated here.
		if(gd.room_movie_data.user_count >= gd.room_movie_data.day_limit)
		{
			Destroy(this.gameObject);
			yield break;
		}
		
		// まだ動画の準備が出来てなかったら準備する
		string id = AdfurikunAccessUtil.GetCoinGetID();
		if(!AdfurikunMovieRewardUtility.instance.isPreparedMovieReward(id))
		{
			Debug.Log("==AdfurikunInitialize==");
			AdfurikunMovieRewardUtility.instance.initializeMovieReward(id);
		}
		
		// 準備終わるの待つ
		while(!AdfurikunMovieRewardUtility.instance.isPreparedMovieReward(id))
		{
			// Readiness is polled once per second. The button appears only after the ad reports it
			// is prepared.
			yield return new WaitForSeconds(1f);
		}

    	StartAction();
	}

	/// <summary>動画を観るかどうか選択する画面</summary>
	public void OpenSelectModal(System.Action endAction)
	{
		mbOpenModal = true;
		
		GameStrings gStr = GameStrings.GetInstance();
		ModalSelectYesNo modal = ModalSelectYesNo.Open(
			gStr.GetString("ROOM_MOVIE_REWARD_STORECOIN_TITLE"),
			gStr.GetString("ROOM_MOVIE_REWARD_STORECOIN_MESSAGE"),
			// YesAction
			() => {
				// The end action is kept only on Yes, so AddRareOden can run it after the reward
				// arrives.
				mEndAction = endAction;
				StartMovie();
			},
			// NoAction
			() => {
				// Setting mbPlayEnd on No makes IsPlaying false and makes any later AddRareOden
				// return early.
				mbPlayEnd = true;
				EndAction();
			}) as ModalSelectYesNo;
		
		// 動画を見る
		modal.yesAct += () => {
			modal.CloseAnimation();
		};
	}
	
	/// <summary>点滅スタート</summary>
	private void StartAction()
	{
		// 工廠開始Test
		if(mUpdate != null)
		{
			return;
		}
		
		mMovieButton.SetActive(true);
		mAutoSprite.StartAnimation();
	}
	
	/// <summary>点滅終了・破棄</summary>
	private void EndAction(bool isMovie = false)
	{
		if(isMovie == true)
		{
			// Clearing mUpdate stops Update from invoking it once a movie starts.
			SetAction(null);
		}
		
		mMovieButton.SetActive(false);
	}

	/// <summary>動画の再生開始</summary>
	private void StartMovie()
	{
		// This guard keeps a second Yes from starting a second playback.
		if(mbPlayMovie == true) return;

		mbPlayMovie = true;

		EndAction(true);
		
		SingletonMonoBehaviour<SoundManager>.Instance.stopBgm();
		
		string id = AdfurikunAccessUtil.GetCoinGetID();
		// This object is registered with the ad utility for the id before playback starts.
		AdfurikunMovieRewardUtility.instance.setMovieRewardSrcObject(this.gameObject, id);
		AdfurikunMovieRewardUtility.instance.playMovieReward(id);

		//Adjust
		if (com.adjust.sdk.Adjust.isEnabled())
		{
			com.adjust.sdk.AdjustEvent adjustEvent= new com.adjust.sdk.AdjustEvent("rf2wk7");
			com.adjust.sdk.Adjust.trackEvent(adjustEvent);
		}

		//GameAnalytics
		if(GlobalData.Get().gaObj != null) { GlobalData.Get().gaObj.LogEvent("RoomMovieAd", "GetOden", string.Empty, 1); }

		BindingMetaps.sendEvent ("MovieAdPlayStart", "RoomMovieAd", 1);
	}
	
	/// <summary>動画の再生状態変化時のコールバック</summary>
	private void MovieRewardCallback(System.Collections.ArrayList iVars)
	{
		// The first element is expected to hold the status as a boxed int. It is cast to the ad
		// status enum.
		int status = (int)iVars[0];
		AdfurikunMovieRewardUtility.ADF_MovieStatus toStatus = (AdfurikunMovieRewardUtility.ADF_MovieStatus)status;
		switch(toStatus)
		{
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.PREPARE_SUCCESS:
			Debug.Log("PrepareSuccess");
			break;
			
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.START_PLAYING:
			Debug.Log("StartPlaying");
			break;
			
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.FINISHED_PLAYING:
			Debug.Log("FinishedPlaying");
			// The reward is requested only on a finished playback. BGM, stopped in StartMovie,
			// resumes in this case and in both failure cases.
			AddRareOden();
			SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.MAIN, 0);
			break;
			
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.FAILED_PLAYING:
			{
				Debug.Log("FailedPlaying");
				SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.MAIN, 0);
				
				mbPlayEnd = true;
				
				// アドフリの再生中にエラー
				GameStrings gStr = GameStrings.GetInstance();
				ModalMessage.Open(gStr.GetString("ERROR_DEFAULT_TITLE"), gStr.GetString("DEBUG_MOVIE_AD_FAIL_TITLE"));
				
				//GameAnalytics
				if(GlobalData.Get().gaObj != null) { GlobalData.Get().gaObj.LogEvent("RoomMovieAd", "FailedPlaying", GlobalData.Get().user_id, 1); }

				// Adjust
				if (com.adjust.sdk.Adjust.isEnabled())
				{
					com.adjust.sdk.AdjustEvent adjustEvent= new com.adjust.sdk.AdjustEvent("865lng");
					com.adjust.sdk.Adjust.trackEvent(adjustEvent);
				}
			}			
			break;
			
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.NOT_PREPARED:
			{
				// Unlike FAILED_PLAYING, no message is shown to the player here.
				mbPlayEnd = true;
				SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.MAIN, 0);

                //GameAnalytics
                if (GlobalData.Get().gaObj != null) { GlobalData.Get().gaObj.LogEvent("RoomMovieAd", "NotPrepared", "GetOden", 1); }

				// Adjust
				if (com.adjust.sdk.Adjust.isEnabled())
				{
					com.adjust.sdk.AdjustEvent adjustEvent= new com.adjust.sdk.AdjustEvent("865lng");
					com.adjust.sdk.Adjust.trackEvent(adjustEvent);
				}
			}
			break;
		}
	}
	
	/// <summary>希少なおでん追加</summary>
	private void AddRareOden()
	{
		// mbPlayEnd is set before the request goes out, so a repeated finish callback cannot
		// request the reward twice.
		if(mbPlayEnd == true)
		{
			return;
		}
		
		mbPlayEnd = true;
		mMovieButton.SetActive(false);
		RoomMovieReward.GetRoomMovieReward((json)=>{
			// データセット
			JSONObject kariuJSON = new JSONObject(json);
			int addAmount = 0;
			// The amount is read from the first element of the response. If the field is absent, 0
			// is used.
			if(kariuJSON[0].HasField("amount"))
			{
				addAmount = kariuJSON[0].GetFieldAsInt("amount");
			}
			
			GlobalData gd = GlobalData.Get();
            // Example: with day_limit 5 and user_count 5, stockOver is 0, so the max message is
            // shown. With user_count 3, it is 2 and the remaining-count message is used.
            int stockOver = gd.room_movie_data.day_limit - gd.room_movie_data.user_count;

            // おでんをもらった！ダイアログ
            GameStrings gStr = GameStrings.GetInstance();
			string title = gStr.GetString("ROOM_MOVIE_REWARD_STORECOIN_SUCCESS_TITLE", addAmount);
            // 試行上限超えた！ダイアログ
            string message = (stockOver <= 0 ?
			                  gStr.GetString("ROOM_MOVIE_REWARD_STORECOIN_SUCCESS_MAX_MESSAGE", gd.room_movie_data.day_limit) :
			                  gStr.GetString("ROOM_MOVIE_REWARD_STORECOIN_SUCCESS_MESSAGE", gd.room_movie_data.day_limit, stockOver));
			ModalMessage.Open(title, message);
			if(mEndAction != null)
			{
				mEndAction();
				// The end action is cleared after it runs, so it fires at most once per
				// confirmation.
				mEndAction = null;
			}
		});
	}
	
	/// <summary>Action系設定</summary>
	private void SetAction(System.Action action)
	{
		mUpdate = action;
	}
	
	/// <summary>工廠Test</summary>
	private void Update()
	{
		// Only SetAction assigns mUpdate. When it is non-null, this runs it every frame.
		if(mUpdate != null)
		{
			mUpdate();
		}
	}
}
