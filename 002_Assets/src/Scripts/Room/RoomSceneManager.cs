/*
 * Runs the room screen: it builds the unit layout and background from the saved room deck, lets a
 * gaze gesture spend oden as gifts that raise the pocket money level, and handles daily pocket
 * money, screenshots and the first-visit tutorial. Start sets up the view and starts _WaitFading,
 * which turns buttons on only after the fade and tutorial finish. Gifts change GlobalData locally
 * at once, and their group ids pile up in mGroupIdList. ConnectGiftRareOden sends that list on a
 * level-up or when the scene is left, then replaces the local level and exp with the server's
 * values. RoomSeriesView treats every touch as used while ButtonEnable is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class RoomSceneManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; RoomSeriesView reads it to check ButtonEnable, so it is null before this
	/// component wakes.
	/// </summary>
	public static RoomSceneManager instance;
	public SeriesView seriesView;
	public GameObject mUIParent;
	public GameObject mUIMother;
	public GameObject mUIMotherEmotion;
	public GameObject mUICamera;
	public CanvasRenderer mCameraFade;
	public PocketMoney mPocketMoney;
	public GiftRareOden mGiftRareOden;
	public GameObject mMovieButtonObj;

	[SerializeField] Image CopyRightImage;	//コピーライト画像

	/// <summary>
	/// Oden count at the last sync; ConnectGiftRareOden sends nothing while the current count still
	/// equals it.
	/// </summary>
	int mNowOdenNum;
	/// <summary>
	/// Group ids gifted since the last successful send; only the server success callback clears it,
	/// so duplicates accumulate and are sent as-is.
	/// </summary>
	List<int> mGroupIdList = new List<int>();
	Vector4 mLeftPos;
	Vector4 mRightPos;
	Vector4 mBottomPos;
	Vector4 mTopPos;
	Vector4 mTopPosFloating;
	public Vector4 LeftPos { get { return mLeftPos; } }
	public Vector4 RightPos { get { return mRightPos; } }
	public Vector4 BottomPos { get { return mBottomPos; } }
	public Vector4 TopPos { get { return mTopPos; } }
	public Vector4 TopPosFloating { get { return mTopPosFloating; } }
	bool mbButtonEnable;
	/// <summary>
	/// False while a movie plays, until _WaitFading enables buttons, and for the whole gaze
	/// gesture.
	/// </summary>
	public bool ButtonEnable {
		get {
			if (mMovieButtonManager != null) {
				if (mMovieButtonManager.IsPlaying) {
					return false;
				}
			}
			return mbButtonEnable && !mbGaze;
		}
	}
	bool mbGaze;
	/// <summary>
	/// Set by TouchRoomTeam and TouchBack so a second tap cannot start another scene load.
	/// </summary>
	bool mbConnect;

	// 動画ボタン管理クラス
	RoomMovieButtonManager mMovieButtonManager;


	void Awake() {
		instance = this;
	}

	void Start() {
		// 座標
		var unitPos = new Vector2[] {
			new Vector2(140f, 130f), new Vector2(300f, 130f),
			new Vector2(460f, 130f), new Vector2(620f, 130f),
			new Vector2(780f, 130f), new Vector2(940f, 130f),
			new Vector2(380f, 160f), new Vector2(700f, 160f),
		};
		// キャラ情報
		GlobalData gd = GlobalData.Get();
		SortieDeck deck = gd.GetRoomDeckData();
		List<SeriesData.UnitData> unitDatas = new List<SeriesData.UnitData>();
		// A slot whose id or kind is -1 is empty and skipped; a slot index past the eight
		// positions falls back to the first, e.g. slot 9 is placed at (140, 130).
		for (int i = 0; i < gd.room_slot_max; i++) {
			int unitId = deck.sortie_unit_id[i];
			int unitKind = deck.sortie_unit_kind[i];
			if (unitId == -1 || unitKind == -1) {
				continue;
			}
			Vector2 pos = i < unitPos.Length ? unitPos[i] : unitPos[0];
			var data = new SeriesData.UnitData();
			data.unit_id = unitId;
			data.kind = unitKind;
			data.pos = pos;
			unitDatas.Add(data);
		}
		// 背景名取得
		string name = RoomBackImageData.GetDataName();
		Sprite sprite = null;
		if (!string.IsNullOrEmpty(name)) {
			sprite = SpriteManager.GetSprite(SpriteManager.Atlas.RoomBG, "room_bg_" + name, name);
		}
		// 背景セット
		const string defaultName = "01";
		// Covers both an empty saved name and a name whose sprite is not found.
		if (sprite == null) {
			sprite = SpriteManager.GetSprite(SpriteManager.Atlas.RoomBG, "room_bg_" + defaultName, defaultName);
		}
		seriesView.SetView(sprite, 15, unitDatas.ToArray());

		mLeftPos = new Vector4(54f, 0f, 245f, 300f);
		mRightPos = new Vector4(1090f, 0f, 800f, 260f);
		mBottomPos = new Vector4(0f, 50f, 1100f, 50f);
		mTopPos = new Vector4(0f, 250f, 1100f, 250f);
		mTopPosFloating = new Vector4(0f, 160f, 1100f, 160f);

		// The mother is shown only while today's pocket money is still unclaimed.
		mUIMother.SetActive(gd.is_receive_pocket_money);
		SetPocketMoney();
		mCameraFade.gameObject.SetActive(false);

		mNowOdenNum = gd.getOden();
		mbConnect = false;

		StartCoroutine(_WaitFading());

		// At ODEN_MAX no movie manager is made, so it stays null and ButtonEnable and
		// ToucheButtonMovie skip it.
		if (GlobalData.Get().getOden() < GlobalData.Get().ODEN_MAX) {
			mMovieButtonManager = RoomMovieButtonManager.Create(mMovieButtonObj);
		}
	}

	void Update () {
		MaintenancePreNotice.GetInstance().MaintenancePreNoticeUpdate();
	}

	void SetPocketMoney()
	{
		GlobalData gd = GlobalData.Get();
		mPocketMoney.SetText(gd.pocket_money_lv);
		// The remaining amount comes from the next level's data compared against current exp.
		mPocketMoney.SetTextNeedLvUp(GetGiftOdenData(gd.pocket_money_lv + 1).GetOverNeedOden(gd.pocket_money_exp));
	}

	/// <summary>
	/// Checks mbButtonEnable, not ButtonEnable, so it still works while mbGaze is set during the
	/// gesture.
	/// </summary>
	public bool IsEnoughRareOden() {
		if (!mbButtonEnable) {
			return false;
		}
		return GlobalData.Get().getOden() >= GetNeedRareOden();
	}
	public int GetNeedRareOden() {
		int pocketMoneyLv = GlobalData.Get().pocket_money_lv;
		return GetGiftOdenData(pocketMoneyLv).cost_oden;
	}
	RoomGiftOdenData.Data GetGiftOdenData(int lv) {
		return RoomGiftOdenData.GetDataByLevel(lv);
	}

	public void StartGaze(Vector2 pos) {
		// Set first so ButtonEnable goes false for the gesture; the cost panel opens even when
		// oden is short.
		mbGaze = true;
		if (IsEnoughRareOden()) {
			List<SeriesUnit> units = seriesView.SeriesUnits;
			for (int i = 0; i < units.Count; i++) {
				(units[i] as RoomUnit).StartGaze(pos);
			}
		}
		mGiftRareOden.StartNeedRareOden(GetNeedRareOden());
	}
	public void UpdateGaze(Vector2 pos) {
		if (IsEnoughRareOden()) {
			List<SeriesUnit> units = seriesView.SeriesUnits;
			for (int i = 0; i < units.Count; i++) {
				(units[i] as RoomUnit).StartGaze(pos);
			}
		}
	}
	public void EndGaze() {
		bool flag = false;
		List<SeriesUnit> units = seriesView.SeriesUnits;
		for (int i = 0; i < units.Count; i++) {
			System.Action callback = null;
			RoomUnit unit = units[i] as RoomUnit;
			// Affordability is checked against the balance before any gift in this loop has been
			// paid.
			if (unit.IsInnerRareOden && IsEnoughRareOden()) {
				flag = true;
				callback = ()=>
				{
					GiftRareOden(unit.GroupId);
					mGiftRareOden.EndNeedRareOden();
					mGiftRareOden.SetRaycastTarget(true);
					mbGaze = false;
				};
			}
			unit.EndGaze(callback);
		}
		// When a gift is pending, mbGaze and the raycast stay blocked until the unit's callback
		// runs.
		if (flag) {
			mGiftRareOden.SetRaycastTarget(false);
		} else {
			mGiftRareOden.EndNeedRareOden();
			mbGaze = false;
		}
	}
	void GiftRareOden(int groupId)
	{
		GlobalData gd = GlobalData.Get();
		bool mbStoryOpen = false;
		bool mbLevelUp = false;
		// Cost comes from the current level's data, while the level-up threshold below comes from
		// level + 1; a zero cost adds no id to the pending list.
		int oden = GetNeedRareOden();
		if (oden > 0) {
			mGroupIdList.Add(groupId);
		}
		// Spends locally before any server call; the server's values overwrite level and exp
		// later.
		gd.addOden(-oden);
		gd.pocket_money_exp += oden;
		RoomGiftOdenData.Data data = GetGiftOdenData(gd.pocket_money_lv + 1);
		if (data.IsOverNeedOden(gd.pocket_money_exp)) {
			gd.pocket_money_lv++;
			// Sends pending gifts only on a level-up here; leaving the scene sends the rest.
			ConnectGiftRareOden();
			if (RoomLvUpStoryData.HasData(gd.pocket_money_lv)) {
				mbStoryOpen = true;
			}
			mbLevelUp = true;
		}
		mPocketMoney.SetTextNeedLvUp(GetGiftOdenData(gd.pocket_money_lv + 1).GetOverNeedOden(gd.pocket_money_exp));

		// A story unlock shows every story entry for the new level and clears the played words;
		// otherwise one word for this group and level is shown and recorded.
		if (mbStoryOpen) {
			List<RoomLvUpStoryData.Data> storyDatas = RoomLvUpStoryData.GetDataAll(gd.pocket_money_lv);
			List<ModalRoomStory.Data> mrsds = new List<ModalRoomStory.Data>();
			for (int i = 0; i < storyDatas.Count; i++) {
				mrsds.Add(new ModalRoomStory.Data(storyDatas[i].group_id, storyDatas[i].word));
			}
			ModalRoomStory.Open(mrsds, mbLevelUp);
			gd.DeleteRoomPlayedWords();
		} else {
			RoomLvUpWordData.Data wordData = RoomLvUpWordData.GetData(gd.pocket_money_lv, groupId);
			ModalRoomStory.Open(new ModalRoomStory.Data(wordData.group_id, wordData.word), mbLevelUp);
			gd.AddRoomPlayedWords(groupId, wordData.id);
			if (mbLevelUp) {
				gd.SaveRoomPlayedWords();
			}
		}

		// The mission id is offset by group, e.g. group 2 counts toward ROOM_1 + 2.
		GlobalData.Get().mission_user_local_data.AddCount((int)MissionFlagKind.MISSION_FLAG_KIND.ROOM_1 + groupId);
	}
	void ConnectGiftRareOden()
	{
		if (mNowOdenNum == GlobalData.Get().getOden()) {
			return;
		}
		// Also guarantees the id string below has a trailing comma to remove.
		if (mGroupIdList.Count <= 0) {
			return;
		}
		if (APIConnector.Instance.nowConnecting || APIConnector.Instance.waitConnectCount > 0) {
			return;
		}
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// For ids {3, 5} this builds "[3,5," and then "[3,5]".
		string ids = "[";
		for (int i = 0; i < mGroupIdList.Count; i++) {
			ids += mGroupIdList[i] + ",";
		}
		ids = ids.Remove(ids.Length - 1) + "]";
		dict.Add("group_ids", ids);
		APIConnector.Instance.WWW(
			UrlDefine.Get(UrlDefine.Kind.USER_ROOM_GIFT_ODEN),
			dict,
			(str)=>
			{
				// Only success clears the pending ids, so they stay queued for a later call
				// otherwise.
				mGroupIdList.Clear();
				GlobalData gd = GlobalData.Get();
				JSONObject json = new JSONObject(str);
				bool bLvUp = bool.Parse(json.GetField("level_up").ToString());
				gd.pocket_money_lv = json.GetFieldAsInt("money_lv");
				gd.pocket_money_exp = json.GetFieldAsInt("total_gift");
				SetPocketMoney();
				mGiftRareOden.EndNeedRareOden();
				mNowOdenNum = gd.getOden();
			},
			null
		);
	}

	public void TouchMother() {
		if (seriesView.touchedActionButton()) {
			return;
		}
		// Ignores the tap while any request is running or queued.
		if (APIConnector.Instance.nowConnecting || APIConnector.Instance.waitConnectCount > 0) {
			return;
		}
		if (!GlobalData.Get().is_receive_pocket_money) {
			return;
		}
		APIConnector.Instance.WWW(
			UrlDefine.Get(UrlDefine.Kind.USER_ROOM_POCKET_MONEY),
			null,
			(str)=>
			{
				JSONObject json = new JSONObject(str);
				JSONObject reward = json.GetField("reward");
				// With no reward in the response nothing changes and the mother stays visible.
				if (reward != null) {
					GlobalData gd = GlobalData.Get();
					gd.is_receive_pocket_money = false;
					mUIMotherEmotion.SetActive(true);
					MyTween.Add(mUIMotherEmotion, 0.5f, 0.2f, MyTween.Loop.ONCE).FadeOut();
					MyTween mt = MyTween.Add(mUIMother, 0.5f, 0.2f, MyTween.Loop.ONCE).FadeOut();
					mt.OnFinish = ()=>{
						mUIMother.SetActive(false);
					};
					int itemType = reward.GetFieldAsInt("item_type");
					int amount = reward.GetFieldAsInt("amount");
					GameStrings gs = GameStrings.GetInstance();
					// "#,0" adds thousands separators, e.g. 12345 becomes "12,345".
					ModalItemGet.Open(
						gs.GetString("TODAY_POCKET_MONEY_TITLE"),
						string.Format(gs.GetString("TODAY_POCKET_MONEY_MESSAGE"), amount.ToString("#,0"), ItemData.GetNameByCategory(itemType, 0)),
						itemType,
						amount);
				}
			},
			null
		);
	}

	public void TouchRoomTeam() {
		if (!ButtonEnable || mbConnect) {
			return;
		}
		// Pending gifts are sent and played words saved before the scene load starts.
		mbConnect = true;
		ConnectGiftRareOden();
		GlobalData.Get().SaveRoomPlayedWords();
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
		SceneTransition.Instance.LoadLevel("RoomTeam");
	}

	public void ToucheButtonMovie() {
		if (!ButtonEnable || mbConnect) {
			return;
		}
		if (mMovieButtonManager != null) {
			// Resets mNowOdenNum so oden changed by the modal alone is not treated as unsent gift
			// spending.
			mMovieButtonManager.OpenSelectModal(()=> {
				mGiftRareOden.EndNeedRareOden();
				mNowOdenNum = GlobalData.Get().getOden();
			});
		}
	}

	public void TouchBack() {
		if (!ButtonEnable || mbConnect) {
			return;
		}
		mbConnect = true;
		ConnectGiftRareOden();
		GlobalData.Get().SaveRoomPlayedWords();
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		SceneTransition.Instance.LoadLevel("Map");
	}

	/// <summary>
	/// Waits one frame, turns on the UI camera, then waits while the fade zoom object is active
	/// before deciding on the tutorial.
	/// </summary>
	IEnumerator _WaitFading()
	{
		yield return null;
		mUICamera.SetActive(true);
		var obj = GameObject.Find("FadeCanvas/ImageZoom");
		if (obj != null) {
			while (obj.activeSelf) {
				yield return null;
			}
		}
		if (GlobalData.Get().room_tutorial_flag == 1) {
			mbButtonEnable = true;
			yield break;
		}
		List<Sprite> spriteList = new List<Sprite> ();
		spriteList.Add (SpriteManager.GetSprite (SpriteManager.Atlas.Room, "room_tutorial_01", "/room_tutorial"));
		// Buttons stay disabled until the tutorial closes; the flag is then saved so it never
		// shows again.
		ModalCommonTutorial.OpenWithCallback (
			spriteList,
			null,
			()=>{
				mbButtonEnable = true;
				GlobalData.Get().room_tutorial_flag = 1;
				GlobalData.Get().RoomTutorialSave();
			},
			null
		);
	}

	public void TouchCamera() {
		if (seriesView.touchedActionButton()) {
			return;
		}
		seriesView.SetPauseUnitAll(true);
		mUIParent.SetActive(false);
		CopyRightImage.gameObject.SetActive (true);
		CaptureScreenShot.Create(
			()=>
			{
				seriesView.SetPauseUnitAll(false);
				mUIParent.SetActive(true);
				CopyRightImage.gameObject.SetActive (false);
				mCameraFade.gameObject.SetActive(true);
				mCameraFade.SetAlpha(1.0f);
				MyTween mt = MyTween.Add(mCameraFade.gameObject, 1.0f, 0.0f, MyTween.Loop.ONCE).FadeOut();
				mt.OnFinish = ()=>{
					mCameraFade.gameObject.SetActive(false);
				};
				SoundManager.Instance.playSe(SoundManager.SE.CAMERA);
			}
		);
	}
}

/// <summary>
/// Reports a touch as already handled whenever the room manager's buttons are disabled, so units
/// ignore input during fades, tutorials, gazes and movies.
/// </summary>
public class RoomSeriesView : SeriesView
{
	public override bool touchedActionButton()
	{
		if (base.touchedActionButton()) {
			return true;
		}
		return !RoomSceneManager.instance.ButtonEnable;
	}
}
