/*
 * Shows the player's owned units as a paged grid of reusable cells next to a room deck view, and
 * edits the manager's RoomDeck when units are dragged into or out of deck slots. Init must run
 * first, because it creates the cells, builds the owned-unit list and creates mDeckView, which
 * every later call uses. Drag and drop callbacks only change the deck arrays and raise
 * mbTeamListUpdate. Update then redraws the deck once and rebinds its callbacks. PagingSort
 * refills the same pool of cells for the current page after the manager sorts and filters the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System;
using UnityEngine.UI;

// 出撃艦隊の配置
public class RoomFormationView : MonoBehaviour
{
	public RoomTeamSceneManager mManager;
	public Transform mListParent;
	public Transform mSortieTeamParent;
	public GameObject leftArrowObj;
	public GameObject rightArrowObj;
	public Text pagingText;
	public GameObject mCellsEmptyCaution;

	/// <summary>
	/// A pool of pagingNum cells built once in Init. Paging reuses them by rewriting their data and
	/// toggling them active, not by creating new ones.
	/// </summary>
	private List<FormationCell> mListCells = new List<FormationCell>();
	private DeckView     mDeckView;
	/// <summary>
	/// Raised by DropCallback because DragEndCallback also fires after a successful drop. Without
	/// it, the unit that was just placed would be removed again. Update clears it.
	/// </summary>
	private bool mbDrop;
	/// <summary>
	/// Raised by drop, drag-out and slot-unlock handlers so the deck is redrawn in Update, once per
	/// frame, rather than inside the callback.
	/// </summary>
	private bool mbTeamListUpdate;
	/// <summary>
	/// Blocks a second press on either unlock modal button while the first is being handled.
	/// </summary>
	private bool mbModalButtonLock;
	/// <summary>
	/// Non-null from drag start until drag end. Paging and sorting check it through CheckDragging
	/// and do nothing while a drag is in progress.
	/// </summary>
	private GameObject draggingObj;

	/// <summary>一画面に表示するセル数</summary>
	private static readonly int pagingNum = 16;
	/// <summary>現在のページ番号</summary>
	private int pagingIndex = 0;

	/// <summary>保有艦リスト</summary>
	private List<UnitView> haveUnits = new List<UnitView>();


	/// <summary>初期化</summary>
	public void Init()
	{
        GlobalData gd = GlobalData.Get();

        // Every cell gets the same display-switch icon, found among this view's direct children.
        for(int i = 0; i < RoomFormationView.pagingNum; i++)
		{
			GameObject prefab = Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Team/FormationCell")) as GameObject;
			FormationCell c = prefab.GetComponent<FormationCell>();
			c.transform.SetParent(mListParent);
            c.transform.localScale = new Vector3(0.8f, 0.8f);
			
			//キャラクター表示切替ボタン
			var displaySwitchButton = (transform.FindChild("DisplaySwitchButton")).gameObject;
			c.InitPlayerSwitcher(displaySwitchButton.GetComponent<DisplaySwitchicon>());

			mListCells.Add(c);
			
			DragTeamCell dragCell = prefab.GetComponent<DragTeamCell>();
			dragCell.SetDragStartCallback(DragStartCallback);
			// List cells only clear the drag marker when a drag ends. Placing a unit goes through
			// the deck view's dropCallback.
			dragCell.SetDragEndCallback(DragEndCallback2);
		}

		// 保有艦リストを作っておく
		int unitNumber = gd.NORMAL_UNIT_NUMBER;
		for (int i=0; i<unitNumber; i++)
		{
			// Both loops pass the unit index together with kind 0 or 1. Only units whose open flag
			// is set are added.
			if(gd.UnitOpenFlag(i,0)){ haveUnits.Add(new UnitView(GlobalData.Get().GetUnitData(i, 0), true)); }
		}
		unitNumber = gd.RARE_UNIT_NUMBER;
		for (int i=0; i<unitNumber; i++)
		{
			if(gd.UnitOpenFlag(i,1)){ haveUnits.Add(new UnitView(GlobalData.Get().GetUnitData(i, 1), true)); }
		}

		GameObject obj = Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Room/RoomDeckView")) as GameObject;
		Transform objTranstorm = obj.transform;
		objTranstorm.SetParent(mSortieTeamParent);
		objTranstorm.localPosition = Vector3.zero;
		objTranstorm.localScale = Vector3.one;
		mDeckView = obj.GetComponent<DeckView>();

		SpriteReferenceSerializer[] spriteReferenceSerializers = obj.GetComponentsInChildren<SpriteReferenceSerializer>();

		foreach (SpriteReferenceSerializer spriteReference in spriteReferenceSerializers) 
		{
			spriteReference.BindeSprite();
		}


		// This order matters: SortStart needs haveUnits filled, and TeamListUpdate and
		// SetSortieDropActions need mDeckView.
		SortStart();
		TeamListUpdate();
		SetSortieDropActions();

		// The arrow animation depends on the unfiltered owned count. The arrows' enabled state is
		// set in SortStart from the filtered count.
		if(haveUnits.Count > pagingNum && rightArrowObj != null && leftArrowObj != null)
		{
			MyTween.Add(rightArrowObj.transform.GetChild (0).gameObject, 1f, 0f, MyTween.Loop.PING_PONG_LOOP).Move2D(new Vector2(-25f, 0f), null);
			MyTween.Add(leftArrowObj.transform.GetChild (0).gameObject, 1f, 0f, MyTween.Loop.PING_PONG_LOOP).Move2D(new Vector2(25f, 0f), null);
		}
	}
	
	void Update()
	{
		if(mbTeamListUpdate)
		{
			mbTeamListUpdate = false;
			mbDrop = false;
			TeamListUpdate();
			// The deck callbacks are assigned again after each redraw.
			SetSortieDropActions();
		}
	}

	/// <summary>
	/// 編成リストセルのサイズを調節する
	/// </summary>
	private void AdjustFormationListSize()
	{
		int cellCount = mListCells.Where(c => c.gameObject.activeSelf).Count();

		Vector2 sizeDelta = mListParent.GetComponent<RectTransform>().sizeDelta;
		// Cells are laid out two per column, so the width is 115 per column minus 3. For example,
		// 5 active cells give 5/2 + 1 = 3 columns, so 115*3 - 3 = 342.
		sizeDelta.x = 115 * Mathf.FloorToInt(cellCount / 2 + cellCount % 2) - 3;
		mListParent.GetComponent<RectTransform>().sizeDelta = sizeDelta;

		mCellsEmptyCaution.SetActive(cellCount == 0);
	}

	/// <summary>
	/// 出撃艦隊が変更された時の処理
	/// </summary>
	void onCenterDeckChange()
	{
		// Refreshes the per-cell formation markers after the deck changes.
		mManager.SetFormationNumbers(mListCells);
	}
	
	public void TeamListUpdate()
	{
		// Points the deck view at the manager's current deck before drawing it.
		mDeckView.deck = mManager.RoomDeck;
		mDeckView.DrawRoomTeam();
	}

	/// <summary>
	/// ページを切り替える時の処理
	/// </summary>
	/// <param name="diff">Diff.</param>
	public void TouchPagingChange(int diff)
	{//ドラッグ中に押されないように防御
		if(CheckDragging() == true)	{ return; }

		pagingIndex += diff;
		
		// 右/左 ボタンを押した場合の総ページ数計算に間接艦を含むかどうか
		int num = haveUnits.Where(arg => arg.isShow).Count() / RoomFormationView.pagingNum;
		if(haveUnits.Where(arg => arg.isShow).Count() % RoomFormationView.pagingNum == 0) num--;

		// Going past either end wraps around, so left from page 0 jumps to the last page.
		if (pagingIndex < 0) { pagingIndex = num; }
		if (pagingIndex > num) { pagingIndex = 0; }

		// All cells are hidden first, and PagingSort re-activates only the ones it fills.
		mListCells.ForEach(obj => obj.gameObject.SetActive(false));
		
		PagingSort();
	}

	/// <summary>
	/// Sortボタン押されたよ
	/// </summary>
	public void TouchSortChange ()
	{//ドラッグ中に押されないように防御
		if(CheckDragging() == true)	{ return; }

		// SortStart is passed as the filter modal's callback, so applying a filter goes back to
		// page 0.
		ModalCharaFilter.Open (SortStart);
	}

	/// <summary>
	/// 艦隊にドロップ
	/// Drops to group.
	/// </summary>
	void SetSortieDropActions()
	{
		mDeckView.dropCallback = DropCallback;
		mDeckView.dragEndCallback = DragEndCallback;
		mDeckView.dragStartCallback = DragStartCallback;
		mDeckView.buttonCallback = ButtonCallback;
	}



	/// <summary>
	/// 再ソートを行う
	/// </summary>
	public void SortStart()
	{
		pagingIndex = 0;
		PagingSort();

		if(rightArrowObj != null && leftArrowObj != null)
		{
			// The arrows work only when more than one page of filtered units exists.
			bool pagingFlg = haveUnits.Where(arg => arg.isShow).Count() > RoomFormationView.pagingNum;
			rightArrowObj.GetComponent<Button>().interactable = pagingFlg;
			leftArrowObj.GetComponent<Button>().interactable = pagingFlg;
			rightArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = pagingFlg;
			leftArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = pagingFlg;
		}
	}

	/// <summary>
	/// ページ送りソート
	/// </summary>
	public void PagingSort()
	{
		// ソート！
		if (haveUnits.Count > 0) {
			// The list is passed by ref, so the manager can reorder or replace it. isShow flags
			// set here decide which units count as visible.
			mManager.SortAndFilterList(ref haveUnits);
		}
		
		// 現在のページと表示してるセルの数から開始ポイントとなるリストの開始位置を求める
		int count = haveUnits.Count;
		int visibleUnitCount = 0;
		// Skips the first pagingNum*pagingIndex visible units and fills cells from the rest. On
		// page 1, visible units 0–15 are skipped, 16–31 fill cells 0–15, and the loop breaks at
		// 32.
		for (int i=0; i<count; i++)
		{
			// 表示予定数に達していたら処理終了
			if (visibleUnitCount >= RoomFormationView.pagingNum * (pagingIndex + 1)) { break; }

			// 表示状態に問題がある場合はスルー
			UnitView unitView = haveUnits[i];
			if (!unitView.isShow) { continue; }

			// 表示する前のユニットは読み飛ばし
			if (visibleUnitCount < RoomFormationView.pagingNum * pagingIndex) 
			{
				visibleUnitCount++;
			}
			// ここから今回表示するユニット
			else 
			{
				// 表示は16枚まで！
				int index = visibleUnitCount - RoomFormationView.pagingNum * pagingIndex;
				// index always falls in 0..15, because the break above stops filling at one page.
				mListCells[index].SetData(unitView.ud.id, unitView.ud.kind, null, true);
				mListCells[index].gameObject.SetActive(true);
				
				DragTeamCell dragCell = mListCells[index].GetComponent<DragTeamCell>();
				dragCell.SetData(unitView.ud);
				
				visibleUnitCount++;
			}
		}
		// 残り部分を削除していく
		for (int i = visibleUnitCount - RoomFormationView.pagingNum * pagingIndex; i < RoomFormationView.pagingNum; i++) 
		{
			if(mListCells.Count <= i) { break; }
			mListCells[i].gameObject.SetActive(false);
		}

		// 表示が変わったのでIcon内のどれが選択されているか更新する
		mManager.SetFormationNumbers(mListCells);

		AdjustFormationListSize();

		// 何ページあるか表示する
		int maxPage = haveUnits.Where(arg => arg.isShow).Count() / RoomFormationView.pagingNum;
		// Rounds up, so 17 visible units give 2 pages and the label reads "1/2".
		if(haveUnits.Where(arg => arg.isShow).Count() % RoomFormationView.pagingNum != 0) maxPage++;
		pagingText.text = (pagingIndex+1).ToString() + "/" + maxPage;
	}

	private void FormationChange(int team_id, int unit_id, int kind)
	{
		// Adds the unit if it is absent and removes it if present, then refreshes the cell
		// markers.
		SortieUnitSwitch(team_id, unit_id, kind);
		mManager.SetFormationNumbers(mListCells);
	}

	/// <summary>制御防止-ドラッグ中は別の項目を操作できないように</summary>
	public bool CheckDragging()	{ return draggingObj != null; }
	
	/// <summary>ドラッグ追加時の処理</summary>
	/// <param name="dragObject">IDropCellData情報をもつ情報ユニットドラッグオブジェクト</param>
	private void DragStartCallback(GameObject dragObject)
	{//演出用保管
		draggingObj = dragObject;
	}
	/// <summary>ドラッグ終了時の処理。※未ドロップの時のみ呼ばれる</summary>
	/// <param name="dragObject">IDropCellData情報をもつ情報ユニットドラッグオブジェクト</param>
	private void DragEndCallback2(GameObject dragObject)
	{//演出用保管を削除
		draggingObj = null;
	}
	
	/// <summary>ドラッグ終了時の処理。※ドロップ完了時も呼ばれる。</summary>
	/// <param name="dragObject">IDropCellData情報をもつ情報ユニットドラッグオブジェクト</param>
	private void DragEndCallback (GameObject dragObject)
	{
		//演出用保管を削除
		draggingObj = null;
		
		if (mbDrop == true) 
		{
			return;
		}

		DragTeamCell c = dragObject.GetComponent<DragTeamCell>();
		UnitData ud = c.GetData<UnitData>();
		// Only cells inside a DeckView count. A list cell dragged and released nowhere has no
		// DeckView parent, so nothing changes.
		DeckView deckView = dragObject.GetComponentInParent<DeckView>();
		if (deckView == null) {
			return;
		}
		
		// Passing -1 as unit and kind removes the unit. GetSortieNo skips negative ids, so no swap
		// happens, and AddTeam writes -1 into the unit's former slot.
		FormationChangeSlot(deckView.team_id, -1, -1, GetSortieNo(deckView.team_id, ud.id, ud.kind));
		mbTeamListUpdate = true;
	}
	
	/// <summary>ドロップ時のコールバック</summary>
	/// <param name="dropObject">IDropCellData情報を持つ艦隊内の艦船用のドロップオブジェクト</param>
	/// <param name="dragObject">IDropCellData情報をもつ情報ユニットドラッグオブジェクト</param>	
	private void DropCallback(GameObject dropObject, GameObject dragObject)
	{
		DragTeamCell c = dragObject.GetComponent<DragTeamCell>();
		if (c != null)
		{
			UnitData ud = c.GetData<UnitData>();
			if (ud != null) 
			{
				int slot = 0;
				bool isFind = false;
				// The deck has two rows of sortieTeam members. The slot is the child index plus
				// the row times LineCharaMax, so with LineCharaMax 5, child 2 of row 1 is slot 7.
				for (int m=0; m<2; m++) {
					Transform member = mDeckView.sortieTeam[m];
					if (member == null) {
						continue;
					}
					for (int i = 0; i < mDeckView.LineCharaMax && i < member.childCount; i++) 
					{
						slot = i + m * mDeckView.LineCharaMax;
						if ( dropObject == member.GetChild(i).gameObject)
						{
							isFind = true;
							break;
						}
					}
					if (isFind) {
						break;
					}
				}
				
				DeckView deckView = dropObject.transform.GetComponentInParent<DeckView>();
				if (deckView == null) {
					return;
				}
				FormationChangeSlot(deckView.team_id, ud.id, ud.kind, slot);
				
				mbTeamListUpdate = true;
				// Tells the DragEndCallback that follows that this drag already ended in a drop.
				mbDrop = true;
			}
		}
	}

	/// <summary>
	/// 編成を変更
	/// </summary>
	private void FormationChangeSlot(int team_id, int unit_id, int kind, int slot)
	{
		SortieUnitSwitchSlot(team_id, unit_id, kind, slot);
		mManager.SetFormationNumbers(mListCells);
	}

	/// <summary>
	/// モーダル表示
	/// </summary>
	private void ButtonCallback()
	{
		// 解放フラグ
		this.mbModalButtonLock = false;

		GameStrings strings = GameStrings.GetInstance();

		ModalSlotRelease modal = ModalSlotRelease.Open(
			strings.GetString("STORECOIN_UNLOCK_TITLE"),
		    strings.GetString("STORECOIN_UNLOCK_MESSAGE"),
			SpriteManager.GetSprite(SpriteManager.Atlas.Team, "room_releasebt_oden"),
			SpriteManager.GetSprite(SpriteManager.Atlas.Team, "room_releasebt_diamond")
		);
			
		modal.mLeftButtonAction = () => {

			// ロック中だったら抜ける
			if(this.mbModalButtonLock == true) { return; }
			// ロック
			this.mbModalButtonLock = true;

			// The left button only moves to the Shop scene.
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Shop");
		};

		modal.mRightButtonAction = () => {

			// ロック中だったら抜ける
			if(this.mbModalButtonLock == true) { return; }
			// ロック
			this.mbModalButtonLock = true;

			GlobalData gd = GlobalData.Get();
			// The request is sent only when the coin balance covers the stored cost. Otherwise the
			// lock is released and an error is shown.
			if(gd.getStoreCoin() >= gd.room_slot_unlock_cost)	
			{
				String url = UrlDefine.Get (UrlDefine.Kind.USER_ROOM_UNLOCK_SLOT);

				Action<String> onComplete = (String s) => {
					JSONObject data = new JSONObject(s);
					// z keeps the old slot count so the release modal can show the change from old
					// to new.
					int z = gd.room_slot_num;
					gd.room_slot_num = data.GetFieldAsInt("slot_num");
					// The maximum is the new slot count plus the extension the server returns.
					gd.room_slot_max = gd.room_slot_num + data.GetFieldAsInt("extension");

					// 金額
					gd.room_slot_unlock_cost = data.GetFieldAsInt("dia_cost");

					mbTeamListUpdate = true;
					
					BindingMetaps.sendSpend("RoomSlotRelease", "n", gd.room_slot_unlock_cost);
					
					ModalItemRelease.Open(1009, z, gd.room_slot_num, ()=>{
						// The lock stays set after a successful unlock until this modal closes.
						modal.Close();
					});
				};


				SingletonMonoBehaviour<APIConnector>.Instance.WWW(url, null, onComplete);
			}
			else
			{
				// ロック解除
				this.mbModalButtonLock = false;

				ModalMessage.Open(strings.GetString("ERROR_STORECOIN_UNLOCK_TITLE"),
				                  strings.GetString("ERROR_STORECOIN_UNLOCK_MESSAGE"));
			}
		};
	}

	/// <summary>
	/// 艦隊に編入(艦隊から削除)
	/// </summary>
	public void SortieUnitSwitch(int team_id, int unit_id, int kind)
	{
		// Deck slots are kept packed from the front, ending at the first negative id. Removing a
		// unit shifts later entries down. Adding a unit places it at the first empty slot.
		SortieDeck deck = mManager.RoomDeck;

		mManager.ChangeSortieUnit = true;
		
		int i = 0;
		int no = 0;

		GameStrings strings = GameStrings.GetInstance();
		int maxLength = GlobalData.Get().room_slot_num;

		for (; i < maxLength; i++) {
			// Stops at the first empty slot, so i ends as the append position when the unit is
			// absent.
			if(deck.sortie_unit_id[i] < 0) {
				break;
			}
			
			// そのタイプの艦かつ編成されている場合
			if(deck.sortie_unit_kind[i] == kind
			   && deck.sortie_unit_id[i] == unit_id) {

				// Example with [A,B,C,-1], removing B: at i=1, no=1. C moves to slot 1 and slot 2
				// becomes -1, so no=2. Slot 3 is empty, so the result is [A,C,-1,-1].
				for (int j = i + 1; j < maxLength; j++) {
					if (deck.sortie_unit_id[j] >= 0) {
						// 後続を一つ前に移動
						deck.sortie_unit_kind[j - 1] = deck.sortie_unit_kind[j];
						deck.sortie_unit_id[j - 1]   = deck.sortie_unit_id[j];
						// 元の場所にdefault値を
						deck.sortie_unit_id[j] = -1;
						no++;
					}
					else {
						// 一人だけ編成中なら取り消し不可
						if (no == 0) {
							ModalMessage.Open(strings.GetString("ERROR_CANT_REMOVE_MEMBER_TITLE"),
							                  strings.GetString("ERROR_CANT_REMOVE_MEMBER_MESSAGE"));
							return;
						}
						
						// 最後だったらlastに初期化値を代入・・・そこしかコピーされていないので。
						if (no == i) {
							deck.sortie_unit_kind[i] = -1;
							deck.sortie_unit_id[i] = -1;
						}
						
						SingletonMonoBehaviour<SoundManager>.Instance.playSe (SoundManager.SE.BUTTON_CANCEL);
						return;
					}
				}
				
				// Handles a full deck, where the inner loop never meets an empty slot and the last
				// slot must be cleared by hand.
				if(no == maxLength - 1)
				{
					deck.sortie_unit_kind[maxLength - 1] = -1;
					deck.sortie_unit_id[maxLength - 1] = -1;
				}
				
				return;
			}
			no++;
		}


		// 海域出撃出ない場合は艦隊に空きがある場合(noは0始まり)
		if(no >= maxLength)	{
			ModalMessage.Open(strings.GetString("ERROR_CANT_ADD_MEMBER_TITLE"), strings.GetString("ERROR_CANT_ADD_MEMBER_MESSAGE"));
			return;
		}
		
		SoundManager s = SingletonMonoBehaviour<SoundManager>.Instance;
		s.playSe (SoundManager.SE.BUTTON_OK);
		
		s.playCharaVoice (SoundManager.VOICE.TEAM_SORTIE, GlobalData.Get().GetUnitData(unit_id, kind).group_id);

		AddTeam(team_id, unit_id, kind, i);
	}

	/// <summary>
	/// 艦隊スロットに編入(艦隊に入ってる艦は外れる
	/// </summary>
	private void SortieUnitSwitchSlot(int team_id, int unit_id, int kind, int slot)
	{
		SortieDeck deck = mManager.RoomDeck;
		mManager.ChangeSortieUnit = true;
		
		// 出撃している場合はもとの場所に再配置しておく
		int unitPosition = GetSortieNo(team_id, unit_id, kind);
		if(unitPosition != -1)
		{
			AddTeam(team_id, deck.sortie_unit_id[slot], deck.sortie_unit_kind[slot], unitPosition);
		}
		
		SoundManager s = SingletonMonoBehaviour<SoundManager>.Instance;
		s.playSe (SoundManager.SE.BUTTON_OK);
		
		UnitData unitData = GlobalData.Get().GetUnitData(unit_id, kind);
		// Removal passes -1 ids, and the voice plays only when unit data is found.
		if(unitData != null) { s.playCharaVoice(SoundManager.VOICE.TEAM_SORTIE, unitData.group_id); }
		AddTeam(team_id, unit_id, kind, slot);
	}


	/// <summary>
	/// 艦船IDから編成位置を取得
	/// </summary>
	private int GetSortieNo(int team_id, int unit_id, int kind)
	{
		SortieDeck deck = mManager.RoomDeck;
		
		GlobalData g = GlobalData.Get();
		int max = g.room_slot_num;

		// Unlike SortieUnitSwitch, this scans every slot and skips gaps. It returns the first
		// matching slot, or -1 when the unit is absent.
		for (int i = 0; i < max; i++) {
			if(deck.sortie_unit_id[i] < 0) {
				continue;
			}
			
			// そのタイプの艦かつ編成されている場合
			if(deck.sortie_unit_kind[i] == kind
			   && deck.sortie_unit_id[i] == unit_id) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// 艦隊に入れる処理
	/// </summary>
	private void AddTeam(int team_id, int unit_id, int kind, int slot)
	{
		// Writes both arrays directly, so slot must lie within room_slot_num. Only the manager's
		// RoomDeck is changed.
		SortieDeck deck = mManager.RoomDeck;

		deck.sortie_unit_kind[slot] = kind;
		deck.sortie_unit_id[slot] = unit_id;
	}
}
