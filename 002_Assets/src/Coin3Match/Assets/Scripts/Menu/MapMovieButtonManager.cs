/*
 * Shows a reward-video ad button on the menu map and runs a short character routine around it.
 * Create reuses or makes one named GameObject, and Init sets up the button's sprite animation and
 * starts _MovieInit. _MovieInit waits for reward data, destroys the object if the daily limit is
 * reached, and otherwise waits until an ad is prepared before calling StartAction. From then on,
 * Update runs whichever step method mUpdate holds, and each step hands over to the next through
 * SetAction, with mWait as the shared timer. The steps run in this order: an enemy walks in and
 * reveals the button, leaves, and then a player walks to the button, reacts, and walks out.
 * Tapping the button opens a Yes/No modal; Yes plays the ad, and the reported result may grant
 * coins.
 */
using UnityEngine;
using System.Collections;

/*
 * メニューで動画広告を流す機能のマネージャー.
 * 通常通り広告を流すほかに、表示するためのキャラ制御も行う.
 */
public class MapMovieButtonManager : MonoBehaviour {
    // 表示位置とアニメスピード.
    private const float POS_X_MIN = -100;
    /// <summary>
    /// Units enter and leave at these anchored x positions. Enemies spawn at POS_X_MAX, walk toward
    /// smaller x and are removed at or below POS_X_MIN; players do the reverse.
    /// </summary>
    private const float POS_X_MAX = 1250;
    private const float POS_Y = 450;
    /// <summary>
    /// Triggers fire when a unit's x reaches the button's x minus this offset. For example, with
    /// the button at x 600 the trigger point is 540.
    /// </summary>
    private const float POS_DIAMOND_SUB = 60;

    /// <summary>
    /// Parent transform under which every spawned unit is created.
    /// </summary>
    Transform mParentTransform = null;

    GameObject mMovieButton = null;
    RectTransform mMovieTrans = null;

    UnitBaseSimple mUnit = null;
    RectTransform mUnitTrans = null;
    RectTransform mUnitImageTrans = null;

    /// <summary>
    /// The step run each frame. Null means the routine is idle, and StartAction does nothing while
    /// it is non-null.
    /// </summary>
    System.Action mUpdate = null;
    /// <summary>
    /// Shared timer: a step calls startTime, and the following step polls checkWaitTime until the
    /// time has passed.
    /// </summary>
    WaitGameTimeObject mWait = new WaitGameTimeObject();

    /// <summary>
    /// Sprite animation on the button's first child; PlayerFindUpdate stops it.
    /// </summary>
    AutoSpriteAnimation mAutoSprite = null;

    // ボタン追加用のフラグ.
    bool mbOpenModal = false;
    // 動画再生用のフラグ.
    bool mbPlayMovie = false;
    // 動画再生後のフラグ.
    bool mbPlayEnd = false;

    // インスタンス生成.
    public static MapMovieButtonManager Create(Transform parentTrans, GameObject movieButton) {
        string name = "MapMovieButtonManager";

        // Looking up by name means repeated Create calls reuse the same object and component, but
        // Init still runs again each time and starts another _MovieInit coroutine.
        GameObject obj = GameObject.Find( name );
        if (obj == null) {
            obj = new GameObject(name);
        }

        MapMovieButtonManager down = obj.GetComponent<MapMovieButtonManager>();
        if( down == null ) {
            down = obj.AddComponent<MapMovieButtonManager>();
        }
        down.Init(parentTrans,movieButton);

        return down;
    }

    public void Init(Transform parentTrans, GameObject movieButton) {
        mParentTransform = parentTrans;
        mMovieButton = movieButton;
        // Assumes the button uses a RectTransform; its anchoredPosition is compared with unit
        // positions in the walk steps.
        mMovieTrans = mMovieButton.transform as RectTransform;

        // アニメ用の画像格納.
        Sprite spriteEnd = SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_09", "common_effect");
        Sprite[] spriteList = new Sprite[]{
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_01", "common_effect"),
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_02", "common_effect"),
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_03", "common_effect"),
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_04", "common_effect"), 
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_05", "common_effect"),
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_06", "common_effect"),
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_07", "common_effect"),
            SpriteManager.GetSprite(SpriteManager.Atlas.None, "diamond_anime_08", "common_effect"),
        };

        // One duration per frame in spriteList: seven frames of 0.1 s, then the last frame held
        // for 1.2 s, so one cycle lasts 1.9 s.
        float[] timeList = new float[]{ 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 1.2f };

        // The animated sprite must live on child 0 of the button.
        mAutoSprite = mMovieButton.transform.GetChild(0).gameObject.SafeGetComponent<AutoSpriteAnimation>();
        mAutoSprite.SetData ( spriteEnd, spriteList, timeList, false, true);

        StartCoroutine(_MovieInit());
    }

