/*
 * Drives the character library screen by switching which panel is active: a group grid, a
 * character list for one group, a single-character view, and a series list with its detail view.
 * Start builds the group cells. Tapping a group calls CharaListSet, which fills charaDataList.
 * Tapping a character or an arrow then calls CharaViewSet with an index into that same list, so
 * the list must be filled before any view or arrow call. The character view either scales motion
 * sprites into charaImage or, when no image is assigned, reuses one UnitBase object, and
 * TouchNextAnime steps through motions in either mode. Voice buttons read and update per-unit
 * voice lock states, and the series view can request event story data from the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LibrarySceneManager : MonoBehaviour
{
	public Transform charaGroupListParent;
	public Transform charaListParent;
	public RectTransform seriesListParent;
	public GameObject charaGroupList;
	public GameObject charaList;
	public GameObject charaView;
	public GameObject seriesList;
	public SeriesView seriesView;
	public Image seriesCompButton;
	public Image listChangeButton;
	
	public Image charaGroupName;
	public Text charaNameText;
	public Text charaDescription;
	public Image charaImage;
	[SerializeField] protected Image image_shadow_;
	[SerializeField] protected GameObject chara_anchor_;
	/// <summary>
	/// Group ids that get their own cell. Every other id from 1 to CHARA_GROUP_NUMBER is merged
	/// into the extra group with id 0.
	/// </summary>
	private List<int> setGroupIds = new List<int>{ 1, 2, 3, 4, 5, 6, 12, 13, 14, 15, 16 };
	/// <summary>
	/// One flag per motion number 0 to 4. The flags are reset when a character whose group passes
	/// IsYongin is opened, and each is set as its motion is shown.
	/// </summary>
	private List<bool> motionDispFlags = new List<bool>{ false, false, false, false, false };
	/// <summary>
	/// Characters of the currently opened group. now_chara_index and the list-cell click handlers
	/// index into it.
	/// </summary>
	private List<UnitBaseData.Data> charaDataList = new List<UnitBaseData.Data>();
	/// <summary>
	/// Stays -1 until a character is first shown.
	/// </summary>
	private int now_chara_index = -1;
	/// <summary>
	/// Scale applied to each motion sprite's native size. CharaViewSet resets it to 1 and only
	/// lowers it.
	/// </summary>
	private float now_chara_rate = 1f;
	/// <summary>
	/// Current motion number: 0 to 4 in sprite mode, and 1, 3 or 5 in UnitBase mode.
	/// </summary>
	private int state = 0;
	private UnitBase unit = null;
	private UnitData now_unit = null;
	/// <summary>
	/// Group id last opened, with 0 for the merged group. It is reused when returning from the
	/// character view.
	/// </summary>
	private int mNowGroup = 0;
	/// <summary>
	/// Group cell count, taken once from the first build.
	/// </summary>
	private int mGroupCount = 0;
	public SwipeManager swipe = null;
	
	public GameObject mConditionViewWindow;
	public GameObject buttonRight;
	public GameObject buttonLeft;
	public GameObject buttonArrowRight;
	public GameObject buttonArrowLeft;
	/// <summary>
	/// Event id of the series last opened. Values below 1 mean the series has no story menu.
	/// </summary>
	private int siriesStoryEventId = 0;
	/// <summary>
	/// Name suffix per motion number. Its count also caps how many motions GetMotionSprite returns.
	/// </summary>
	private static readonly ReadOnlyCollection<string> kSuffixes = Array.AsReadOnly(new string[]
	{
		"_202",
		"_201",
		"_301",
		"_401",
		"_501",
	});
	protected bool is_floating_ = false;              //フワフワしているユニットかどうか
	[SerializeField] protected Rides.TextureAtlasPivotAttach pivot_attach_image_;    //画像のピボットを補正するための座標
	[SerializeField] protected Rides.TextureAtlasPivotAttach pivot_attach_shadow_;   //影のピボットを補正するための座標
	private static readonly float kCharacterShowableHeight = 470f;    //キャラの画像を表示するの使用できるピクセルの高さ

	private bool isCompMode = false;

	void Awake()
	{
		if( GlobalData.Get().chapter_data.Count <= 0 )
		{
			//チャプターデータの読み込みに失敗していたらタイトルに戻す
			SceneManager.LoadScene("Title");
		}
		if(GameObject.Find("ImageConditionWindow") != null)
		{
			// Found once here and hidden. TouchButtonConditionWindowClose later hides it again.
			mConditionViewWindow = GameObject.Find ("ImageConditionWindow");
			mConditionViewWindow.SetActive(false);
		}
		
		// キャラライブラリに情報を更新
		GlobalData.Get().updateEnemyLibrary();
	}

	void Start()
	{
		if(UserUnitVoices.CheckReleaseVoice())
		{
			ModalMessage.Open(GameStrings.GetInstance().GetString("VOICE_RELEASE_TITLE"), GameStrings.GetInstance().GetString("VOICE_RELEASE_TEXT"));
		}
		CharaGroupSet();
		charaList.SetActive(false);
		charaView.SetActive(false);
		seriesList.SetActive(false);
		seriesView.gameObject.SetActive(false);
		charaGroupList.SetActive(true);
		listChangeButton.transform.parent.gameObject.SetActive(true);
		GlobalData.Get().pauseFlag = false;
		GlobalData.Get().gameEndFlag = false;
		// Swipes go through SwipeWindow to TouchArrowButton.
		swipe.SetDelegate(SwipeWindow);
		// The two side buttons bob 82 units back and forth in a ping-pong loop, moving in opposite
		// directions.
		MyTween.Add( buttonLeft, 1.0f, 0.0f, MyTween.Loop.PING_PONG_LOOP ).Move2D( new Vector2( 82.0f, 0.0f ), null );
		MyTween.Add( buttonRight, 1.0f, 0.0f, MyTween.Loop.PING_PONG_LOOP ).Move2D( new Vector2( -82.0f, 0.0f ), null );
		if( null != chara_anchor_ )
		{
			chara_anchor_.SetActive( true );
		}
		// Overwrites any inspector value. CharaListSet toggles these arrows, so charaView must
		// contain children with these names.
		buttonArrowLeft = charaView.transform.FindChild( "ButtonLeftArrow" ).gameObject;
		buttonArrowRight = charaView.transform.FindChild( "ButtonRightArrow" ).gameObject;

		PeepOutCharaManager.Init( charaGroupList.transform.parent );
	}

	void AdfurikunIntersAdClose(int index) {
		Debug.Log("AdfurikunIntersAdClose");
	}
	
	void AdfurikunIntersAdNotDisplayed(int index) {
		Debug.Log("AdfurikunIntersAdNotDisplayed");
	}

	/// <summary>
	/// Builds the group cells in id order, then one merged cell. Each cell is greyed out when none
	/// of its characters is open per UnitOpenFlag; otherwise its lock icon is hidden.
	/// </summary>
	private void CharaGroupSet()
	{
		//キャラ群数
		var characterGroupCount = GlobalData.Get().CHARA_GROUP_NUMBER;
	
		//メイングループの生成
		for (var i = 1; i <= characterGroupCount; i++)
		{
			//セットリストに含まれていない場合
			if (false == setGroupIds.Contains(i))
			{
				continue;
			}
			//キャラグループセルの生成
			var cell = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Lib/CharaGroupCell")) as GameObject;
			cell.transform.SetParent(this.charaGroupListParent);
			cell.transform.localScale = Vector3.one;

			//ボタンにリスナーを登録
			var id = i;
			var button= cell.GetComponentInChildren<Button>();
			button.onClick.AddListener(() => 
			{
				SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
				CharaListSet(id);
			});

			//グループに含まれるキャラクター群を取得
			var charaDataList = UnitBaseData.GetListByGroupID(id);
			//存在しているキャラクター群に絞る
			var existCharaCount = charaDataList.FindAll(c => GlobalData.Get().UnitOpenFlag(c.unit_id, c.kind)).Count;
			//グレーアウト処理(指定グループの実在ユニットが一件も存在しなかったら)
			if (existCharaCount == 0)
			{
				button.interactable = false;
			}
			else
			{
				//鍵アイコンの非表示化(非表示化の上だと良くない)
				var lockObj = cell.transform.FindChild("ImageLock");
				if(lockObj)
				{
					lockObj.gameObject.SetActive(false);
				}
			}

			// Shows the cell's new mark when any open character in the group has a voice in state
			// 2.
			ActiveNewIcon( cell.transform.FindChild( "Button" ).gameObject, charaDataList );

			//キャラクター画像の差し替え
			var image = button.GetComponent<Image>();
			// D2 pads to two digits, so group 5 loads "library_05".
			image.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.CharaGroup, "library_" + id.ToString("D2") );
		}
		//その他グループを作成
		if (setGroupIds.Count < characterGroupCount)
		{
			var cell = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Lib/CharaGroupCell")) as GameObject;
			cell.transform.SetParent(this.charaGroupListParent);
			cell.transform.localScale = Vector3.one;

			//ボタンにリスナーを登録
			var button = cell.GetComponentInChildren<Button>();
			button.onClick.AddListener(() => 
			{
				SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
				// Group 0 tells CharaListSet to gather the merged groups.
				CharaListSet(0);
			});

			//その他グループのキャラクターリストを作成
			var charaDataList = new List<UnitBaseData.Data>();
			for (var i = 1; i <= characterGroupCount; i++)
			{
				//既にセットリストに含まれている場合は
				if( true == setGroupIds.Contains( i ) )
				{
					continue;
				}
				//追加登録
				charaDataList.AddRange( UnitBaseData.GetListByGroupID( i ) );
			}
			//存在しているキャラクター群に絞る
			var existCharaCount = charaDataList.FindAll(c => GlobalData.Get().UnitOpenFlag(c.unit_id, c.kind)).Count;
			//グレーアウト処理(指定グループの実在ユニットが一件も存在しなかったら)
			if (existCharaCount == 0)
			{
				button.interactable = false;
			}
			else
			{
				//鍵アイコンの非表示化(非表示化の上だと良くない)
				var lockObj = cell.transform.FindChild("ImageLock");
				if(lockObj)
				{
					lockObj.gameObject.SetActive(false);
				}
			}

			ActiveNewIcon( cell.transform.FindChild( "Button" ).gameObject, charaDataList );

			//画像差し替え
			var image = button.GetComponent<Image>();
			image.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.CharaGroup, "library_00" );
		}
		// Keeping the first count means later rebuilds are not skewed by old cells, which
		// DestroyObject only removes at the end of the frame.
		if( mGroupCount == 0 )
		{
			mGroupCount = charaGroupListParent.childCount;
		}
		var size = charaGroupListParent.GetComponent<RectTransform>().sizeDelta;
		// Width in 250-unit columns. 12 cells give 12/3 + 0 = 4 columns (1000 wide); 11 cells give
		// 3 + 2 = 5 columns (1250 wide).
		size.x = Mathf.FloorToInt( mGroupCount / 3 + mGroupCount % 3 ) * 250;
		charaGroupListParent.GetComponent<RectTransform>().sizeDelta = size;
	}

	/// <summary>
	/// Fills charaDataList for the group, then updates the cells under charaListParent. Existing
	/// cells are reused by index and new ones are created past them.
	/// </summary>
	private void CharaListSet( int group_id )
	{
		mNowGroup = group_id;
		charaGroupList.SetActive(false);
		charaList.SetActive(true);
		listChangeButton.transform.parent.gameObject.SetActive(false);
		
		charaDataList.Clear();
		charaGroupName.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaGroup, "name_"+group_id.ToString("D2"));
		
		//library_groupcsvから情報を取得
		if(group_id == 0)
		{
			var characterGroupCount = GlobalData.Get ().CHARA_GROUP_NUMBER;
			for(var i = 1; i <= characterGroupCount; i++)
			{
				if( true == setGroupIds.Contains( i ) )
				{
					continue;
				}
				charaDataList.AddRange(UnitBaseData.GetListByGroupID(i));
			}
		}
		else
		{
			charaDataList = UnitBaseData.GetListByGroupID(group_id);
		}
		
		// Cells left from earlier calls. Indices below this count reuse them.
		var list_act = charaListParent.childCount;
		int lockCount = 0;
		for(var i = 0; i < charaDataList.Count; i++)
		{
			// 表示するキャラかどうか
			if(IsShow(charaDataList[i]) == false)
			{
				// lockCount counts entries that cannot be browsed: hidden ones and those whose
				// SetData returns false.
				++lockCount;
				if(i < list_act)
				{
					charaListParent.GetChild(i).gameObject.SetActive(false);
				}
			}
			else
			{
				if(i < list_act)
				{
					var cell = charaListParent.GetChild(i).gameObject;
					cell.SetActive(true);
					ActiveNewIcon( cell, charaDataList[i].kind, charaDataList[i].unit_id );
					//ボタン
					var button = cell.GetComponentInChildren<Button> ();
					// Reused cells drop their old handlers so one tap does not open several views.
					button.onClick.RemoveAllListeners ();
					// Copy of i for the handler. The handler reads charaDataList when tapped, so
					// it sees whatever list is current at that time.
					var index = i;
					button.onClick.AddListener(() => {

						CharaViewSet(index);
						//新バージョン
						var iconpas = GetComponent<LibraryUnlockStateIcon>();
						iconpas.EnablePlayVoiceButton(true);
						iconpas.ChangeCharacter(charaDataList[index].kind, charaDataList[index].unit_id, true);
					});
					//情報書き換え
					var comp = cell.GetComponent<CharaListCell>();
					
					bool bRet = comp.SetData( charaDataList[ index ].unit_id, charaDataList[ index ].kind );
					//見つからなかった場合は
					if( false == bRet )
					{
						++lockCount;
					}
				}
				else
				{
					var cell = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Lib/CharaListCell")) as GameObject;
					ActiveNewIcon( cell, charaDataList[i].kind, charaDataList[i].unit_id );
					cell.transform.SetParent(this.charaListParent);
					cell.transform.localScale = Vector3.one;
					// ボタン
					var button = cell.GetComponentInChildren<Button>();
					Debug.Log ("chara view set : " + i);
					var index = i;
					button.onClick.AddListener(() => {

						CharaViewSet(index);
						//新バージョン
						var iconpas = GetComponent<LibraryUnlockStateIcon>();
						iconpas.EnablePlayVoiceButton(true);
						iconpas.ChangeCharacter(charaDataList[index].kind, charaDataList[index].unit_id, true);
					});
					// 情報書き換え
					var comp = cell.GetComponent<CharaListCell>();
					
					bool bRet = comp.SetData( charaDataList[index].unit_id, charaDataList[index].kind );
					//見つからなかった場合は
					if( false == bRet )
					{
						++lockCount;
					}
				}
			}
		}
		
		// Example: 6 entries with 4 locked leave 2 browsable, so the arrows show; with 5 locked
		// they hide.
		if(charaDataList.Count - lockCount <= 1)
		{
			buttonArrowLeft.SetActive(false);
			buttonArrowRight.SetActive(false);
		}
		else
		{
			buttonArrowLeft.SetActive(true);
			buttonArrowRight.SetActive(true);
		}
		
		// 余っている行を非表示にしておく
		if(list_act > charaDataList.Count - 1)
		{
			for(var i = list_act - 1; i >= charaDataList.Count; i--)
			{
				charaListParent.GetChild(i).gameObject.SetActive(false);
			}
		}
		var size = charaListParent.GetComponent<RectTransform>().sizeDelta;
		// Content width is 150 per shown entry, so 7 shown entries give 1050.
		size.x = charaDataList.FindAll(c => c.show_flg == 1).Count * 150;
		charaListParent.GetComponent<RectTransform>().sizeDelta = size;
	}

	/// <summary>
	/// Shows the character at index in charaDataList, either as motion sprites in charaImage or
	/// through the single UnitBase object, and sets the name and description texts.
	/// </summary>
	private void CharaViewSet(int index)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		charaGroupList.SetActive(false);
		charaList.SetActive(false);
		charaView.SetActive(true);

		now_chara_index = index;
		var data = charaDataList[index];
		var unitData = GlobalData.Get ().GetUnitData (data.unit_id, data.kind);
		// Opening such a character adds a mission count and clears the motion flags, so all five
		// motions must be shown again in this view.
		if( UnitGroupData.IsYongin( unitData.group_id ) )
		{
			// 傭人生存ミッションのカウント集計
			GlobalData.Get().mission_user_local_data.AddCount(MissionTypeData.eMissionType.DISP_LIB_YONGIN);

			for( int i = 0;i < motionDispFlags.Count;i ++ )
			{
				motionDispFlags[ i ] = false;
			}
		}

		if (charaImage != null)     // 直接画像を取ってくるやり方
		{
			now_unit = unitData;
			is_floating_ = UnitManager.IsFloatingUnit((int)now_unit.move_type);
			// Reset before the loop because the rate only ever shrinks.
			now_chara_rate = 1.0f;

			{
				Sprite sprite;
				// The loop ends at the first missing motion sprite, or after the five suffixes,
				// when GetMotionSprite returns null.
				for (int i = 0; ; ++i)
				{
					sprite = GetMotionSprite(i);
					if (sprite == null)
					{
						break;
					}

					var size = (Vector2)sprite.bounds.size;
					// Fits the tallest motion into 470. A sprite 5.2 high with pivot y 20 gives
					// 470 / (520 - 20) = 0.94.
					float rate = kCharacterShowableHeight / (size.y * 100f - sprite.pivot.y);
					if (rate < now_chara_rate)
					{
						now_chara_rate = rate;
					}
				}
			}

			if (null != image_shadow_)
			{
				// The shadow is shown only for floating units, and SetCharaMotion only updates it
				// then.
				image_shadow_.gameObject.SetActive(is_floating_);
			}

			SetCharaMotion(0);
			state = 0;
		}
		else
		{
			// An existing object is reinitialised with the new data. This path clears loaded
			// sprites, unloads unused assets and returns after setting the texts.
			if(unit != null)
			{
				unit.unitData = unitData;
				unit.Init ();
				unit.setState (1);
				state = 1;

				charaNameText.text = data.name;
				charaDescription.text = data.info;
				SpriteLoader.ClearSprite();
				Resources.UnloadUnusedAssets();
				return;
			}
			else
			{
				// Created once and anchored by its bottom centre, 170 above the bottom centre of
				// the view.
				unit = UnitBase.createObject(new Vector2 (0.0f,0.0f),charaView.transform, unitData, 1, 0);
				unit.fixPos = true;
				var rect = unit.GetComponent<RectTransform>();
				rect.pivot = new Vector2(0.5f, 0.0f);
				rect.anchorMax = rect.pivot;
				rect.anchorMin = rect.pivot;
				rect.anchoredPosition = new Vector2(0.0f, 170.0f);
			}

			unit.setState(1);
			state = 1;
			// Sibling index 0 draws it behind the view's other children.
			unit.transform.SetSiblingIndex(0);
			unit.gameObject.name = "MotionChara";
		}
		
		charaNameText.text = data.name;
		charaDescription.text = data.info;
	}

	public void TouchButtonBackToTop()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		
		charaView.SetActive(false);
		charaList.SetActive(false);
		listChangeButton.transform.parent.gameObject.SetActive(true);
		charaGroupList.SetActive(true);
		// Cells are destroyed and rebuilt so lock and new marks reflect the current state.
		foreach (Transform t in charaGroupListParent)
		{
			DestroyObject( t.gameObject );
		}
		
		CharaGroupSet();
	}

	public void TouchButtonBackToCharaList()
	{
		// Releases the sprites and motion bundles loaded for the view before rebuilding the list
		// for mNowGroup.
		SpriteLoader.ClearSprite();
		AssetManager.instance.ClearCharaMotionTemporaryAssetBundles();
		Resources.UnloadUnusedAssets();
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		GetComponent<LibraryUnlockStateIcon>().ClosemCastName();

		charaView.SetActive(false);
		charaGroupList.SetActive(false);
		charaList.SetActive(true);
		
		CharaListSet( mNowGroup );
		GetComponent<LibraryUnlockStateIcon>().EnablePlayVoiceButton(false);
	}

	public void TouchButtonSeriesList()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		
		// A second tap toggles back to the group list.
		if(seriesList.activeSelf)
		{
			seriesList.SetActive(false);
			charaGroupList.SetActive(true);
			listChangeButton.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, "series_bt");
			return;
		}
		
		// Panels are built on the first open and kept for later taps.
		if(seriesListParent.childCount == 0)
		{
			var actCount = 0;
			// Built from the last series index down, so the highest index comes first.
			for( var i = SeriesData.Length - 1; i >= 0; --i )
			{
				var cell = Instantiate( SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad( "Prefabs/Lib/SeriesPanel" ) ) as GameObject;
				cell.transform.SetParent( seriesListParent );
				cell.transform.localScale = Vector3.one;
				var comp = cell.GetComponent< SeriesPanel >();
				if( null == comp )
				{
					continue;
				}
				// Tapping a panel calls TouchButtonSeriesView with that panel's id.
				comp.tapSeriesPanel = TouchButtonSeriesView;
				if( comp.SetData( i ) )
				{
					++actCount;
				}
			}

			var size = seriesListParent.GetComponent<RectTransform>().sizeDelta;
			// Columns of three, rounded up. 7 active panels give 2 + 1 = 3 columns, 780 wide.
			size.x = Mathf.FloorToInt( actCount / 3 + ( ( actCount % 3 > 0 ) ? 1 : 0 ) ) * 260;
			seriesListParent.GetComponent<RectTransform>().sizeDelta = size;
		}
		
		listChangeButton.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, "charalook_bt");
		charaGroupList.SetActive(false);
		seriesList.SetActive(true);
	}

	public void TouchButtonSeriesView( int seriesID)
	{
		SeriesData.Data data = SeriesData.GetData(seriesID);
		siriesStoryEventId = data.event_id;
		// Only series with event id 1 or more get the story menu. The series view is shown right
		// after the story request is made.
		if(siriesStoryEventId>=1)
		{
			GetComponent<SiriesStory>().EnableStoryMenu(true);
			GetComponent<SiriesStory>().EnablePlayStoryButton(false);
			GetComponent<SiriesStory>().ShowPlayStoryButton(siriesStoryEventId);
			LoadEventStory(siriesStoryEventId);
		}
		
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		seriesView.SetView(seriesID);
		seriesView.gameObject.SetActive(true);
	}

	private void LoadEventStory(int eventID)
	{
		string event_story = string.Empty;
		
		// Event data is zero-based here, so event 3 loads index 2.
		GlobalData.Get().EventDataLoad(eventID-1);

		var sendData = new Dictionary<string, string>();
		sendData.Add("chapter_id", "1");
		sendData.Add("event_id", eventID.ToString());
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.STORY_CHAPTER), sendData, (str2) =>
		{
			if( string.IsNullOrEmpty( str2 ) )
			{
				//読み込んだストーリーが空なら実行しない
				return;
			}
			// Drops the response's first and last characters and rewraps the rest. "[a,b]" becomes
			// "a,b"; event_story becomes ",a,b"; the leading comma is then removed and brackets
			// are added, giving "[a,b]".
			var buff = str2.Remove(str2.Length - 1);
			buff = buff.Remove(0, 1);

			// ストーリーを入れる
			event_story += "," + buff;

			// [] をつける
			event_story = event_story.Remove(0, 1);
			event_story = "[" + event_story + "]";

			// イベントストーリー読み込み
			StoryData.GetInstance().LoadAddFromJSON_Event( event_story );

			// ローカルチャプター読み込み
			var chapterNum = GlobalData.Get().CHAPTER_NUMBER;
			// Reloads local story chapters 1 to CHAPTER_NUMBER after the event story is added.
			for( var i = 0;i < chapterNum;++i ) {
				StoryData.GetInstance().LoadLocalData( i + 1 );
			}

			GlobalData.Get().EventStoryLoad();
		}, null);
	}

	public void TouchButtonSeriesCompMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		if (true == isCompMode) {
			// Leaving comp mode reactivates every panel and sizes the list by the total child
			// count.
			int num = seriesListParent.childCount;
			for (int i = 0; i < num; i++) {
				Transform trans = seriesListParent.GetChild (i);
				if (false == trans.gameObject.activeSelf) {
					trans.gameObject.SetActive (true);
				}
			}
			// サイズ再調整
			var size = seriesListParent.GetComponent<RectTransform>().sizeDelta;
			size.x = Mathf.FloorToInt( num / 3 + ( ( num % 3 > 0 ) ? 1 : 0 ) ) * 260;
			seriesListParent.GetComponent<RectTransform>().sizeDelta = size;
			seriesCompButton.sprite = SpriteManager.GetSprite (SpriteManager.Atlas.None, "comp_off", "library/library");
			isCompMode = false;
		} else {
			// シリーズ情報
			var ary = seriesListParent.GetComponentsInChildren< SeriesPanel >();

			// Starts at the panel count and drops one per incomplete panel. 9 panels with 4
			// incomplete leave 5, giving 2 columns (520 wide).
			int nCompListCnt = ary.Length;
			foreach( var comp in ary )
			{
				// コンプリートしたシリーズのみを表示する
				if( comp.IsComplete == false ) {
					comp.gameObject.SetActive( false );
					--nCompListCnt;
				}
				
			}
			// サイズ再調整
			var size = seriesListParent.GetComponent<RectTransform>().sizeDelta;
			size.x = Mathf.FloorToInt( nCompListCnt / 3 + ( ( nCompListCnt % 3 > 0 ) ? 1 : 0 ) ) * 260;
			seriesListParent.GetComponent<RectTransform>().sizeDelta = size;
			seriesCompButton.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "comp_on", "library/library");
			isCompMode = true;
		}
	}
	
	public void TouchButtonBack()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
	}

	public void TouchButtonConditionWindowClose(){
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		mConditionViewWindow.SetActive(false);
	}
	
	public void TouchArrowButton(int diff)
	{
		// Wraps around. In a 5-entry list, index 4 plus 1 becomes 0, and index 0 minus 1 becomes
		// 4.
		var index = now_chara_index + diff;
		if(index < 0)
		{
			index = charaDataList.Count - 1;
		}
		if(index > charaDataList.Count - 1 )
		{
			index = 0;
		}
		
		now_chara_index = index;
		// Entries that are not open or not shown are skipped by stepping again in the same
		// direction.
		if(GlobalData.Get().UnitOpenFlag(charaDataList[index].unit_id, charaDataList[index].kind) == false || IsShow(charaDataList[index]) == false)
		{
			TouchArrowButton(diff);
		}
		else
		{
			CharaViewSet(index);
			GetComponent<LibraryUnlockStateIcon>().ChangeCharacter(charaDataList[index].kind, charaDataList[index].unit_id, true);
		}
	}

	public void TouchVoiceButton(int iVoiceType)
	{
		var data = BattleVoices.Get(now_unit.kind, now_unit.id);
		// Kind 2 units play any voice with a positive id, with no lock check.
		if(now_unit.kind == 2)
		{
			if( 0 < Voices.Get( data.VoiceId[ iVoiceType ] ).VoiceId )
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(now_unit.kind, now_unit.id, (BattleVoices.Pattern)iVoiceType, true);
			}
		}
		else
		{
			var unitdata = UserUnitVoices.Get (now_unit.id, now_unit.kind);
			//ロックされたボイスまたは状態が0だったらなにもしない。
			if( null == unitdata.VoiceLocks || BattleVoices.Get (now_unit.kind, now_unit.id).VoiceId[iVoiceType] <= 0 )
			{
				SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
				return;
			}
			var ublunlockVoice = UserUnitVoices.Get(data.UnitId, data.Kind);
			// State 1 shows the unlock condition instead of playing.
			if(ublunlockVoice.VoiceLocks[iVoiceType] == 1)
			{
				string voiceTitle = GameStrings.GetInstance().GetString (string.Format ("VOICE_{0:00}", iVoiceType + 1));
				ModalCondition.Open( voiceTitle + GameStrings.GetInstance().GetString("CONDITION_TITLE"), GetComponent<LibraryConditionWindow>().GetText(BattleVoices.Get(data.Kind, data.UnitId),iVoiceType) );
				
			}
			else if (UserUnitVoices.Get (data.UnitId, data.Kind).VoiceLocks [iVoiceType] == 2)
			{
				// State 2 is treated as a first play. It clears the new mark, reports the play to
				// the server, stores 3 locally and plays the voice.
				GetComponent<LibraryUnlockStateIcon>().CloseNewIcon(iVoiceType);
				var sendData = new Dictionary<string, string>();
				// Server ids are one-based, so local kind 0 and id 6 are sent as 1 and 7.
				sendData.Add("kind", (now_unit.kind + 1).ToString());
				sendData.Add("unit_id", (now_unit.id + 1).ToString());
				sendData.Add("voice_lock", (iVoiceType + 1).ToString());
				SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get( UrlDefine.Kind.VOICE_FIRST_PLAY ), sendData, null, null);	
				var userUnit = UserUnitVoices.Get(now_unit.id, now_unit.kind);
				userUnit.VoiceLocks[iVoiceType] = 3;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(now_unit.kind, now_unit.id, (BattleVoices.Pattern)iVoiceType, true);				
			}			
			else if(UserUnitVoices.Get(data.UnitId, data.Kind).VoiceLocks[iVoiceType] == 3)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(now_unit.kind, now_unit.id, (BattleVoices.Pattern)iVoiceType, true);
			}
		}
	}
	
	private void UpdateUserUnitVoice()
	{
		var sendData = new Dictionary<string, string>();
		sendData.Add("kind", (now_unit.kind + 1).ToString());
		sendData.Add("unit_id", (now_unit.id + 1).ToString());
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.VOICE_ONE), sendData, UpdateUserUnitVoiceState, null);
	}
	
	private void UpdateUserUnitVoiceState(string iJsonString)
	{
		// Reverses the one-based send by subtracting 1 from kind and unit_id. It creates a
		// seven-slot record when none exists, then copies voice_lock_1 to voice_lock_7 into slots
		// 0 to 6.
		var data = new JSONObject(iJsonString);
		var kind = data.GetFieldAsInt("kind") -1;
		var id = data.GetFieldAsInt("unit_id") - 1;
		var userunitvoice = UserUnitVoices.Get(id, kind );
		if(userunitvoice.VoiceLocks == null || userunitvoice.VoiceLocks.Length == 0)
		{
			userunitvoice.VoiceLocks = new int[7];
			userunitvoice.Id = 0;
			userunitvoice.Kind = kind;
			userunitvoice.UnitId = id;
			// Example key: unit 6 with kind 1 gives 7 * 10 + 1 = 71.
			userunitvoice.Key = (userunitvoice.UnitId+1)*10 +userunitvoice.Kind;
			UserUnitVoices.Add(userunitvoice);
		}
		for(int i  = 1; i <= 7; ++i)
		{
			userunitvoice.VoiceLocks[i-1] = data.GetFieldAsInt(string.Format("voice_lock_{0}", i));
		}
	}
	
	public void TouchNextAnime() {
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		if (charaImage != null)
		{
			// Sprite mode cycles motions 0 to 4.
			state = state + 1;
			if(state > 4) state = 0;

			SetCharaMotion(state);
		}
		else
		{
			state = state + 1;
			// UnitBase mode skips states 2 and 4, so it cycles 1, 3, 5, 1.
			if(state >= 6) state = 1;
			else if(state == 4 || state == 2) state = state + 1;

			unit.setState(state);
		}
	}

	private void SetCharaMotion(int no)
	{
		charaImage.sprite = GetMotionSprite(no);
		charaImage.SetNativeSize();
		var size = charaImage.rectTransform.sizeDelta;
		// Native size is scaled by the rate set in CharaViewSet. At 0.94, 400 by 600 becomes 376
		// by 564.
		size *= now_chara_rate;
		charaImage.rectTransform.sizeDelta = size;
		if (null != pivot_attach_image_)
		{
			pivot_attach_image_.AttachPivot();				//基座を補正
		}

		if (is_floating_)
		{
			image_shadow_.sprite = GetMotionShadowSprite(no);
			image_shadow_.SetNativeSize();
			size = image_shadow_.rectTransform.sizeDelta;
			size *= now_chara_rate;
			image_shadow_.rectTransform.sizeDelta = size;
			if (null != pivot_attach_shadow_)
			{
				pivot_attach_shadow_.AttachPivot();			//基座を補正
			}
		}

		var data = charaDataList[ now_chara_index ];
		var ud = GlobalData.Get ().GetUnitData ( data.unit_id, data.kind );
		if( UnitGroupData.IsYongin( ud.group_id ) )
		{
			// When FindIndex finds no false flag, all five motions have been shown, and the count
			// matching group ids 24 to 28 is added.
			motionDispFlags[ no ] = true;
			int nDispIdx = motionDispFlags.FindIndex(x => !x);
			if( -1 == nDispIdx )
			{
				// 傭人生存ミッションのカウント集計
				if( 24 == ud.group_id )
				{
					GlobalData.Get().mission_user_local_data.AddCount(MissionTypeData.eMissionType.DISP_LIB_YONGIN_SECOND_MOTION);
				}
				else if( 25 == ud.group_id )
				{
					GlobalData.Get().mission_user_local_data.AddCount(MissionTypeData.eMissionType.DISP_LIB_YONGIN_THIRD_MOTION);
				}
				else if( 26 == ud.group_id )
				{
					GlobalData.Get().mission_user_local_data.AddCount(MissionTypeData.eMissionType.DISP_LIB_YONGIN_RIGHT_MOTION);
				}
				else if( 27 == ud.group_id )
				{
					GlobalData.Get().mission_user_local_data.AddCount(MissionTypeData.eMissionType.DISP_LIB_YONGIN_CATCHER_MOTION);
				}
				else if( 28 == ud.group_id )
				{
					GlobalData.Get().mission_user_local_data.AddCount(MissionTypeData.eMissionType.DISP_LIB_YONGIN_PITCHER_MOTION);
				}
			}
		}
	}

	private string GetSpriteName()
	{
		// One-based kind followed by a three-digit one-based id. Kind 0 with id 6 gives "1007".
		int id = now_unit.id + 1;
		return (now_unit.kind + 1).ToString() + id.ToString("D3");
	}

	private Sprite GetMotionSprite(int no)
	{
		if (no >= kSuffixes.Count)
		{
			return null;
		}
		var spriteName = GetSpriteName();
		// For that unit, motion 0 asks for "chara_1007_202".
		return SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, "chara_" + spriteName + kSuffixes[no], spriteName);
	}

	private Sprite GetMotionShadowSprite(int no)
	{
		if (no >= kSuffixes.Count)
		{
			return null;
		}
		var spriteName = GetSpriteName();
		// The shadow sprite name is the motion name plus "_s".
		return SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, "chara_" + spriteName + kSuffixes[no] + "_s", spriteName);
	}

	private void SwipeWindow( Vector2 diff )
	{
	
		int index = 0;
		
		// Swipes of 100 units or less give 0, which re-shows the current character through
		// TouchArrowButton.
		if( diff.x < -100.0f ) {
			index = -1;
		}
		else if( diff.x > 100.0f ) {
			index = +1;
		}

		TouchArrowButton(index);
	}

	public UnitData GetNowUnitData() {
		return( this.now_unit );
	}

	/// <summary>
	/// Hides the cell's "ImageNew" child. It is shown again only when the unit is open and one of
	/// its seven voice slots is in state 2, which TouchVoiceButton treats as a first play.
	/// </summary>
	private void ActiveNewIcon( GameObject iObject, int iKind, int iId )
	{
		var tra = iObject.transform.FindChild("ImageNew");
		if(tra)
		{
			tra.gameObject.SetActive(false);
		}
		if(GlobalData.Get ().UnitOpenFlag(iId, iKind) == false)
		{
			return;
		}

		for(int i = 0; i < 7; ++i)
		{
			var data = BattleVoices.Get(iKind, iId); 
			// Missing voice ids or lock data end the check with the mark hidden.
			if(data.VoiceId == null || UserUnitVoices.Get(data.UnitId, data.Kind).VoiceLocks == null)
			{
				return;
			}
			if(UserUnitVoices.Get(data.UnitId, data.Kind).VoiceLocks[i] == 2)
			{
				if(tra)
				{
					tra.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Same check over a list: the mark shows if any open unit in the list has a voice in state 2.
	/// An entry without voice data ends the whole scan.
	/// </summary>
	private void ActiveNewIcon( GameObject iObject, List< UnitBaseData.Data > iList )
	{
		var tra = iObject.transform.FindChild("ImageNew");
		if(tra)
		{
			tra.gameObject.SetActive(false);
		}
		
		foreach( UnitBaseData.Data data in iList )
		{
			if(GlobalData.Get ().UnitOpenFlag( data.unit_id, data.kind) == false)
			{
				continue;;
			}
			
			for(int i = 0; i < 7; ++i)
			{
				var unitvoicedata = BattleVoices.Get(data.kind,data.unit_id); 
				if(unitvoicedata.VoiceId == null || UserUnitVoices.Get(unitvoicedata.UnitId, unitvoicedata.Kind).VoiceLocks == null)
				{
					return;
				}
				if(UserUnitVoices.Get(unitvoicedata.UnitId, unitvoicedata.Kind).VoiceLocks[i] == 2)
				{
					if(tra)
					{
						tra.gameObject.SetActive(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only show_flg 0 hides an entry; any other value shows it.
	/// </summary>
	private bool IsShow(UnitBaseData.Data data)
	{
		if(data.show_flg == 0)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Opens the story only when the series event's progress stage has reached the story number.
	/// Stage 2 allows story types up to 2.
	/// </summary>
	public void TouchStoryButton(int iStoryType)
	{
		if( EventStageProgress.Get( siriesStoryEventId ).stage_id >= iStoryType )
		{
			ModalStory.Open(0, iStoryType, siriesStoryEventId, null, true);
		}
	}
}     
