/*
 * Runs the modal that edits the resume portrait: the player picks an owned unit, drags and pinches
 * it into place, cycles its motion and picks a background pattern. LoadData reads GlobalData's
 * resumeData and builds fixed pools of unit cells and pattern cells under cellParent. It also
 * registers the drag and pinch handlers. The two list modes share cellParent, the arrows and
 * pagingText, and PagingSort draws whichever page is current. Unit and motion choices write the
 * sprite name into resumeData at once. Save later copies scale, position and background id and
 * calls saveAction, while cancelling restores only the sprite name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModalResumeCharaChange : ModalBase
{
	/// <summary>
	/// Area the portrait moves inside: its sizeDelta bounds the drag clamp in OnDragging, and its
	/// EventTrigger receives the drag events added in LoadData.
	/// </summary>
	public RectTransform charaParent;
	public Image charaImage;
	public PinchEventManager pinchEvent;

	public ResumeCellBackPattern charaBackPattern;

	public GameObject scalingBtn;

	public GameObject sortChangeBtn;

	public GameObject leftArrowObj;
	public GameObject rightArrowObj;
	public Text pagingText;

	public RectTransform cellParent;

	public Button charaModeBtn;
	public Button backImageModeBtn;
	public Image cellBackImage;

	/// <summary>
	/// Current portrait scale, shared by pinching, the drag limits, CharaSpriteSet and Save.
	/// </summary>
	private float charaScale = 1f;
	/// <summary>
	/// Sprite name held at open; cancelling writes it back because unit and motion changes go into
	/// resumeData immediately.
	/// </summary>
	private string defaultCharaName = string.Empty;
	/// <summary>
	/// Set by drag end, pinch end, motion, unit and pattern changes; Save only writes back when it
	/// is set, and TouchCancel asks for confirmation when it is set.
	/// </summary>
	private bool isChanged;
	private System.Action saveAction;

	private int pagingIndex;
	private int pagingBackPatternIndex;
	/// <summary>
	/// 0 lists units in listCells, 1 lists background patterns in backPatternCells; pagingIndex and
	/// pagingBackPatternIndex keep a separate page for each mode.
	/// </summary>
	private int nowListMode;
	private List<UnitView> haveUnits = new List<UnitView>();
	private List<FormationCell> listCells = new List<FormationCell>();

	/// <summary>
	/// Both the unit page size and the number of FormationCell instances LoadData creates, so
	/// PagingSort can index listCells by position on the page.
	/// </summary>
	private int pagingNum = 12;
	private int pagingBackPatternNum = 8;

	private UnitData nowSelectedUnit;
	private int nowBackPatternId;

	private List<SortButton> backPatternCells = new List<SortButton>();

	/// <summary>
	/// Motion names from resumeData; motionIndex points into this list and is -1 when the saved
	/// motion is not found.
	/// </summary>
	private List<string> listMotions = new List<string>();
	private int motionIndex = 0;

	/// <summary>
	/// Series-sorted order kept after the first series sort and reused by later ones.
	/// </summary>
	private List<UnitView> m_uvsSeriesCache;

	/// <summary>
	/// How far the scaled portrait must still overlap the parent at a drag limit.
	/// </summary>
	private float minRectPos = 50f;
	[SerializeField] private Image buttonSave;
	[SerializeField] private Image motionChangeButton;

	/// <summary>
	/// Latch that lets save or cancel run only once; it is never cleared here and also blocks
	/// TouchSortChange afterwards.
	/// </summary>
	private bool isTouched;

	/// <summary>
	/// LoadData runs before saveAction is assigned, which is fine because saveAction is only called
	/// from Save on a later touch.
	/// </summary>
	public static void Open(System.Action saveAction, GameObject other = null)
	{
		ModalResumeCharaChange modal = ModalBase.Open<ModalResumeCharaChange>("ModalResumeCharaChange", other);
		modal.LoadData();
		modal.saveAction = saveAction;
	}

	private void LoadData()
	{
		var gd = GlobalData.Get();
		ResumeUserData rd = gd.resumeData;

		SetupImages();

		// The stored background id is 1-based and the cells are 0-based; Save adds the 1 back. A
		// stored 3 selects pattern index 2.
		nowBackPatternId = rd.chara_back_id - 1;
		charaBackPattern.setPattern(nowBackPatternId);

		//背景画像モードの時のセルを作成・参照追加
		this.backPatternCells.Clear();
		int maxPatternNum = BackImagePatterns.getPatternLength();
		for (var i = 0; i < maxPatternNum; ++i)
		{
			var res = SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Resume/BackColorImage");
			var cell_go = GameObject.Instantiate(res) as GameObject;
			cell_go.transform.SetParent(this.cellParent);
			cell_go.transform.localScale = Vector3.one;

			ResumeCellBackPattern cell = cell_go.GetComponent<ResumeCellBackPattern>();
			cell.setPattern(i);

			SortButton sb = cell_go.GetComponent<SortButton>();

			sb.sortId = i;
			sb.SetIsChecked(sb.sortId == this.nowBackPatternId);

			// sb is declared inside the loop, so each closure sends its own cell's sortId.
			sb.onClicked = (go) =>
			{
				this.TouchBackImagePattern(sb.sortId);
			};

			this.backPatternCells.Add(sb);

			//背景セルの押下反応
			var cell_btn = cell_go.GetComponentInChildren<Button>();
			// Assigning a fresh ButtonClickedEvent replaces whatever listeners the prefab's button
			// carried, so a click only reaches sb.OnClick.
			Button.ButtonClickedEvent bce = new UnityEngine.UI.Button.ButtonClickedEvent();
			bce.AddListener(sb.OnClick);
			cell_btn.onClick = bce;

			// Pattern cells start hidden; PagingSort activates the current page of them in mode 1.
			cell_go.SetActive(false);
		}

		// Saved scale and position are restored before CharaSpriteSet, which applies charaScale to
		// the new sprite.
		charaScale = rd.chara_scale_rate;
		defaultCharaName = rd.chara_sprite_name;
		charaImage.GetComponent<RectTransform>().anchoredPosition = rd.chara_sprite_pos;

		CharaSpriteSet();

		// The sprite name carries a 1-based kind in its first character, a 1-based unit id in the
		// next three and the motion after '_'. For example, a name starting "2015" with "_m" after
		// gives kind index 1, unit id 14 and motion "m".
		int kindIndex = int.Parse(rd.chara_sprite_name[0].ToString()) - 1;
		int unitId = int.Parse(rd.chara_sprite_name.Substring(1, 3)) - 1;
		this.nowSelectedUnit = gd.GetUnitData(unitId, kindIndex);

		string motion = rd.chara_sprite_name.Split('_')[1];
		this.listMotions.AddRange(rd.motions);
		// When the motion is missing, FindIndex gives -1, and the next TouchMotionChangeBtn
		// advances it to 0.
		this.motionIndex = this.listMotions.FindIndex((obj) => { return obj.Equals(motion); });

		//ドラッグイベント追加
		var trigger = charaParent.GetComponent<EventTrigger>();
		// Drag moves the portrait and end of drag marks a change; charaParent must already carry
		// an EventTrigger.
		var entry = new EventTrigger.Entry();

		entry.eventID = EventTriggerType.Drag;
		entry.callback.AddListener((data) => { OnDragging((PointerEventData)data); });

		trigger.triggers.Add(entry);

		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.EndDrag;
		entry.callback.AddListener((data) => { isChanged = true; });

		trigger.triggers.Add(entry);

		// Pinching starts at the saved scale and is bounded by the saved minimum and maximum
		// rates.
		pinchEvent.ResetValue(charaScale, rd.min_scale_rate, rd.max_scale_rate);
		pinchEvent.onPinching = OnPinching;
		pinchEvent.onEndPinch = (f) => { isChanged = true; };

		listCells.Clear();

		// Builds the fixed pool of unit cells, each given a check image and a SortButton so the
		// selected unit can be marked.
		for (var i = 0; i < pagingNum; i++)
		{
			var o = GameObject.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Team/FormationCell")) as GameObject;
			var cell = o.GetComponent<FormationCell>();
			cell.transform.SetParent(cellParent);
			cell.transform.localScale = Vector3.one;

			var checkImageObj = GameObject.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Resume/CheckImage")) as GameObject;
			checkImageObj.transform.SetParent(o.transform);
			checkImageObj.transform.localScale = Vector3.one;

			var sortButton = o.AddComponent<SortButton>();
			sortButton.CheckImage = checkImageObj.GetComponent<Image>();
			listCells.Add(cell);
		}

		// Collects every opened unit, normal ones (kind 0) first and then rare ones (kind 1);
		// filtering later decides which are shown.
		var numUnits = gd.NORMAL_UNIT_NUMBER;
		for (int _i = 0; _i < numUnits; _i++)
		{
			if (gd.UnitOpenFlag(_i, 0))
			{
				haveUnits.Add(new UnitView(gd.GetUnitData(_i, 0), true));
			}
		}

		numUnits = gd.RARE_UNIT_NUMBER;
		for (int _i = 0; _i < numUnits; _i++)
		{
			if (gd.UnitOpenFlag(_i, 1))
			{
				haveUnits.Add(new UnitView(gd.GetUnitData(_i, 1), true));
			}
		}

		if (rightArrowObj != null && leftArrowObj != null)
		{
			// The arrow children swing 25 units toward and away from the list in a ping-pong loop.
			MyTween.Add(rightArrowObj.transform.GetChild(0).gameObject, 1f, 0f, MyTween.Loop.PING_PONG_LOOP).Move2D(new Vector2(-25f, 0f), null);
			MyTween.Add(leftArrowObj.transform.GetChild(0).gameObject, 1f, 0f, MyTween.Loop.PING_PONG_LOOP).Move2D(new Vector2(25f, 0f), null);
		}

		SortStart();

		// The scaling hint stays up until TouchScalingBtn stores a tutorial flag of 1.
		if (gd.resume_tutorial_flag == 0 )
		{
			scalingBtn.gameObject.SetActive(true);
			SpriteReferenceSerializer srs = scalingBtn.GetComponentInChildren<SpriteReferenceSerializer>();
			srs.BindeSprite();
			MyTween.Add(srs.gameObject, 1f, 1f, MyTween.Loop.PING_PONG_LOOP).FadeOut();
		}
		else
		{
			scalingBtn.gameObject.SetActive(false);
		}

		// Cleared last because CharaSpriteSet above sets the flag while the saved state is loaded.
		isChanged = false;
	}

	private void SetupImages()
	{
		// Loads every button and panel sprite of the modal by name; the unit-panel sprite matches
		// what TouchCharaModeBtn sets.
		buttonSave.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_save_bt", "resume/resume_parts");
		motionChangeButton.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_motion_bt", "resume/resume_parts");

		sortChangeBtn.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "ShowChangeBtn", "team/team_new");

		backImageModeBtn.gameObject.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_tab_2", "resume/resume_parts");
		charaModeBtn.gameObject.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_tab_1", "resume/resume_parts");

		cellBackImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_select_1", "resume/resume_parts");
	}

	//ドラッグ操作で移動
	public void OnDragging(PointerEventData data)
	{
		// Adds the pointer delta and clamps the centre to half the parent plus half the scaled
		// image, less minRectPos. With a parent 600 wide, an image 400 wide and scale 1, the limit
		// is 300+200-50 = 450, leaving 50 units of overlap.
		Vector2 fixedPos = charaImage.GetComponent<RectTransform>().anchoredPosition;
		Vector2 imageSize = charaImage.GetComponent<RectTransform>().sizeDelta;
		float moveLimitWide = (charaParent.sizeDelta.x / 2) + (imageSize.x / 2) * charaScale - minRectPos;
		float moveLimitHigh = ((charaParent.sizeDelta.y / 2) + (imageSize.y / 2) * charaScale - minRectPos);

		fixedPos += data.delta;

		fixedPos.x = Mathf.Clamp(fixedPos.x, -moveLimitWide, moveLimitWide);
		fixedPos.y = Mathf.Clamp(fixedPos.y, -moveLimitHigh, moveLimitHigh);
		charaImage.GetComponent<RectTransform>().anchoredPosition = fixedPos;
	}

	/// <summary>
	/// The parameter shadows the field, so both the stored scale and the image's localScale are
	/// updated.
	/// </summary>
	public void OnPinching(float charaScale)
	{
		this.charaScale = charaScale;
		charaImage.transform.localScale = Vector3.one * charaScale;
	}

	/// <summary>
	/// Switches to unit mode: panel height 420, pattern cells hidden, sort button shown, and the
	/// unit page redrawn. The arrows are enabled only when more than pagingNum units are visible.
	/// </summary>
	public void TouchCharaModeBtn()
	{
		nowListMode = 0;
		charaModeBtn.interactable = false;
		backImageModeBtn.interactable = true;
		backImageModeBtn.transform.SetSiblingIndex(0);
		cellBackImage.transform.SetSiblingIndex(1);
		cellBackImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_select_1", "resume/resume_parts");
		var size = cellParent.sizeDelta;
		size.y = 420;
		cellParent.sizeDelta = size;

		//表示のAllオフ
		this.backPatternCells.ForEach(obj => obj.gameObject.SetActive(false));
		sortChangeBtn.SetActive(true);

		PagingSort();

		if (nowListMode == 0 && rightArrowObj != null && leftArrowObj != null)
		{
			bool isMorePaging = haveUnits.Count(arg => arg.isShow) > pagingNum;
			rightArrowObj.GetComponent<Button>().interactable = isMorePaging;
			leftArrowObj.GetComponent<Button>().interactable = isMorePaging;

			leftArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = isMorePaging;
			rightArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = isMorePaging;
		}

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
	}

	/// <summary>
	/// Switches to pattern mode with a panel height of 300 and hides the unit cells before
	/// PagingSort shows the current pattern page.
	/// </summary>
	public void TouchBackImageModeBtn()
	{
		nowListMode = 1;
		charaModeBtn.interactable = true;
		backImageModeBtn.interactable = false;
		charaModeBtn.transform.SetSiblingIndex(0);
		cellBackImage.transform.SetSiblingIndex(1);
		cellBackImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "resume_select_2", "resume/resume_parts");
		var size = cellParent.sizeDelta;
		size.y = 300;
		cellParent.sizeDelta = size;

		//ソートの選択欄は非表示
		sortChangeBtn.SetActive(false);

		//キャラ選択のAllオフ
		this.listCells.ForEach(obj => obj.gameObject.SetActive(false));

		PagingSort();

		// Arrows are enabled only when there is more than one page, for example 10 patterns
		// against 8 per page.
		bool isMorePaging = this.backPatternCells.Count > this.pagingBackPatternNum;
		rightArrowObj.GetComponent<Button>().interactable = isMorePaging;
		leftArrowObj.GetComponent<Button>().interactable = isMorePaging;

		leftArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = isMorePaging;
		rightArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = isMorePaging;

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
	}

	public void TouchMotionChangeBtn()
	{
		// Cycles through listMotions, wrapping to 0 at the end, recentres the portrait and keeps
		// the current scale.
		this.motionIndex++;
		if(this.listMotions.Count <= this.motionIndex)
		{
			this.motionIndex = 0;
		}

		var rd = GlobalData.Get().resumeData;
		rd.SetCharaSpriteName(this.listMotions[this.motionIndex]);
		this.charaImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		this.CharaSpriteSet();

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
		this.isChanged = true;
	}

	/// <summary>
	/// Pages wrap around in both modes. The last page index is the page count minus one: 25 visible
	/// units give 25/12 = 2 with a remainder, so 2, while 24 give 2 and then 1.
	/// </summary>
	public void TouchPagingChangeBtn(int diff)
	{
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		if (nowListMode == 0)
		{
			this.pagingIndex += diff;

			int maxPagingIndex = this.haveUnits.Count(arg => arg.isShow)/this.pagingNum;
			if (this.haveUnits.Count(arg => arg.isShow) % this.pagingNum == 0)
			{
				maxPagingIndex--;
			}

			if (this.pagingIndex < 0)
			{
				this.pagingIndex = maxPagingIndex;
			}

			if (this.pagingIndex > maxPagingIndex)
			{
				this.pagingIndex = 0;
			}

		} 
		else
		{
			// Uses the same wrap rule over all pattern cells, 8 per page.
			this.pagingBackPatternIndex += diff;
			int maxPagingIndex = this.backPatternCells.Count/this.pagingBackPatternNum;

			if (this.backPatternCells.Count % this.pagingBackPatternNum == 0)
			{
				maxPagingIndex--;
			}

			if (this.pagingBackPatternIndex < 0)
			{
				this.pagingBackPatternIndex = maxPagingIndex;
			}

			if (this.pagingBackPatternIndex > maxPagingIndex)
			{
				this.pagingBackPatternIndex = 0;
			}
		}

		PagingSort();
	}	

	//スケールUIをスキップ
	public void TouchScalingBtn()
	{
		GlobalData.Get().resume_tutorial_flag = 1;
		GlobalData.Get().UserDataSave();
		scalingBtn.gameObject.SetActive(false);
	}

	/// <summary>
	/// Also passed to ModalCharaFilter as its callback, so a new filter or sort returns to the
	/// first page.
	/// </summary>
	private void SortStart()
	{
		this.pagingIndex = 0;

		PagingSort();

		if (nowListMode == 0 && rightArrowObj != null && leftArrowObj != null)
		{
			bool isMorePaging = haveUnits.Count(arg => arg.isShow) > pagingNum;
			rightArrowObj.GetComponent<Button>().interactable = isMorePaging;
			leftArrowObj.GetComponent<Button>().interactable = isMorePaging;

			leftArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = isMorePaging;
			rightArrowObj.transform.GetChild(0).GetComponent<Image>().enabled = isMorePaging;
		}
	}

	//ここからソート----------------------------------------------------
	private void PagingSort()
	{
		if (nowListMode == 0)
		{
			if (haveUnits.Count > 0)
			{
				// Passed by ref because the series sort can replace the list.
				this.SortAndFilterListAtActiveTeam(ref this.haveUnits);
			}

			var numUnits = haveUnits.Count;
			int count = 0;
			for (int i = 0; i < numUnits; i++)
			{
				//ページング分の要素数になったら抜ける
				if (count >= pagingNum * (pagingIndex + 1))
				{
					break;
				}

				// リストに追加：キャラ
				UnitView uv = haveUnits[i];

				if (uv.isShow == false)
				{
					continue;
				}

				//表示ページより前の要素はスキップ
				if (count < pagingNum * pagingIndex)
				{
					count++;

					continue;
				}

				// Position on the current page; for example, shown unit 14 on page index 1 goes to
				// cell 2.
				var index = count - pagingNum * pagingIndex;

				listCells[index].SetData(uv.ud.id, uv.ud.kind, new Action<int, int>(TouchCell), false);
				listCells[index].typeImage.gameObject.SetActive(false);

				listCells[index].gameObject.SetActive(true);

				SortButton sb = this.listCells[index].GetComponent<SortButton>();
				// Marks the cell whose unit equals the selected one.
				sb.SetIsChecked(uv.ud.Equals(this.nowSelectedUnit));

				count++;
			}

			//意図せず処理が止まった時の対策
			for (int i = count - pagingNum * pagingIndex; i < pagingNum; i++)
			{
				if (i >= this.listCells.Count)
				{
					break;
				}

				listCells[i].gameObject.SetActive(false);
			}

			// Rounds the page count up: 25 shown units give 3 pages and the text "1/3" on the
			// first page.
			int ceilPage = haveUnits.Count(arg => arg.isShow) / pagingNum;
			if (haveUnits.Count(arg => arg.isShow) % pagingNum != 0)
			{
				ceilPage++;
			}

			this.pagingText.text = (pagingIndex + 1) + "/" + ceilPage;

		} 
		else
		{
			var numBackPatterns = this.backPatternCells.Count;
			// Activates only the patterns in [size*index, size*(index+1)) and hides the rest.
			for (int i = 0; i < numBackPatterns; i++)
			{
				//表示ページより後の要素は非表示
				if (i >= pagingBackPatternNum * (pagingBackPatternIndex + 1))
				{
					this.backPatternCells[i].gameObject.SetActive(false);
					continue;
				}

				//表示ページより前の要素は非表示
				if (i < pagingBackPatternNum * pagingBackPatternIndex)
				{
					this.backPatternCells[i].gameObject.SetActive(false);
					continue;
				}

				this.backPatternCells[i].gameObject.SetActive(true);
			}

			int ceilPage = numBackPatterns / pagingBackPatternNum;
			if (this.backPatternCells.Count % pagingBackPatternNum != 0)
			{
				ceilPage++;
			}

			this.pagingText.text = (this.pagingBackPatternIndex + 1) + "/" + ceilPage;
		}
	}

	/// <summary>
	/// SetNativeSize resets the image to the sprite's own size, so the drag limits work from that
	/// size times charaScale.
	/// </summary>
	private void CharaSpriteSet()
	{
		ResumeUserData rd = GlobalData.Get().resumeData;

		charaImage.sprite = rd.GetCharaSprite();
		charaImage.SetNativeSize();
		charaImage.transform.localScale = Vector3.one * charaScale;

		this.isChanged = true;
	}

	/// <summary>
	/// Recentres the portrait and resets scale, motion and the pinch value. It then stores the new
	/// unit's sprite name with its first motion and updates the check marks.
	/// </summary>
	private void TouchCell(int uid, int kind)
	{
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		charaImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		charaScale = 1f;
		this.motionIndex = 0;
		pinchEvent.nowValue = charaScale;

		ResumeUserData rd = GlobalData.Get().resumeData;
		// Ids are stored 1-based, matching the -1 applied when LoadData parses the name.
		rd.SetCharaSpriteName(uid + 1, kind + 1,this.listMotions[this.motionIndex]);
		nowSelectedUnit = GlobalData.Get().GetUnitData(uid, kind);

		this.listCells.ForEach((obj) =>
		{
			// Cells that have never been given a unit are skipped.
			if (obj.ud == null)
			{
				return;
			}

			SortButton sb = obj.GetComponent<SortButton>();

			bool isSelectedCell = obj.ud.Equals(this.nowSelectedUnit);

			if (sb.IsChecked() && isSelectedCell == false)
			{
				sb.SetIsChecked(false);
			}
			else
			{
				if (isSelectedCell)
				{
					sb.SetIsChecked(true);
				}
			}
		});

		this.CharaSpriteSet();

		SpriteLoader.ClearSprite();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Previews the pattern and leaves only the matching cell checked.
	/// </summary>
	private void TouchBackImagePattern(int id)
	{
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		this.charaBackPattern.setPattern(id);
		this.nowBackPatternId = id;

		this.backPatternCells.ForEach((obj) =>
		{
			if (obj.IsChecked() && obj.sortId != id)
			{
				obj.SetIsChecked(false);
			}
			else
			{
				if (obj.sortId == id)
				{
					obj.SetIsChecked(true);
				}
			}
		});

		isChanged = true;
	}

	/// <summary>
	/// Only the first save or cancel touch goes through.
	/// </summary>
	public void TouchSaveBtn()
	{
		if ( isTouched )
		{
			return;
		}

		isTouched = true;

		Save();
	}

	/// <summary>
	/// The sprite name already sits in resumeData; only scale, position and the 1-based background
	/// id are copied, and only when something changed. The close animation and asset unloading
	/// happen either way.
	/// </summary>
	private void Save()
	{
		if (isChanged)
		{
			ResumeUserData rd = GlobalData.Get().resumeData;

			rd.chara_scale_rate = charaScale;
			rd.chara_sprite_pos = charaImage.GetComponent<RectTransform>().anchoredPosition;
			rd.chara_back_id = nowBackPatternId + 1;

			if (this.saveAction != null)
			{
				this.saveAction();
			}
		}

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		CloseAnimation();

		SpriteLoader.ClearSprite();
		Resources.UnloadUnusedAssets();
		return;
	}

	public void TouchCancel()
	{
		if ( isTouched )
		{
			return;
		}

		isTouched = true;

		if (isChanged)
		{
			// Yes saves and removes the dialog found by name; no restores the sprite name and
			// closes without writing the other values.
			ModalSelectYesNo.Open(string.Empty,
									GameStrings.GetInstance().GetString("CAUTION_SOURTIE_SAVE"),
									() =>
									{
										Save();
										var a = GameObject.Find("ModalSelectYesNo");
										GameObject.Destroy(a);
										return;
									},
									() =>
									{
										ResumeUserData rd = GlobalData.Get().resumeData;
										rd.chara_sprite_name = defaultCharaName;
										Close();
										SpriteLoader.ClearSprite();
										Resources.UnloadUnusedAssets();
									}
									);
		} else
		{
			// Scale, position and background id are only written by Save, so restoring the sprite
			// name is enough here.
			ResumeUserData rd = GlobalData.Get().resumeData;
			rd.chara_sprite_name = defaultCharaName;
			Close();
			SpriteLoader.ClearSprite();
			Resources.UnloadUnusedAssets();
		}
		
	}

	public void TouchSortChange()
	{
		if ( isTouched )
		{
			return;
		}

		// After the filter modal, SortStart rebuilds the unit list from the new settings.
		ModalCharaFilter.Open(SortStart);
	}

	//編集ソート用メソッド
	private void SortAndFilterListAtActiveTeam(ref List<UnitView> uvs)
	{
		FilterList(ref uvs);
		SortList(ref uvs);
	}

	/// <summary>
	/// A unit is shown when its rarity, group and attack type each pass at least one selected value
	/// of that category. A category with no selected values rejects every unit, because Filter
	/// returns false on an empty list.
	/// </summary>
	public void FilterList(ref List<UnitView> uvs)
	{
		List<Func<int, bool>> rareFilters = new List<Func<int, bool>>();

		foreach (var id in GlobalData.Get().rare_filter_values)
		{
			rareFilters.Add(GetRareFilter((CharaRareFilterValue)id));
		}

		List<Func<int, bool>> charaGroupFilters = new List<Func<int, bool>>();

		foreach (var id in GlobalData.Get().chara_group_filter_values)
		{
			charaGroupFilters.Add(GetCharaGroupFilter((CharaGroupFilterValue)id));
		}

		List<Func<int, bool>> attackTypeFilters = new List<Func<int, bool>>();

		foreach (var id in GlobalData.Get().attack_type_filter_values)
		{
			attackTypeFilters.Add(GetAttackTypeFilter((CharaAttackTypeFilterValue)id));
		}

		uvs.ForEach((uv) =>
		{
			bool temp = Filter(rareFilters, uv.ud.rare_id);
			temp &= Filter(charaGroupFilters, uv.ud.group_id);
			temp &= Filter(attackTypeFilters, (int)uv.ud.attack_type);

			uv.isShow = temp;
		});
	}

	/// <summary>
	/// Default and Series both use the series order; a sort id outside the listed cases leaves the
	/// order unchanged.
	/// </summary>
	public void SortList(ref List<UnitView> uvs)
	{
		switch ((TeamSceneManager.Sort)GlobalData.Get().sort_id)
		{
			case TeamSceneManager.Sort.Default:
			case TeamSceneManager.Sort.Series:
				SortBySeries(ref uvs);
				break;
			case TeamSceneManager.Sort.Rare:
				SortByRare(ref uvs);
				break;
			case TeamSceneManager.Sort.Level:
				SortByLevel(ref uvs);
				break;
			case TeamSceneManager.Sort.Speed:
				SortBySpeed(ref uvs);
				break;
			case TeamSceneManager.Sort.Cost:
				SortByCost(ref uvs);
				break;
			case TeamSceneManager.Sort.Popularity:
				SortByPopularity(ref uvs);
				break;
			case TeamSceneManager.Sort.Attack:
				SortByAttack(ref uvs);
				break;
			case TeamSceneManager.Sort.Hp:
				SortByHp(ref uvs);
				break;
			case TeamSceneManager.Sort.CharaGroup:
				SortByCharaGroup(ref uvs);
				break;
			case TeamSceneManager.Sort.Get:
				SortByGet(ref uvs);
				break;
		}
	}
	
	/// <summary>
	/// ORs all predicates; it returns false when the list is empty.
	/// </summary>
	private bool Filter(List<Func<int, bool>> filterActions, int filterValue)
	{
		bool temp = false;
		foreach (var filterAction in filterActions)
		{
			temp |= filterAction(filterValue);
		}

		return temp;
	}

	/// <summary>
	/// The default case accepts every rarity.
	/// </summary>
	private Func<int, bool> GetRareFilter(CharaRareFilterValue filter)
	{
		switch (filter)
		{
			case CharaRareFilterValue.ONE_TWO:
				return (i) => i == 1 || i == 2;
			case CharaRareFilterValue.THREE:
				return (i) => i == 3;
			case CharaRareFilterValue.FOUR:
				return (i) => i == 4;
			default:
				return (i) => true;
		}
	}

	private Func<int, bool> GetCharaGroupFilter(CharaGroupFilterValue filter)
	{
		switch (filter)
		{
			case CharaGroupFilterValue.OSO:
				return (i) => i == 1;
			case CharaGroupFilterValue.KARA:
				return (i) => i == 2;
			case CharaGroupFilterValue.CHORO:
				return (i) => i == 3;
			case CharaGroupFilterValue.ICHI:
				return (i) => i == 4;
			case CharaGroupFilterValue.JUSHI:
				return (i) => i == 5;
			case CharaGroupFilterValue.TODO:
				return (i) => i == 6;
			case CharaGroupFilterValue.OTHER:
				// Groups outside 1 to 6 count as other.
				return (i) => i > 6 || i < 1;
			default:
				return (i) => true;
		}
	}

	/// <summary>
	/// Normal also accepts Dual and Flying also accepts DualFly.
	/// </summary>
	private Func<int, bool> GetAttackTypeFilter(CharaAttackTypeFilterValue filter)
	{
		switch (filter)
		{
			case CharaAttackTypeFilterValue.Normal:
				return (i) => i == (int)filter || i == (int)CharaAttackTypeFilterValue.Dual;
			case CharaAttackTypeFilterValue.Flying:
				return (i) => i == (int)filter || i == (int)CharaAttackTypeFilterValue.DualFly;
			case CharaAttackTypeFilterValue.Antiair:
				return (i) => i == (int)filter;
			default:
				return (i) => true;
		}
	}

	/// <summary>
	/// Passing b's value first sorts in descending order; SortByCost and SortByCharaGroup pass a's
	/// value first and sort in ascending order.
	/// </summary>
	private void SortByRare(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, b.ud.rare_id, a.ud.rare_id));
	}

	private void SortByLevel(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, b.ud.level, a.ud.level));
	}

	private void SortBySpeed(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, (int)b.ud.walk_speed, (int)a.ud.walk_speed));
	}

	private void SortByCost(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, (int)a.ud.cost, (int)b.ud.cost));
	}

	private void SortByPopularity(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, b.ud.popularity, a.ud.popularity));
	}

	private void SortByAttack(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, (int)b.ud.attack, (int)a.ud.attack));
	}

	private void SortByHp(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, (int)b.ud.max_hp, (int)a.ud.max_hp));
	}

	private void SortByCharaGroup(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CompareByTwoNum(a.ud, b.ud, a.ud.group_id, b.ud.group_id));
	}

	/// <summary>
	/// Non-negative get ids come in descending order after the negative ones, which are ascending:
	/// [5, -1, 9, -3] becomes -3, -1, 9, 5.
	/// </summary>
	private void SortByGet(ref List<UnitView> uvs)
	{
		uvs.Sort((a, b) => CheackGetID(a.ud.get_id, b.ud.get_id));
	}

	/// <summary>
	/// The comparer swaps its arguments, giving series id descending, then group ascending, then id
	/// ascending. Units outside every series get -1 and sort last. The cached order is a copy of
	/// the same UnitView references, so isShow values set by FilterList still apply.
	/// </summary>
	private void SortBySeries(ref List<UnitView> uvs)
	{
		if (m_uvsSeriesCache != null)
		{
			uvs = new List<UnitView>(m_uvsSeriesCache);
			return;
		}

		// リストの表示ソート
		uvs = MergeSort.Sort(uvs, (a, b) => CompareBySeriesId(b.ud, a.ud))
								.ToList();

		// キャッシュ
		m_uvsSeriesCache = new List<UnitView>(uvs);
	}

	private void Filter(List<FormationCell> cells, List<int> rareList, List<int> charaGroupList)
	{
		cells.Where(c => rareList.Contains(c.ud.rare_id) && charaGroupList.Contains(c.ud.group_id));
	}

	/// <summary>
	/// Series index to the units it contains, built once on first use from SeriesData.
	/// </summary>
	private Dictionary<int, SeriesData.UnitData[]> _seriesDataDic = null;

	private Dictionary<int, SeriesData.UnitData[]> seriesDataDic
	{
		get
		{
			if (_seriesDataDic == null)
			{
				_seriesDataDic = new Dictionary<int, SeriesData.UnitData[]>();
				for (int i = 0; i < SeriesData.Length; i++)
				{
					SeriesData.Data _d = SeriesData.GetData(i);
					_seriesDataDic.Add(i, _d.GetUnitsArray());
				}
			}

			return _seriesDataDic;
		}
	}

	/// <summary>
	/// Returns the first series containing the unit with the same id and kind, or -1; each
	/// comparison scans every series.
	/// </summary>
	private int GetSeriesId(int unit_id, int unit_kind)
	{
		foreach (KeyValuePair<int, SeriesData.UnitData[]> kv in seriesDataDic)
		{
			if (kv.Value.Where(ud => ud.unit_id == unit_id && ud.kind == unit_kind).Count() > 0)
			{
				return kv.Key;
			}
		}
		return -1;
	}

	private int CompareBySeriesId(UnitData a, UnitData b)
	{
		int series_id_a = GetSeriesId(a.id, a.kind);
		int series_id_b = GetSeriesId(b.id, b.kind);

		if (series_id_a == series_id_b)
		{
			if (b.group_id == a.group_id)
			{
				return b.id - a.id;
			}
			else
			{
				return b.group_id - a.group_id;
			}
		}
		else
		{
			return series_id_a - series_id_b;
		}
	}

	/// <summary>
	/// num1 - num2 is the main key, and the caller's argument order picks the direction. Ties put
	/// the higher kind first, then the higher id.
	/// </summary>
	private int CompareByTwoNum(UnitData a, UnitData b, int num1, int num2)
	{
		if (num1 == num2)
		{
			if (a.kind == b.kind)
			{
				return b.id - a.id;
			}
			else
			{
				return b.kind - a.kind;
			}
		}
		else
		{
			return num1 - num2;
		}
	}

	/// <summary>
	/// Returns -1, 0 or 1 from the signs and order of the two ids.
	/// </summary>
	private int CheackGetID(long a, long b)
	{
		int ret = 0;
		if (a >= 0 && b >= 0)
		{
			long temp = b - a;

			if (temp > 0)
			{
				ret = 1;
			}
			else if (temp == 0)
			{
				ret = 0;
			}
			else
			{
				ret = -1;
			}
		}
		else if (a >= 0 && b < 0)
		{
			ret = 1;
		}
		else if (a < 0 && b >= 0)
		{
			ret = -1;
		}
		else if (a < 0 && b < 0)
		{
			long temp = a - b;
			if (temp > 0)
			{
				ret = 1;
			}
			else if (temp == 0)
			{
				ret = 0;
			}
			else
			{
				ret = -1;
			}
		}
		return ret;
	}
}
