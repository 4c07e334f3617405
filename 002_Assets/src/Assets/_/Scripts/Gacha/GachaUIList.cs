/*
 * Runs the horizontal gacha carousel: it keeps a list of GachaUI panels and a parallel list of
 * change buttons, where entry i of each belongs to page i, and index marks the selected page.
 * Setup runs SetButtonAction, then AddUI once per gacha, then Resize and ResetGacha. Scroll snap
 * and drag callbacks call SetGacha and BeginDrag, which fade panels and record the selected kind
 * in GlobalData. Button taps on any panel come back here and are routed by that recorded kind to
 * one of eight actions.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


public class GachaUIList : MonoBehaviour {

	public Transform uiParent;
	public Transform changeButtonParent;
	public ScrollSnapRect scroll;
	public int nowGachaId;
	/// <summary>
	/// Kept in the same order as the scroll pages; index and xIndex are positions in this list.
	/// </summary>
	private List<GachaUI> uiList = new List<GachaUI>();
	private List<GachaChangeButton> changeButtonList = new List<GachaChangeButton>();
	public Image titleImage;
	public Image curtainLeft;
	public Image curtainRight;
	public Image buttonArrowRight;
	public Image buttonArrowLeft;
	public EventPointStatus evnetPointStatus;
	public EventPointStatus evnetPointStatusAfter;

	public System.Action onPlayMoneyGacha;

	/// <summary>
	/// null不可
	/// ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onPlayStoreCoinGacha;

	/// <summary>
	/// null不可
	/// ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onPlayEventGacha;

	/// <summary>
	/// null不可
	///  ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onContinuityPlayMoneyGacha;

	/// <summary>
	/// null不可
	/// 連続ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onContinuityPlayStoreCoinGacha;

	/// <summary>
	/// null不可
	///  ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onContinuityPlayEventGacha;

	/// <summary>
	/// null不可
	/// チケットガチャを回したときに呼び出す
	/// </summary>
	public System.Action onPlayTicketGacha;

	/// <summary>
	///  null不可
	///  ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onContinuityPlayTicketGacha;


	/// <summary>
	/// Position of the selected panel, written by SetGacha and read by the tap handlers and limit
	/// updates.
	/// </summary>
	public int index;

	void Start()
	{
		// SetGacha runs when a snap finishes and BeginDrag when a drag starts, so page changes
		// made by hand and by code go through the same path.
		scroll.onFinishSnap = SetGacha;
		scroll.onBeginDrag = BeginDrag;
		scroll.smooth = 5.0f;
		scroll.pagerPerDistance = 0.1f;
	}

	public void SetButtonAction
	(
		System.Action moneyButton1
		,System.Action moneyButton2
		,System.Action storeCoinButton1
		,System.Action storeCoinButton2
		,System.Action eventButton1
		,System.Action eventButton2
		,System.Action ticketButton1
		,System.Action ticketButton2

	)
	{

		// The "1" actions are the single draw and the "2" actions the continuous draw, one pair
		// for each gacha kind.
		onPlayMoneyGacha                = moneyButton1;
		onPlayStoreCoinGacha            = storeCoinButton1;
		onPlayEventGacha                = eventButton1;


		onContinuityPlayMoneyGacha      = moneyButton2;
		onContinuityPlayStoreCoinGacha  = storeCoinButton2;
		onContinuityPlayEventGacha      = eventButton2;

		onPlayTicketGacha    = ticketButton1;
		onContinuityPlayTicketGacha      = ticketButton2;

	}

	/// <summary>
	/// ガチャのUI追加
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="id">Identifier.</param>
	/// <param name="button1">Button1.</param>
	public void AddUI(int type, int id, System.Action button1) {
		// Every panel's buttons are wired to this list's TouchButton and ContinuityTouchButton,
		// which dispatch by the selected kind.
		GameObject original = AssetManager.instance.GetPrefabFromBundle("prefabs/gacha_ab", "BeforPlayUI");
		GameObject gacha = Instantiate(original) as GameObject;
		GachaUI ui = gacha.GetComponent<GachaUI>();
		ui.transform.SetParent(uiParent);
		ui.transform.localScale = Vector3.one;

		ui.SetData(type, id, this.TouchButton, this.ContinuityTouchButton);
		uiList.Add(ui);

		GameObject original2 = AssetManager.instance.GetPrefabFromBundle("prefabs/gacha_ab", "GachaChangeButton");
		GameObject button = Instantiate(original2) as GameObject;
		button.transform.SetParent(changeButtonParent);
		button.transform.localScale = Vector3.one;
		GachaChangeButton changeButton = button.GetComponent<GachaChangeButton>();
		// The button is initialised after the panel is added, so its number equals the panel's
		// position: the third call gives 2.
		changeButton.Init(uiList.Count - 1);
		changeButtonList.Add(changeButton);

	}

	// overload for gacha.
	public void AddUI(GachaUIList.GachaKind kind, int id) {
		AddUI((int)kind, id);
	}

	//! Don't use Action
	public void AddUI(int type, int id) {
		GameObject original = AssetManager.instance.GetPrefabFromBundle("prefabs/gacha_ab", "BeforPlayUI");
		GameObject gacha = Instantiate(original) as GameObject;
		GachaUI ui = gacha.GetComponent<GachaUI>();
		ui.transform.SetParent(uiParent);
		ui.transform.localScale = Vector3.one;

		ui.SetData(type, id, this.TouchButton, this.ContinuityTouchButton);
		uiList.Add(ui);

		GameObject original2 = AssetManager.instance.GetPrefabFromBundle("prefabs/gacha_ab", "GachaChangeButton");
		GameObject button = Instantiate(original2) as GameObject;
		button.transform.SetParent(changeButtonParent);
		button.transform.localScale = Vector3.one;
		GachaChangeButton changeButton = button.GetComponent<GachaChangeButton>();
		changeButton.Init(uiList.Count - 1);
		changeButtonList.Add(changeButton);
		
	}

	/// <summary>
	/// Unlike Resize, the content width is set straight to zero here; index is left as it is until
	/// ResetGacha sets it again.
	/// </summary>
	public void DeleteUIAll()
	{
		uiParent.DestroyChildren();
		uiList.Clear();
		changeButtonParent.DestroyChildren();
		changeButtonList.Clear();


		Vector2 sizeDelta = uiParent.GetComponent<RectTransform>().sizeDelta;
		GridLayoutGroup layout = scroll.content.GetComponent<GridLayoutGroup>();
		sizeDelta.x = 0;
		uiParent.GetComponent<RectTransform>().sizeDelta = sizeDelta;

		scroll.SetStatus(uiList.Count);
		scroll.horizontalNormalizedPosition = 1;
	}

	public void Resize()
	{
		RectTransform rt = uiParent as RectTransform;
		Vector2 sizeDelta = rt.sizeDelta;
		GridLayoutGroup layout = scroll.content.GetComponent<GridLayoutGroup>();
		// Width is count × cell + (count−1) × spacing + both paddings. For example, 3 panels of
		// 600 with spacing 20 and padding 10+10 give 1800+40+20 = 1860.
		sizeDelta.x = uiList.Count * (int)(layout.cellSize.x) + ((uiList.Count-1) *(int)layout.spacing.x) + layout.padding.left + layout.padding.right;
		rt.sizeDelta = sizeDelta;

		scroll.SetStatus(uiList.Count);
	}

	public void CheckUIData(int type, int id)
	{
		GachaData.Data gachaData = GachaData.Get(type, id);
	}

	public void CheckUIData(GachaData.Type gachaType, int id)
	{
		GachaData.Data gachaData = GachaData.Get(gachaType, id);
		// Applies to the panel at the current index, not to one found by id.
		uiList[index].EnableButton(!gachaData.IsLimit() );
	}

	/// <summary>
	/// ガチャを遊べるかどうか
	/// </summary>
	/// <returns><c>true</c>, if can play was checked, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="id">Identifier.</param>
	public bool CheckCanPlay(int type, int id)
	{
		// The type here is the numeric GachaKind value (Rare 0, Normal 1, …), not GachaData's
		// category number. It returns false when no panel has that kind and id.
		GachaUI ui = uiList.Find(x => x.type == (GachaUIList.GachaKind)type && x.id == id);
		if (ui == null) return false;
		return ui.CheckCanPlay();
	}

	public bool ResetGacha()
	{
		// Snaps to the first page and calls SetGacha directly rather than waiting for a snap
		// callback. With no panels, SetGacha just hides the title.
		scroll.SetSnapRect(0, 0);
		SetGacha(0, 0);
		return uiList.Count > 0;
	}

	public void PrevGacha()
	{
		if (index > 0) ChangeGacha(-1);
	}

	public void NextGacha()
	{
		if (index < uiList.Count - 1) ChangeGacha(1);
	}

	public void ChangeGacha(int diff)
	{
		// The current panel fades out at once; the new page fades in when the snap finishes and
		// SetGacha runs.
		scroll.SetSnapRect(index + diff, 0);
		uiList[index].UIFade(false);
	}

	public void BeginDrag(int xIndex, int yIndex)
	{
		uiList[index].UIFade(false);
	}

	public void SetGacha(int xIndex, int yIndex)
	{
		Debug.Log("SetGachaIndex : " + xIndex + ", " + yIndex + "   uiCount : " + uiList.Count);

		//! GachaSceneでのみScroll処理をして欲しい
		if (SingletonMonoBehaviour<SceneTransition>.Instance.GetSceneName().Equals("Gacha")  == false){
			return;
		}


		if (uiList.Count <= 0) {
			titleImage.gameObject.SetActive (false);
			return;
		}

		// The sound plays only when the page actually changes, not when the same page is snapped
		// to again.
		if (index != xIndex) {
			SoundManager.Instance.playSe (SoundManager.SE.BUTTON_OK);	
		}
		index = xIndex;

		GachaUIList.GachaKind gachaType = uiList [xIndex].type;
		int id = uiList [xIndex].id;

		string spriteType = string.Empty;
		if (gachaType == GachaKind.Normal) {
			spriteType = "normal";

		} else if (gachaType == GachaKind.Rare) {
			spriteType = "rare";
		} else if (gachaType == GachaKind.Event) {
			spriteType = "event";
		} else if (gachaType == GachaKind.Ticket) {
			spriteType = "event";
		}


		titleImage.sprite = SpriteManager.GetSprite (SpriteManager.Atlas.Gacha, "gacha_title_" + spriteType);
		curtainLeft.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.GachaCurtain, "curtain_left_" + spriteType);
		curtainRight.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.GachaCurtain, "curtain_right_" + spriteType);

		// TouchButton and ContinuityTouchButton read this value to choose which action to run.
		GlobalData.Get ().gacha_type = (int)gachaType;

		nowGachaId = id;

		GachaData.Data gachaData = new GachaData.Data();
		if (gachaType == GachaKind.Normal) {
			// Normal and Rare clear the point display with 0, Event shows points for its id, and
			// Ticket shows ticket data for its id.
			this.evnetPointStatus.SetData(0);
			this.evnetPointStatusAfter.SetData(0);
			gachaData = GachaData.Get (1, id);
		} else if (gachaType == GachaKind.Rare) {
			this.evnetPointStatus.SetData(0);
			this.evnetPointStatusAfter.SetData(0);
			gachaData = GachaData.Get (2, id);
		} else if (gachaType == GachaKind.Event) {
			this.evnetPointStatus.SetData(id);
			this.evnetPointStatusAfter.SetData(id);
			gachaData = GachaData.Get (3, id);
		} else if (gachaType == GachaKind.Ticket) {
			this.evnetPointStatus.SetTicketData(id);
			this.evnetPointStatusAfter.SetTicketData(id);
			gachaData = GachaData.Get (5, id);
		}

		for(int i = 0; i < changeButtonList.Count; i++)
		{
			changeButtonList[i].ChangeButton(i == xIndex);
		}

		for(int j = 0; j < uiList.Count; j++)
		{
			uiList[j].Enable (j == xIndex);
		}

		// Each arrow shows only if there is a page in that direction; a single panel shows
		// neither.
		buttonArrowLeft.enabled = xIndex > 0;
		buttonArrowRight.enabled = xIndex < uiList.Count - 1;

		uiList [index].UIFade (true);
		// The fade-in is applied before the button state, so the selected panel ends shown and
		// enabled only if its limit is not reached.
		uiList[index].EnableButton(!gachaData.IsLimit());
	}

	/// <summary>
	/// ガチャの名称と限定ガシャ情報更新
	/// </summary>
	/// <param name="iGachaData">I gacha data.</param>
	public void setLimitCount(GachaData.Data iGachaData){
		// Both the within-limit and exceed-limit types show the remaining stock. EnabledLimitCount
		// shows sold out for zero or less. A type outside these three changes nothing.
		GachaData.Data.limitType limitType = iGachaData.getLimitType();
		if (limitType == GachaData.Data.limitType.none) {
			uiList [index].EnabledLimitCount(false, 0);
		} else if (limitType == GachaData.Data.limitType.withinLimit) {
			uiList [index].EnabledLimitCount(true, iGachaData.getLimitedGachaStockNum());
		} else if (limitType == GachaData.Data.limitType.exceedLimit) {
			uiList [index].EnabledLimitCount(true, iGachaData.getLimitedGachaStockNum());
		}
	}




	//! ガチャのボタンを押した時にガチャが分類ごとに２つ並んでるので、その時の処理
	private void TouchButton() {

		// Ignores taps while the selected panel is not fully shown, for example during a page
		// change.
		if (!uiList[index].GetButtonEnable()) {
			return;
		}


		// Routes by the kind that SetGacha stored globally rather than by the tapped panel's own
		// type.
		if (GlobalData.Get().gacha_type == (int)GachaUIList.GachaKind.Normal) {
			if (onPlayMoneyGacha != null) {
				onPlayMoneyGacha();
			}
		} else if (GlobalData.Get().gacha_type == (int)GachaUIList.GachaKind.Rare) {
			if (onPlayStoreCoinGacha != null) {
				onPlayStoreCoinGacha ();
			}
		} else if (GlobalData.Get().gacha_type == (int)GachaUIList.GachaKind.Event) {
			if (onPlayEventGacha != null) {
				onPlayEventGacha ();
			}
		} else if (GlobalData.Get ().gacha_type == (int)GachaUIList.GachaKind.Ticket) {
			if (onPlayTicketGacha != null) {
				onPlayTicketGacha ();
			}
		}
	}

	private void ContinuityTouchButton() {
		// Same visibility check and routing as TouchButton, but to the continuous-draw actions.
		if (!uiList[index].GetButtonEnable()) {
			return;
		}


		if (GlobalData.Get().gacha_type == (int)GachaUIList.GachaKind.Normal) {
			if (onContinuityPlayMoneyGacha != null) {
				onContinuityPlayMoneyGacha();
			}
		} else if (GlobalData.Get().gacha_type == (int)GachaUIList.GachaKind.Rare) {
			if (onContinuityPlayStoreCoinGacha != null) {
				onContinuityPlayStoreCoinGacha ();
			}
		} else if (GlobalData.Get().gacha_type == (int)GachaUIList.GachaKind.Event) {
			if (onContinuityPlayEventGacha != null) {
				onContinuityPlayEventGacha ();
			}
		} else if (GlobalData.Get ().gacha_type == (int)GachaUIList.GachaKind.Ticket) {
			if (onContinuityPlayTicketGacha != null) {
				onContinuityPlayTicketGacha ();
			}
		}		
	}


	void OnEnable()
	{
		// Shows only the selected panel and hides the rest instantly, so the carousel comes back
		// in a consistent state without animating.
		for(int i = 0; i < uiList.Count; i++)
		{
			uiList[i].UIView(i == index);
		}
	}

	/// <summary>
	/// These numeric values are stored in GlobalData.gacha_type, compared with ints passed to
	/// SetData and CheckCanPlay, and used plus one in banner names (Rare gives "01"). Changing them
	/// changes all of these.
	/// </summary>
	public enum GachaKind {
		Rare   = 0,
		Normal = 1,
		Event  = 2,
		Dummy1 = 3,
		Ticket = 4,
	}
}