    IEnumerator _MovieInit() {
        // The callback below closes over isWait; the loop that follows polls it once per frame,
        // and the returned json is not used.
        bool isWait = true;

        MovieReward.GetMovieRewardData( (string json) => {
            isWait = false;
        });

        while (isWait) {
            yield return null;
        }

        GlobalData gd = GlobalData.Get();
        // At or past the daily limit (for example a limit of 5 with a count of 5), the whole
        // manager object is destroyed and the routine never starts.
        if (gd.movie_reward_user_count >= gd.movie_reward_day_limit ) {
            GameObject.Destroy(this.gameObject);
            yield break;
        }

        // IDの取得.
        string coin_get_id = AdfurikunAccessUtil.GetCoinGetID();

        // Preparation is requested only if an ad is not already prepared.
        if (!AdfurikunMovieRewardUtility.instance.isPreparedMovieReward(coin_get_id)) {
            Debug.Log("==AdfurikunInitialize==");

            // リワード広告再生準備を完了させる.
            AdfurikunMovieRewardUtility.instance.initializeMovieReward(coin_get_id);
        }

        // Polls readiness once per second with no timeout, so StartAction runs only after an ad is
        // ready.
        while (!AdfurikunMovieRewardUtility.instance.isPreparedMovieReward(coin_get_id)) {
            yield return new WaitForSeconds(1.0f);
        }

        // ここで初めて広告モードを開始させる.
        StartAction();
    }

    static System.Action<string> ps;

    // モーダル表示.
    public void OpenSelectModal() {
        // 選択モーダル表示中.
        mbOpenModal = true;

        // The flag is set as soon as the modal opens and is never cleared here. The later player
        // steps read it to skip the suck-in animation and to show the BAD emotion instead of GOOD.
        GameStrings gm = GameStrings.GetInstance();

        // Yes starts the ad. No calls EndAction(false), which only hides the button, so the
        // running character steps then take their branches for a hidden button.
        ModalSelectYesNo modal = ModalSelectYesNo.Open( gm.GetString("MOVIE_REWARD_STORECOIN_TITLE"),gm.GetString("MOVIE_REWARD_STORECOIN_MESSAGE"),
            ()=>{
                StartMovie();
            },()=>{
                EndAction(false);
            });
        // Adds a handler to yesAct so choosing Yes also closes the modal with its animation.
        modal.yesAct += () => { modal.CloseAnimation(); };
    }

    // キャラアニメ開始.
    private void StartAction() {
        if ( mUpdate != null ) {
            return;
        }
        // One second passes before the first enemy appears.
        mWait.startTime(1f);
        SetAction ( EnemyWaitUpdate );
    }

    // アニメ終了.
    private void EndAction(bool isMovie = false) {
        // Only the ad path stops the routine and destroys the current unit. Both paths hide the
        // button, which steers EnemyWalk2Update, PlayerWaitUpdate and PlayerWalkUpdate down their
        // hidden-button branches.
        if(isMovie){
            SetAction (null);
            // 既にいる敵を消し去る.
            if ( mUnit != null ) {
                GameObject.Destroy( mUnit.gameObject );
            }
            mUnit = null;
            mUnitTrans = null;
            mUnitImageTrans = null;
        }
        mMovieButton.SetActive (false);
    }

    // 広告開始.
    private void StartMovie() {
        // mbPlayMovie is never reset in this class, so only the first Yes starts an ad.
        if( mbPlayMovie ) {
            return;
        }
        mbPlayMovie = true;

        // Clears the character and hides the button before playback begins.
        EndAction( true );

        // サウンドが流れているのを停止.
        SingletonMonoBehaviour<SoundManager>.Instance.stopBgm();

        // IDの取得.
        string coin_get_id = AdfurikunAccessUtil.GetCoinGetID();
        // コールバック処理のシステム.
        AdfurikunMovieRewardUtility.instance.setMovieRewardSrcObject(gameObject, coin_get_id);

        // リワード広告再生の開始.
        AdfurikunMovieRewardUtility.instance.playMovieReward(coin_get_id);

		// Adjust設定タグ送信
		if (com.adjust.sdk.Adjust.isEnabled ())
		{
			// The start event is sent only when the tracking SDK reports it is enabled.
			com.adjust.sdk.AdjustEvent adjustEvent = 
				new com.adjust.sdk.AdjustEvent ("ADJUST_EVENT_TOKEN_MOVIE_START");
			com.adjust.sdk.Adjust.trackEvent (adjustEvent);
		}

        // Analytics are logged only when the analytics object exists.
        if (GlobalData.Get().gaObj != null)
        {
            GlobalData.Get().gaObj.LogEvent("MovieAd", "GetDiamond", string.Empty, 1);
        }

        // Appsflyer送信.
        BindingMetaps.sendEvent("MovieAdPlayStart", "GetDiamond", 1);
    }

    //動画リワードの広告が終了したタイミングで呼び出す関数.
    private void MovieRewardCallback(System.Collections.ArrayList iVars) {
        // Callbackで受け取ったステータス情報をアプリ側に通知.
        int iInt = (int)iVars[0];
        // The status code is read as a boxed int from the first element of iVars.
        AdfurikunMovieRewardUtility.ADF_MovieStatus status =
            (AdfurikunMovieRewardUtility.ADF_MovieStatus)iInt;

        switch (status) {
            // Prepare and start statuses are only logged; the BGM stays stopped until a finished,
            // failed or not-playing status arrives.
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PREPARE_SUCCESS:
                Debug.Log("PrepareSuccess");
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.START_PLAYING:
                Debug.Log("StartPlaying");
                break;
            // Only a finished playback requests the reward.
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.FINISHED_PLAYING:
                Debug.Log("FinishedPlaying");
                // ストアコインの獲得.
                AddStoreCoin();

                // BGMを再開.
                SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.MAIN, 0);
                break;
            // A failed playback resumes the BGM, shows an error modal, and logs the failure with
            // the user id.
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.FAILED_PLAYING:
                Debug.Log("FailedPlaying");
                SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.MAIN, 0);
                {
                    GameStrings gm = GameStrings.GetInstance();
                    ModalMessage.Open(gm.GetString("ERROR_DEFAULT_TITLE"), gm.GetString("DEBUG_MOVIE_AD_FAIL_TITLE"));
                }

                if (GlobalData.Get().gaObj != null)
                {
                    GlobalData.Get().gaObj.LogEvent("MovieAd", "FailedPlaying", GlobalData.Get().user_id, 1);
                }
					
				// Adjust設定タグ送信
				if (com.adjust.sdk.Adjust.isEnabled ())
				{
					com.adjust.sdk.AdjustEvent adjustEvent = 
						new com.adjust.sdk.AdjustEvent ("ADJUST_EVENT_TOKEN_MOVIE_FAILED");
					com.adjust.sdk.Adjust.trackEvent (adjustEvent);
				}
                break;
            // Not-playing also resumes the BGM, and it sends the same failed tracking event as a
            // failed playback.
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.NOT_PLAYING:
                // 再生してません.
                SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.MAIN, 0);

                if (GlobalData.Get().gaObj != null)
                {
                    GlobalData.Get().gaObj.LogEvent("MovieAd", "NotPrepared", "GetDiamond", 1);
                }
					
				// Adjust設定タグ送信
				if (com.adjust.sdk.Adjust.isEnabled ())
				{
					com.adjust.sdk.AdjustEvent adjustEvent = 
						new com.adjust.sdk.AdjustEvent ("ADJUST_EVENT_TOKEN_MOVIE_FAILED");
					com.adjust.sdk.Adjust.trackEvent (adjustEvent);
				}
                break;
        }
    }

        // ストアコイン追加.
    private void AddStoreCoin() {
        // Guards against a repeated finished status, so the reward is requested only once per
        // manager.
        if (mbPlayEnd) {
            return;
        }
        mbPlayEnd = true;

        MovieReward.GetMovieReward( (string json) => {
            JSONObject result = new JSONObject(json);

            int add_stone = 0;
            // If the response has no amount field, the title shows 0.
            if (result.HasField("amount")) {
                add_stone = result.GetFieldAsInt("amount");
            }

            GlobalData gd = GlobalData.Get();
            // Uses the current GlobalData counts. For example, a limit of 5 with a count of 3
            // leaves 2 and gives the normal message with 5 and 2; a count of 5 gives 0 and the max
            // message.
            int remainder_count = gd.movie_reward_day_limit - gd.movie_reward_user_count;

            // コイン獲得成功モーダルを表示する.
            GameStrings gm = GameStrings.GetInstance();
            string title = gm.GetString("MOVIE_REWARD_STORECOIN_SUCCESS_TITLE", add_stone);
            string message = remainder_count <= 0 ? gm.GetString("MOVIE_REWARD_STORECOIN_SUCCESS_MAX_MESSAGE", gd.movie_reward_day_limit):
                                                    gm.GetString("MOVIE_REWARD_STORECOIN_SUCCESS_MESSAGE", gd.movie_reward_day_limit, remainder_count);
            ModalMessage.Open( title, message);
        });
    }

    // 更新アクション設定.
    void SetAction( System.Action action ){
        mUpdate = action;
    }

    void Update() {
        // Exactly one step runs per frame, and a step may swap in the next one for the following
        // frame.
        if ( mUpdate!=null ) {
            mUpdate();
        }
    }

    // 敵の更新.
    void EnemyWaitUpdate() {
        // When the timer elapses, a random enemy is picked from the listed IDs and spawned at the
        // right edge.
        if ( mWait.checkWaitTime() ) {
            int[] UNIT_LIST = new []{ 0, 1, 6, 7, 9 };
            // ユニットの選択.
            int index = Random.Range(0,UNIT_LIST.Length);
            UnitData unitSrcData = GlobalData.Get().GetUnitData(UNIT_LIST[index],2);
            UnitData unitData = new UnitData(unitSrcData);
            mUnit = UnitBaseSimple.CreateObjectInit(new Vector2(POS_X_MAX,POS_Y),mParentTransform,unitData,false);
            // State 1 is used in every walking phase, and state 0 when the player stops at the
            // button.
            mUnit.SetState(1);

            mUnitTrans = mUnit.transform as RectTransform;
            mUnitImageTrans = mUnit.animeSprite.transform as RectTransform;

            mUnit.unitData.walk_speed.Set( 110, true );
            mUnit.SetScaleRate ( 0.57f );

            SetAction ( EnemyWalkUpdate );
        }
    }

    // 歩行.
    void EnemyWalkUpdate() {
        // The unit is stepped from this manager's Update, and its anchored position is read right
        // after.
        mUnit.Update();

        Vector2 pos = mUnitTrans.anchoredPosition;
        // Once the enemy passes the trigger point, the button is shown and its Animation is
        // played, if it has one.
        if ( pos.x <= mMovieTrans.anchoredPosition.x - POS_DIAMOND_SUB) {
            // アニメ開始する.
            Animation anim = mMovieButton.GetComponentInChildren<Animation>();
            if(anim != null)
            {
                anim.enabled = true;
                anim.Play();
            }

            mMovieButton.SetActive (true);

            SetAction ( EnemyWalk2Update );
        }
    }

    // 第二の歩行.
    void EnemyWalk2Update() {
        mUnit.Update();

        // The enemy has left at the left edge. If the button is still visible, the player appears
        // after 5 s; if No already hid it, the routine ends.
        if ( mUnitTrans.anchoredPosition.x <= POS_X_MIN ) {
            GameObject.Destroy(mUnit.gameObject);
            mUnit = null;
            mUnitTrans = null;
            mUnitImageTrans = null;

            // 広告が表示されている場合はそのまま広告促しアクションに移動.
            if ( mMovieButton.activeSelf ){
                mWait.startTime(5f);
                SetAction ( PlayerWaitUpdate );
            } else {
                SetAction ( null );
            }
        }
    }

    // プレイヤー登場.
    void PlayerWaitUpdate() {
        // The button is checked again after the 5 s wait, because it may have been hidden during
        // that time.
        if ( mWait.checkWaitTime() ) {
            // 広告が表示されている場合はそのまま広告促しアクションに移動.
            if ( mMovieButton.activeSelf ){
                int[] UNIT_LIST = new []{ 0, 1, 2, 3, 4, 5 };

                // ユニットの選択.
                int index = Random.Range(0,UNIT_LIST.Length);
                UnitData unitData = GlobalData.Get().GetUnitData(UNIT_LIST[index],0);
                // The player spawns at the left edge and walks toward larger x.
                mUnit = UnitBaseSimple.CreateObjectInit(new Vector2(POS_X_MIN,POS_Y),mParentTransform, unitData, false);
                mUnit.SetState(1);

                mUnitTrans = mUnit.transform as RectTransform;
                mUnitImageTrans = mUnit.animeSprite.transform as RectTransform;
                mUnit.SetScaleRate ( 0.57f );

                SetAction ( PlayerWalkUpdate );
            } else {
                SetAction ( null );
            }
        }
    }

    // プレイヤー歩行.
    void PlayerWalkUpdate() {
        mUnit.Update();

        Vector2 pos = mUnitTrans.anchoredPosition;
        // 広告に近づいた時.
        if ( pos.x >= mMovieTrans.anchoredPosition.x - POS_DIAMOND_SUB ) {
            if ( mMovieButton.activeSelf ) {
                mUnit.SetState(0);
                mUnit.SetEmotion(Emotion.eType.EXCLAMATION_2, 1f);
                mWait.startTime ( 1.5f );
                SetAction ( PlayerFindUpdate );
            } else {
                SetAction ( PlayerWalk2Update );
            }
        }
    }

    // プレイヤー発見.
    void PlayerFindUpdate() {
        // After 1.5 s, and only while no modal has been opened, the button plays its MovieButton3
        // clip and the sprite animation stops.
        if ( mWait.checkWaitTime() ) {
            // モーダルが開かれていない場合はタップさせる.
            if ( !mbOpenModal ) { 
                // 閉じるアニメ開始させる.
                // アニメ開始する.
                Animation anim = mMovieButton.GetComponentInChildren<Animation>();
                if(anim != null)
                {
                    anim.enabled = true;
                    anim.clip = anim.GetClip("MovieButton3");
                    anim.Play();
                    mAutoSprite.StopAnimation();
                }
            }
            
            // The 0.75 s wait runs whether or not the clip was played.
            mWait.startTime ( 0.75f );
            SetAction( PlayerFindUpdate2 );
        }
    }

    void PlayerFindUpdate2() {
        if ( mWait.checkWaitTime() ) {
            // モーダルが開かれていない場合は吸い寄せ処理.
            if ( !mbOpenModal ) { 
                Vector2 uPos = mUnitTrans.anchoredPosition;
                // The target is the unit's x with the y raised by half the image height. For
                // example, y 450 with an image height of 200 gives 550.
                float posY = uPos.y + mUnitImageTrans.sizeDelta.y * 0.5f;
                Vector2 newAnchor = new Vector2(mUnitTrans.anchoredPosition.x,posY);

                // 吸われていってフェードアウト.
                MyTween move = MyTween.Add(mMovieButton,1,0,MyTween.Loop.ONCE).Move2D(newAnchor).Scale(Vector3.zero);
                move.OnFinish = () => { 
                    mMovieButton.SetActive (false);
                };
            }

            mWait.startTime(1.0f);
            SetAction ( PlayerPickupUpdate );
        }
    }

    void PlayerPickupUpdate() {
        if ( mWait.checkWaitTime() ) {
            // タップ無効化.
            UnityEngine.UI.Button button = mMovieButton.GetComponentInChildren<UnityEngine.UI.Button>();
            if ( button != null ) {
                button.interactable = false;
            }

            mUnit.SetState(1);
            // Without a modal the player shows GOOD; if the modal was opened, it shows BAD.
            if ( !mbOpenModal ) {
                mUnit.SetEmotion(Emotion.eType.GOOD_2, 1f);
            } else {
                mUnit.SetEmotion(Emotion.eType.BAD_2, 1f);
            }

            SetAction ( PlayerWalk2Update );
        }
    }

    // プレイヤー。
    void PlayerWalk2Update() {
        mUnit.Update();

        // The player has left at the right edge. The routine then goes idle and does not restart
        // by itself, since StartAction is the only place that sets a first step.
        if ( mUnitTrans.anchoredPosition.x >= POS_X_MAX ) {
            GameObject.Destroy(mUnit.gameObject);
            mUnit = null;
            mUnitTrans = null;
            mUnitImageTrans = null;

            // 終了.
            SetAction ( null );
        }
    }
}
