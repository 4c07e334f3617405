/*
 * Runs the gacha (random draw) scene: it builds one tab button per category that has playable
 * entries, lets the player pay for a single or ten-draw, and sends the request to the server. The
 * server's reply is turned into unit ids, new flags and amounts, which drive the curtain, light
 * and rarity-label animation. The shared fields now_result_id, now_result_kind, overlap and
 * mIsGachaEnd carry each result from the reveal coroutines to TouchGachaEnd, which advances a
 * ten-draw one result per tap and finally shows the after-play UI. The screen can also share a
 * screenshot of the result to social services.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;

public class GachaSceneManager : MonoBehaviour {
	/// <summary>
	/// Scroll list of gacha rows; its nowGachaId is the gacha that play, replay and the replay
	/// check act on.
	/// </summary>
	public GachaUIList		uiList;

	//ガチャを引く前のUIプレハブ
	public GameObject		beforePlayUI;
	//ガチャを引いた後のUIプレハブ
	public GameObject		afterPlayUI;
	//10回ガチャを引いた後のUIプレハブ
    public GameObject afterMultiPlayUI;

    //ガチャ演出
    public Image			charaStage;
	/// <summary>
	/// The two curtains start at x 0 and -200 in ViewReset and slide to -600 and 400 when a draw is
	/// revealed.
	/// </summary>
	public Image			curtainLeft;
	public Image			curtainRight;
	public Image			chara;
	/// <summary>
	/// Rarity label: its sprite is chosen per result, and its Animator being enabled is what lets
	/// TouchGachaEnd accept a tap during a ten-draw.
	/// </summary>
	public Image			rareLabel;
	/// <summary>
	/// Light and star effects are re-spritten every 0.1 seconds by Update; the star is hidden for
	/// rare_id 1.
	/// </summary>
	public Image			imageLight;
	public Image			imageStar;

    /// <summary>
    /// Shown while a result is on screen; tapping it calls TouchGachaEnd, and it is hidden once the
    /// after-play UI appears.
    /// </summary>
    public GameObject   gachaEndButton;
	/// <summary>
	/// Replay is shown only when uiList.CheckCanPlay allows another single draw, and the top button
	/// moves between x 458 and 336 to fill the gap.
	/// </summary>
	public GameObject   replayButton;
	public GameObject   topButton;

	/// <summary>
	/// statusWindow shows a single draw's result; statusWindowMultiGacha is filled once per
	/// ten-draw, with its last result.
	/// </summary>
	public GachaStatus	statusWindow;
	public GachaStatus	statusWindowMultiGacha;
	/// <summary>
	/// Grid of GachaUnitCell children filled by SetMultiGachaResult and shown by
	/// ViewMultiGachaResult.
	/// </summary>
	public GameObject	MultiGachaResult;

	public Animator		spotlight;

	public GameObject	imageTest;
	public GameObject	GachaRusultList;
	/// <summary>
	/// Parent with a GridLayoutGroup; Start creates the category tab buttons under it and sizes its
	/// height to fit them.
	/// </summary>
	public Transform	buttonListParent;

	//アイテムカテゴリの境界値
	private const int CATEGORY_UNIT = 100000;
	/// <summary>
	/// item_category ranges: below CATEGORY_UNIT is an item, between the two unit bounds is a kind
	/// 0 unit, above CATEGORY_V_UNIT a kind 1 unit; the unit id is item_category minus the bound
	/// minus 1.
	/// </summary>
	private const int CATEGORY_V_UNIT = 200000;
	private const int CATEGORY_PIECE_RARE = 8;

	//rare_id設定　デフォルトは見習い
	private int		rare_id = 1;

	/// <summary>
	/// Frame counter for the light and star sprites, cycling 1 to 5 with a step every 0.1 seconds
	/// of animeTimer.
	/// </summary>
	private int		animeCount = 1;
	private float	animeTimer = 0.0f;

	/// <summary>
	/// Set to (int)type by each play; -1 until the first play, and TouchReplay uses it to repeat
	/// the same kind of draw.
	/// </summary>
	private int		pushButtonId = -1;

	/// <summary>
	/// Result being shown, set by GetGachaResult; read by the duplicate modal in TouchGachaEnd and
	/// by the share text, and reset to -1 by TouchButtonTop and TouchReplay.
	/// </summary>
	private int now_result_id = -1;
	private int now_result_kind = -1;
	/// <summary>
	/// overlap is set when the drawn unit was already owned, so the next TouchGachaEnd opens the
	/// duplicate modal first; unitOverlap is the OverLevelUp result passed to that modal.
	/// </summary>
	private bool overlap = false;
	private bool unitOverlap = false;
	/// <summary>
	/// Selected tab; Start overwrites it with the first category that got a button, or leaves
	/// Normal when none did.
	/// </summary>
	private GachaData.Category gachaCategory = GachaData.Category.Limited;
	private List<GachaListChangeButton> buttonList = new List<GachaListChangeButton>();

	[SerializeField]
	private Image CopyRightImage;

	/// <summary>
	/// Event tokens indexed by (int)SocialConnector.ServiceType in PostMessageWithPhoto, so the
	/// service types must map to indexes 0 to 2.
	/// </summary>
	private string[] aTokens	= new string[]{"ADJUST_EVENT_TOKEN_0","ADJUST_EVENT_TOKEN_1","ADJUST_EVENT_TOKEN_2"};


	/// <summary>
	/// false for a single draw and true during a ten-draw; SetGachaResult uses it to choose which
	/// status window to fill.
	/// </summary>
	private bool gachaTypeDeterminationFlag = false;
	/// <summary>
	/// gachaMaxNum ends as the last index of the ten-draw reply (count - 1); gachaCounter counts
	/// SetGachaResult calls until it reaches count, e.g. 10 results give gachaMaxNum 9 and the
	/// window is set on the 10th call.
	/// </summary>
	private int gachaMaxNum = 0;
	private int gachaCounter = 0;

	private void Awake()
	{
		// With no chapter data loaded the scene cannot work, so it goes back to the Title scene
		// before Start runs.
		if ( GlobalData.Get().chapter_data.Count <= 0 )
		{
			SceneManager.LoadScene("Title");
			return;
		}
	}

	// Use this for initialization
	void Start() {

		// The Gacha atlas must be loaded before SetGacha and the result sprites request from it.
		SpriteManager.LoadAtlas(SpriteManager.Atlas.Gacha);

		gachaCategory = GachaData.Category.Normal;
		bool isFirst = false;
		GachaData.Category[] gachaCategorys =
			new GachaData.Category[]{
				GachaData.Category.Limited,					// フェスガチャ
				GachaData.Category.Favourite,				// 新章開幕ガチャ
				GachaData.Category.Rare,					// レアガチャ
				GachaData.Category.Request,					// おねだり
				GachaData.Category.Event,
				GachaData.Category.Normal,
				GachaData.Category.Ticket,
			};

		GameObject prefab = AssetManager.instance.GetPrefabFromBundle(
				"prefabs/gacha_ab",
				"GachaListChangeButton");

		// The array fixes the tab order; a category gets a button only if it has at least one
		// entry whose IsLimit() is false.
		foreach(GachaData.Category category in gachaCategorys)
		{
			if(GachaData.GetAll(category).Count == 0 ||
					GachaData.GetAll(category).FindAll(x => x.IsLimit() == false).Count == 0)
				continue;
			GameObject item = (GameObject)Instantiate(prefab);
			Transform transform = item.transform;
			transform.SetParent(buttonListParent);
			transform.localScale = Vector3.one;
			UnityEngine.Events.UnityAction action;
			// Each button's click handler selects its category and rebuilds the list through
			// SetGacha.
			switch(category)
			{
				case GachaData.Category.Limited:
					action = this.SetLimitedGacha;
					break;
				case GachaData.Category.Request:
					action = this.SetRequestGacha;
					break;
				case GachaData.Category.Favourite:
					action = this.SetFavouriteGacha;
					break;
				case GachaData.Category.Rare:
					action = this.SetRareGacha;
					break;
				case GachaData.Category.Event:
					action = this.SetEventGacha;
					break;
				case GachaData.Category.Normal:
					action = this.SetNormalGacha;
					break;
				case GachaData.Category.Ticket:
					action = this.SetTicketGacha;
					break;
				default:
					action = this.SetNormalGacha;
					break;
			}
			GachaListChangeButton button = transform.GetComponent<GachaListChangeButton>();
			button.Init(category, action);
			buttonList.Add(button);
			
			// The first category that gets a button, in array order, becomes the initially
			// selected tab.
			if(isFirst == false)
			{
				isFirst = true;
				gachaCategory = category;
			}
		}
		RectTransform rect = buttonListParent as RectTransform;
		Vector2 size = rect.sizeDelta;
		GridLayoutGroup grid = buttonListParent.GetComponent<GridLayoutGroup>();
		// Height is rows times cell height plus gaps between rows plus top and bottom padding;
		// e.g. 3 buttons, cell 80, spacing 10, padding 5 and 5 gives 240 + 20 + 10 = 270.
		size.y = buttonList.Count * (int)grid.cellSize.y + ((buttonList.Count - 1) * (int)grid.spacing.y) + grid.padding.top + grid.padding.bottom;
		rect.sizeDelta = size;

		uiList.SetButtonAction(
				  this.TouchPlayMoney, this.TouchMultiPlayMoney
				, this.TouchPlayStoreCoin, this.TouchMultiPlayStoreCoin
				, this.TouchPlayEvent, this.TouchMultiPlayEvent
				, this.TouchPlayTicket, this.TouchMultiPlayTicket);

		SetGacha();
		// When ResetGacha reports false, a maintenance message is shown and closing it returns to
		// the Map scene; the rest of Start is skipped.
		if(uiList.ResetGacha() == false)
		{
			GameStrings obj = GameStrings.GetInstance();
			ModalMessage.Open(
				obj.GetString("MAINTENANCE_TITLE"),
				obj.GetString("MAINTENANCE_MESSAGE"),
				()=>{
					SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
				});
			return;
		}

		// true keeps the before-play UI visible and starts the gacha BGM.
		ViewReset(true);

		GlobalData.Get().checkTutorialFlag(53);
		PeepOutCharaManager.Init(beforePlayUI.transform.parent);
	}

	// Update is called once per frame
	void Update() {

		// flashTween is the fade-in started at reveal; once it has finished (enabled false), the
		// flash stays for 0.5 seconds before this fades it out, and the null reset makes it happen
		// once per reveal.
		if(flashTween != null && flashTween.enabled == false)
		{
			flashTimer += Time.deltaTime;
			if(flashTimer > 0.5f)
			{
				flashTween = null;
				flashTimer = 0;
				MyTween.Add(flash, 0.3f, 0.0f, MyTween.Loop.ONCE).FadeOut();
			}
		}

		animeTimer += Time.deltaTime;

		// Every 0.1 seconds the frame advances and wraps from 5 to 1; the sprite name is light_ +
		// rare_id + two-digit frame, e.g. rare_id 3 on frame 2 gives light_302.
		if ( animeTimer >= 0.1f )
		{
			animeTimer = 0.0f;

			animeCount++;

			if ( animeCount > 5 )
			{
				animeCount = 1;
			}

			imageLight.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.GachaEffect,"light_" + rare_id + animeCount.ToString("D2"));
			// Native size is taken and then scaled by 1.5 on each frame change, so the 1.5 factor
			// does not accumulate.
			imageLight.SetNativeSize();

			Vector2 v = imageLight.GetComponent<RectTransform>().sizeDelta;
			imageLight.GetComponent<RectTransform>().sizeDelta = v * 1.5f;


			// rare_id 1 shows no star (PlayGacha hides it), so its sprite update is skipped.
			if ( rare_id == 1 )
			{
				return;
			}

			imageStar.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.GachaEffect,"star_" + animeCount.ToString("D2"));
			imageStar.SetNativeSize();

			v = imageStar.GetComponent<RectTransform>().sizeDelta;
			imageStar.GetComponent<RectTransform>().sizeDelta = v * 1.5f;
		}

		//点検中プレ告知が出ていれば表示更新処理実行
		MaintenancePreNotice.GetInstance().MaintenancePreNoticeUpdate();
	}

	/// <summary>
	/// Each Set*Gacha handler only records the tab's category and rebuilds the list with SetGacha.
	/// </summary>
	void SetTicketGacha()
	{
		gachaCategory = GachaData.Category.Ticket;
		SetGacha();
	}

	void SetNormalGacha()
	{
		gachaCategory = GachaData.Category.Normal;
		SetGacha();
	}

	void SetRareGacha()
	{
		gachaCategory = GachaData.Category.Rare;
		SetGacha();
	}

	void SetEventGacha()
	{
		gachaCategory = GachaData.Category.Event;
		SetGacha();
	}

	//------------------------------------------
	// 制限ガチャへ遷移
	//------------------------------------------
	void SetLimitedGacha()
	{
		gachaCategory = GachaData.Category.Limited;
		SetGacha();
	}

	void SetFavouriteGacha()
	{
		gachaCategory = GachaData.Category.Favourite;
		SetGacha();
	}

	void SetRequestGacha()
	{
		gachaCategory = GachaData.Category.Request;
		SetGacha();
	}

	/// <summary>
	/// Rebuilds the gacha rows for gachaCategory: clears uiList, highlights the matching tab button
	/// and adds one row per entry, then resizes and resets the list.
	/// </summary>
	void SetGacha()
	{
		uiList.DeleteUIAll();
		for(int index = 0; index < buttonList.Count; ++index)
		{
			buttonList[index].Enable(buttonList[index].IsMatchCategory(gachaCategory));
		}
		List<GachaData.Data> gachaData = GachaData.GetAll(gachaCategory);
		for(int index = 0; index < gachaData.Count; ++index)
		{
			GachaData.Data data = gachaData[index];
			// While normal_gacha_maintenance is set no rows are added at all, for every category.
			if(GlobalData.Get().normal_gacha_maintenance == false)
			{
				// Normal, Rare and Ticket types map to their own row kind; any other gacha_type is
				// shown as an Event row.
				GachaUIList.GachaKind kind =
					(data.gacha_type == (int)(GachaData.Type.Normal)) ? (GachaUIList.GachaKind.Normal) :
					(data.gacha_type == (int)(GachaData.Type.Rare)) ? (GachaUIList.GachaKind.Rare) : (GachaUIList.GachaKind.Event);
				if(data.gacha_type == (int)(GachaData.Type.Ticket))
					kind = GachaUIList.GachaKind.Ticket;
				uiList.AddUI(kind, data.gacha_id);
			}
		}
		uiList.Resize();
		uiList.ResetGacha();
	}

	/////////////////////////////////////////////
	// 画面の表示を初期状態にする
	/////////////////////////////////////////////
	private void ViewReset(bool viewBeforUI)
	{
		// Puts the stage back to the before-draw state: stops the stage slide, hides result
		// screens, moves curtains and stage back and resets the flash.
		if(stageTween != null)
		{
			stageTween.Stop();
			stageTween = null;
		}

		beforePlayUI.SetActive(viewBeforUI);
		afterPlayUI.SetActive(false);
		MultiGachaResult.SetActive(false);
		curtainLeft.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		curtainRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200,0);
		charaStage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		rareLabel.gameObject.SetActive(false);
		// The flash object is forced active with alpha 0 so the next FadeIn starts from
		// transparent.
		if(!flash.activeSelf)
		{
			flash.SetActive (true);
		}
		flash.GetComponent<CanvasRenderer>().SetAlpha(0.0f);

		SingletonMonoBehaviour<SoundManager>.Instance.playBgm(SoundManager.BGM.GACHA,1.0f);
	}

	//ガチャ画面
	private IEnumerator PlayGacha(int unit_id, int item_category, bool isNew, int amount = 0)
	{
		// Reveal coroutine for a single draw: hides the before-play UI, starts the label,
		// spotlight, curtain and flash animations, picks rare_id and then shows and records the
		// result.
		Debug.Log("PlayGacha   unit_id : " + unit_id + "   kind : " + item_category );

		//少し待つ（ボタン連打対策（1回目のボタン押下イベントが残ってしまっている場合があるため））
		yield return new WaitForSeconds(0.3f); 

		beforePlayUI.SetActive(false);

		rareLabel.GetComponent<Animator>().enabled = true;

		SingletonMonoBehaviour<SoundManager>.Instance.stopBgm();

		rareLabel.gameObject.SetActive(true);
		rareLabel.GetComponent<Animator>().Play("GachaRareLabelIn");
		spotlight.SetTrigger("playGacha");
		// Items always use rare_id 1; units take rare_id from their unit data, kind 1 above
		// CATEGORY_V_UNIT and kind 0 between the bounds.
		if( item_category < CATEGORY_UNIT )
		{
			rare_id = 1;
		}
		else if ( item_category > CATEGORY_V_UNIT )
		{
			UnitData ud = GlobalData.Get().GetUnitData(unit_id, 1);
			rare_id = ud.rare_id;
		}
		else if ( item_category > CATEGORY_UNIT )
		{ 
			UnitData ud = GlobalData.Get().GetUnitData(unit_id, 0);
			rare_id = ud.rare_id;
		}

		MyTween.Add(curtainLeft.gameObject,0.5f,2.0f,MyTween.Loop.ONCE)
			.Move2D(new Vector2(-600,0));
		// TouchGachaEnd ignores taps until this curtain tween has finished.
		gachaTween = MyTween.Add(curtainRight.gameObject,0.5f,2.0f,MyTween.Loop.ONCE)
			.Move2D(new Vector2(400,0));

		gachaEndButton.SetActive(true);

		flashTween = MyTween.Add(flash, 0.1f, 1.9f, MyTween.Loop.ONCE).FadeIn();

		// pushButtonId 1 plays GACHA_NORMAL and any other value GACHA_RARE; the drum roll is
		// played as well.
		if(pushButtonId == 1)
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.GACHA_NORMAL, 2.3f);
		else
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.GACHA_RARE, 2.3f);
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.DRAMROLL);

		if(rare_id == 1)
		{
			imageStar.gameObject.SetActive(false);
		}
		else
		{
			imageStar.gameObject.SetActive(true);
		}

		// false routes SetGachaResult to the single-result status window.
		gachaTypeDeterminationFlag = false;
		SetGachaResult(rare_id,unit_id,item_category,isNew);
		GetGachaResult(unit_id, item_category, false, amount);
	}

	/// <summary>
	/// Ten-draw handshake: PlayMultiGacha clears mIsGachaEnd and waits; TouchGachaEnd sets it back
	/// to true to move to the next result. mMultiGachaPlay marks a ten-draw and mMultiGachaPlayEnd
	/// is set after the last result.
	/// </summary>
	private bool mIsGachaEnd = true;
	private bool mMultiGachaPlay = false;
	private bool mMultiGachaPlayEnd = false;
	private GachaUnitCell[] mCharaListCells;

	/// <summary>
	/// Reveal coroutine for a ten-draw: fills the result grid first, then shows each result in
	/// turn, waiting for a tap between them.
	/// </summary>
	private IEnumerator PlayMultiGacha(int[] iUnitIDs, int[] iItemCategory, bool[] iIsNews, int[] iAmount)
	{
		//少し待つ（ボタン連打対策（1回目のボタン押下イベントが残ってしまっている場合があるため））
		yield return new WaitForSeconds(0.3f);

		beforePlayUI.SetActive(false);

		rareLabel.GetComponent<Animator>().enabled = true;

		SingletonMonoBehaviour<SoundManager>.Instance.stopBgm();

		rareLabel.gameObject.SetActive(true);
		rareLabel.GetComponent<Animator>().Play("GachaRareLabelIn");
		spotlight.SetTrigger("playGacha");

		MyTween.Add(curtainLeft.gameObject,0.5f,2.0f,MyTween.Loop.ONCE)
						.Move2D(new Vector2(-600,0));
		gachaTween = MyTween.Add(curtainRight.gameObject,0.5f,2.0f,MyTween.Loop.ONCE)
						.Move2D(new Vector2(400,0));

		gachaEndButton.SetActive(true);

		flashTween = MyTween.Add(flash, 0.1f, 1.9f, MyTween.Loop.ONCE).FadeIn();

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.DRAMROLL);
		SetMultiGachaResult(iUnitIDs, iItemCategory, iIsNews);

		mMultiGachaPlayEnd = false;
		// isNewMulti is true when more than one result is new; it is passed to GetGachaResult and
		// decides whether voice data is fetched after the loop.
		bool isNewMulti = Array.FindAll(iIsNews, x => {
			bool aIsTrue = true;
			return (x == aIsTrue);
		}).Length > 1;
		int aIndex = 0;
		while(aIndex < iUnitIDs.Length)
		{
			float aSoundDuration = 0.0f;
			// Only the first result's sound gets the 2.3 delay so later results play their sound
			// at once.
			if(aIndex == 0)
			{
				aSoundDuration = 2.3f;
			}
			if(GlobalData.Get().gacha_type == (int)(GachaData.Type.Normal))
				SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.GACHA_NORMAL, aSoundDuration);
			else
				SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.GACHA_RARE, aSoundDuration);

			if(iItemCategory[aIndex] < CATEGORY_UNIT)
			{
				rare_id = 1;
			}
			else if(iItemCategory[aIndex] < CATEGORY_V_UNIT)
			{
				UnitData ud = GlobalData.Get().GetUnitData(iUnitIDs[aIndex], 0);
				rare_id = ud.rare_id;
			}
			else
			{
				UnitData ud = GlobalData.Get().GetUnitData(iUnitIDs[aIndex], 1);
				rare_id = ud.rare_id;
			}
			if(rare_id == 1)
				imageStar.gameObject.SetActive(false);
			else
				imageStar.gameObject.SetActive(true);

			// Clearing mIsGachaEnd before showing the result holds the loop below until
			// TouchGachaEnd sets it again.
			mIsGachaEnd = false;
			gachaTypeDeterminationFlag = true;
			SetGachaResult(rare_id, iUnitIDs[aIndex], iItemCategory[aIndex],iIsNews[aIndex]);
			GetGachaResult(iUnitIDs[aIndex], iItemCategory[aIndex], isNewMulti, iAmount[aIndex]);

			rareLabel.GetComponent<Animator>().enabled = true;
			rareLabel.gameObject.SetActive(true);

			Animator aRareLabelAnimetor = rareLabel.GetComponent<Animator>();
			// Restarts the label's in animation at a fixed time of 4 for each result after the
			// first reveal.
			aRareLabelAnimetor.PlayInFixedTime("GachaRareLabelIn",0,4);

			while(!mIsGachaEnd)
			{
				yield return null;
			}
			++aIndex;
		}
		mMultiGachaPlayEnd = true;

		//ガチャが新キャラだった場合の音声を取得
		if(isNewMulti)
		{
			// After all results, new voice data is requested and handed to UserUnitVoices.
			SingletonMonoBehaviour<APIConnector>.Instance.WWW(
				UrlDefine.Get(UrlDefine.Kind.UNIT_DATA_VOICE), null,
				(aNewData) => {
					UserUnitVoices.GetInstance().UpdateData(aNewData);
				}, null);
		}
	}

	// ガチャ結果の表示
	public void SetGachaResult(int rare_id, int unit_id, int item_category, bool aIsNew)
	{
		// kind is 0 for a kind 0 unit, 1 for a kind 1 unit and 2 for an item, and is passed to the
		// status window.
		int kind = 0;
		//レア度
		rareLabel.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "gacha_rare_"+rare_id);
		rareLabel.SetNativeSize();

		//キャラクター
		if( item_category > CATEGORY_UNIT && item_category < CATEGORY_V_UNIT)	//ガチャ結果がキャラクターだったら
		{
			// Unit sprites are named from unit_id + 1 in three digits; e.g. unit_id 4 of kind 0
			// gives chara_1005_g and of kind 1 chara_2005_g.
			string ss = "chara_1" + (unit_id + 1).ToString("D3") + "_g";
			chara.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaGacha, ss, ss);
		}
		else if(item_category > CATEGORY_V_UNIT)	//ガチャ結果がキャラクターだったら
		{
			string ss = "chara_2" + (unit_id + 1).ToString("D3") + "_g";
			chara.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaGacha, ss, ss);
			kind = 1;
		}
		else
		{
			// Items are drawn from the Item atlas by item_category as two or more digits, e.g. 7
			// gives item_07.
			string ss = "item_" + item_category.ToString("D2");
			chara.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Item, ss);
			kind = 2;
		}
		chara.SetNativeSize();

		// During a ten-draw the multi window is set only when gachaCounter reaches gachaMaxNum +
		// 1, so it shows the last result and the counter restarts for the next draw.
		if(gachaTypeDeterminationFlag == false)
		{
			statusWindow.SetStatus(item_category,unit_id,aIsNew,kind);
		}
		else
		{
			gachaCounter ++;
			if((gachaMaxNum + 1) == gachaCounter)
			{
				statusWindowMultiGacha.SetStatus(item_category,unit_id,aIsNew,kind);
				gachaCounter = 0;
			}
		}

		// A new result gets the current DummyGetID as get_id, and the counter is decremented so
		// every new result gets its own value.
		if ( aIsNew == true )
		{
			if ( item_category > CATEGORY_UNIT && item_category < CATEGORY_V_UNIT )
			{
				GlobalData.Get().unit_data[unit_id].get_id = GlobalData.Get().DummyGetID;
			}
			else if ( item_category > CATEGORY_PIECE_RARE )
			{
				GlobalData.Get().rare_unit_data[unit_id].get_id = GlobalData.Get().DummyGetID;
			}
			GlobalData.Get().DummyGetID--;
		}
		// Restarts the light and star animation at frame 1 for the new result.
		animeCount = 1;
		animeTimer = 0.0f;
	}
    
	/// <summary>
	/// Fills the result grid cells in order; results beyond the number of cells are not shown.
	/// Items get rare 1, kind -1 and attribute 0; units get rare and attack type from their unit
	/// data.
	/// </summary>
	public void SetMultiGachaResult(int[] iUnitIDs, int[] iItemCategory, bool[] iIsNews)
	{
		mCharaListCells = MultiGachaResult.GetComponentsInChildren<GachaUnitCell>(true);
		for (int aIndex = 0; aIndex < iUnitIDs.Length && aIndex < mCharaListCells.Length; aIndex++)
		{
			int aRareID = 1;
			int aKind = -1;
			int aAttribute = 0;
			if( iItemCategory[aIndex] < CATEGORY_UNIT)
			{
				aRareID = 1;
			}
			else
			{
				if(iItemCategory[aIndex] > CATEGORY_V_UNIT )
				{
					aKind = 1;
				}
				else
				{
					aKind = 0;
				}
				UnitData ud = GlobalData.Get().GetUnitData(iUnitIDs[aIndex], aKind);
				aRareID = ud.rare_id;
				aAttribute = (int)ud.attack_type;
			}
			bool aIsNew = iIsNews[aIndex];
			mCharaListCells[aIndex].SetData(iUnitIDs[aIndex], aKind, aRareID, aIsNew, aAttribute);
			// New units are stamped with DummyGetID the same way SetGachaResult does, and the
			// counter is decremented for every new result.
			if(aIsNew == true)
			{
				if ( iItemCategory[aIndex] > CATEGORY_UNIT && iItemCategory[aIndex] < CATEGORY_V_UNIT )
				{
					GlobalData.Get().unit_data[iUnitIDs[aIndex]].get_id = GlobalData.Get().DummyGetID;
				}
				else if ( iItemCategory[aIndex] > CATEGORY_V_UNIT )
				{
					GlobalData.Get().rare_unit_data[iUnitIDs[aIndex]].get_id = GlobalData.Get().DummyGetID;
				}
				GlobalData.Get().DummyGetID--;
			}
		}
	}

	//ガチャの結果を確認して処理
	void GetGachaResult(int unit_id, int item_category, bool isMulti, int amount=0 )
	{
		// Records the result for later taps and unlocks or levels the unit; item results only
		// update now_result_id and now_result_kind.
		Debug.Log("unit_id : " + unit_id + "   kind : " + item_category);

		now_result_id = unit_id;
		now_result_kind = item_category;

		//ガチャ結果がキャラクターだったら
		if( item_category > CATEGORY_UNIT )
		{
			int kind = -1;
			// V +
			if( item_category > CATEGORY_V_UNIT )
			{
				kind = 1;
			}
			else
			{
				kind = 0;
			}
			// An already opened unit is a duplicate: overlap makes the next TouchGachaEnd show the
			// duplicate modal, and unitOverlap keeps what OverLevelUp returned; otherwise the unit
			// is opened, with the last argument true only for single draws.
			if ( GlobalData.Get().UnitOpenFlag( unit_id,kind ) )
			{
				overlap = true;
				unitOverlap = GlobalData.Get().OverLevelUp( unit_id,kind,false);
			}
			else
			{
				GlobalData.Get().UnitOpen( unit_id, kind ,!isMulti);
			}
		}
	}

	//結果表示画面へ切り替え
	public void ViewMultiGachaResult()
	{
		// false keeps the before-play UI hidden while the ten-draw grid is shown.
		ViewReset(false);
		MultiGachaResult.SetActive(true);
	}

	/// <summary>
	/// gachaTween gates TouchGachaEnd, stageTween is stopped by ViewReset, and flashTween with
	/// flashTimer drives the flash fade in Update.
	/// </summary>
	MyTween gachaTween;
	MyTween stageTween;
	MyTween flashTween;
	float flashTimer;
	public GameObject flash;
	/////////////////////////////////////////////
	// ガチャの最後のボタンタッチ時
	/////////////////////////////////////////////
	public void TouchGachaEnd()
	{
		//Tween中なら押せない
		if ( gachaTween == null || gachaTween.enabled == true )
		{
			return;
		}

		// During a ten-draw, a tap is ignored while the label's Animator is disabled, which it is
		// after the previous tap until the next result re-enables it.
		if(mIsGachaEnd == false)
		{
			if(rareLabel.GetComponent<Animator>().enabled == false)
			{
				return;
			}
		}

		// The duplicate modal comes first; its close callback calls TouchGachaEnd again, and
		// overlap is already false, so the normal steps then run.
		if(overlap == true)
		{
			//再生済みフラグを初期化
			overlap = false;

			int aIsKind = 0;
			if(now_result_kind > CATEGORY_V_UNIT)
			{
				aIsKind = 1;
			}

			ModalCharaOverlap.Open(now_result_id,
				aIsKind,
				unitOverlap,
				()=>
				{
					TouchGachaEnd();
				});
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		rareLabel.GetComponent<Animator>().enabled = false;
		rareLabel.transform.localScale = (Vector2.one);
		// mIsGachaEnd is true for single draws and after the last ten-draw tap; otherwise this tap
		// only releases PlayMultiGacha to show the next result.
		if(mIsGachaEnd)
		{
			if(mMultiGachaPlay)
			{
				// After the last ten-draw result the coroutine needs a frame to set
				// mMultiGachaPlayEnd, so a tap before then does nothing; the next tap shows the
				// after-play UI.
				if(mMultiGachaPlayEnd)
				{
					stageTween = MyTween.Add(charaStage.gameObject,0.5f,0.0f,MyTween.Loop.ONCE)
									.Move2D(new Vector2(-200,0));
					gachaEndButton.SetActive(false);
					afterMultiPlayUI.SetActive(true);
				}
			}
			else
			{
				stageTween = MyTween.Add(charaStage.gameObject,0.5f,0.0f,MyTween.Loop.ONCE)
					.Move2D(new Vector2(-200,0));
				gachaEndButton.SetActive(false);
				afterPlayUI.SetActive(true);
				if(uiList.CheckCanPlay(GlobalData.Get().gacha_type, uiList.nowGachaId))
				{
					replayButton.SetActive(true);
					(topButton.transform as RectTransform).anchoredPosition = new Vector2(458, -128);
				}
				else
				{
					replayButton.SetActive(false);
					(topButton.transform as RectTransform).anchoredPosition = new Vector2(336, -128);
				}
			}
		}
		else
		{
			mIsGachaEnd = true;
		}
	}

	/////////////////////////////////////////////
	// もどるボタンタッチ
	/////////////////////////////////////////////
	public void TouchButtonBack()
	{
		// Leaves the gacha scene for the Map scene.
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
	}

	/////////////////////////////////////////////
	// チームへボタンタッチ
	/////////////////////////////////////////////
	public void TouchButtonGoTeam()
	{		
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Team");
	}

	/////////////////////////////////////////////
	// トップへ戻るボタンタッチ
	/////////////////////////////////////////////
	public void TouchButtonTop()
	{
		// Returns to the gacha list and clears the last result, so no duplicate modal or share
		// name carries over.
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		ViewReset(true);

		overlap = false;
		unitOverlap = false;
		now_result_id = -1;
		now_result_kind = -1;
	}

	/// <summary>
	/// Single draw of the given type: checks the player's balance for the selected gacha, logs
	/// analytics, posts exec 1 and the cost, and starts PlayGacha with the server's reply.
	/// </summary>
	public void TouchPlayOneGacha(GachaData.Type type)
	{
		// Taps that happen while the list is being dragged are ignored.
		if(uiList.scroll.isDragging)
			return;
		GameStrings obj = GameStrings.GetInstance();
		pushButtonId = (int)type;

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		int gachaId = uiList.nowGachaId;
		GachaData.Data data = GachaData.Get((int)type, gachaId);
		int cost = 0;
		string key = string.Empty;
		string url = string.Empty;
		if(type == GachaData.Type.Normal)
		{
			cost = data.coin;
			key = "coin";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_NORMAL);
			// When the balance is short, a shop or message modal opens, the before-play UI is
			// shown again and nothing is sent.
			if(GlobalData.Get().money < cost)
			{
				ModalShopMessage.Open(null);
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:Money", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + "1", 1);
			BindingMetaps.sendEvent("MoneyGacha", "GachaID:" + data.gacha_id + "-Exec:" + 1, 1);
		}
		else if(type == GachaData.Type.Rare)
		{
			cost = data.diamond;
			key = "store_coin";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_RARE);

			if (GlobalData.Get().getStoreCoin() < cost)
			{
				ModalStoreCoinShop.Open(true, null, true, null);
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:StoreCoin", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + "1", 1);
			BindingMetaps.sendEvent("StoreCoinGacha", "GachaID:" + data.gacha_id + "-Exec:" + 1, 1);
		}
		else if(type == GachaData.Type.Event)
		{
			cost = data.event_point;
			key = "event_point";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_EVENT);
			long havePoint = 0;
			// Event points are kept per gacha id, and a missing entry counts as 0.
			if(GlobalData.Get().event_point.ContainsKey(gachaId))
				havePoint = GlobalData.Get().event_point[gachaId];
			if ( havePoint < cost )
			{
				ModalMessage.Open( string.Empty, obj.GetString("CANT_LOTTERY_GACHA_MESSAGE"));
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:Event", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + "1", 1);
			BindingMetaps.sendEvent("EventGacha", "GachaID:" + data.gacha_id + "-Exec:" + 1, 1);
		}
		else if(type == GachaData.Type.Ticket)
		{
			cost = data.amount;
			key = "amount";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_TICKET);
			int havepoint = 0;
			// Tickets are counted per item_category of the gacha, and a missing entry counts as 0.
			if(GlobalData.Get().use_item_have_number.ContainsKey(data.item_category))
				havepoint = GlobalData.Get().use_item_have_number[data.item_category];
			if( havepoint < cost )
			{
				ModalMessage.Open( string.Empty, obj.GetString("CANT_LOTTERY_TICKET_GACHA_MESSAGE"));
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:Ticket", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + "1", 1);
			BindingMetaps.sendEvent("TicketGacha", "GachaID:" + data.gacha_id + "-Exec:" + 1, 1);
		}
		mMultiGachaPlay = false;
		beforePlayUI.SetActive(false);

		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("exec", "1");
		post.Add("gacha_id", data.gacha_id.ToString());
		// The cost is sent under the currency's own key, e.g. coin=300 for a Normal gacha costing
		// 300.
		post.Add(key, cost.ToString());

		if(type == GachaData.Type.Ticket)
			post.Add("item_category", data.item_category.ToString());
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(url, post, (str) =>
		{

			JSONObject json = new JSONObject( str );

			int item_category = int.Parse(json.GetField("item_category").ToString());
			int unit_id = -1;
			// Unit id comes from the category: e.g. 100005 gives 4 and 200003 gives 2; items keep
			// -1.
			if(item_category < CATEGORY_V_UNIT && item_category > CATEGORY_UNIT)
				unit_id = item_category - CATEGORY_UNIT - 1;
			else if(item_category > CATEGORY_V_UNIT)
				unit_id = item_category - CATEGORY_V_UNIT - 1;
			int amount = 0;
			if(json.HasField("amount"))
				amount = int.Parse(json.GetField("amount").ToString());
			bool isNew = false;
			// A unit is new unless the reply has an oden or over_limit field; items are never new.
			if(item_category > CATEGORY_UNIT && !json.HasField("oden") && !json.HasField("over_limit"))
				isNew = true;
			StartCoroutine(PlayGacha(unit_id, item_category, isNew,amount));

			// Lets the list refresh its data for this gacha after the play.
			uiList.CheckUIData(type, gachaId);

			//レアガチャの消費を行ったら消費数を送信
			if(type == GachaData.Type.Rare)
			{
				// Only Rare draws report the spent amount.
				BindingMetaps.sendSpend("Gacha", "n", cost);
			}
		}, null);
	}
	/// <summary>
	/// Ten-draw version of TouchPlayOneGacha: cost is ten times the unit price, e.g. 50 diamonds
	/// per draw gives 500, and the reply is an array with one entry per result.
	/// </summary>
	public void TouchPlayMultiGacha(GachaData.Type type)
	{
		if(uiList.scroll.isDragging)
			return;
		GameStrings obj = GameStrings.GetInstance();
		int multiNum = 10;
		pushButtonId = (int)type;

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		int gachaId = uiList.nowGachaId;
		GachaData.Data data = GachaData.Get((int)type, gachaId);
		int cost = 0;
		string key = string.Empty;
		string url = string.Empty;
		if(type == GachaData.Type.Normal)
		{
			cost = data.coin * multiNum;
			key = "coin";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_NORMAL);
			if(GlobalData.Get().money < cost)
			{
				ModalShopMessage.Open(null);
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:Money", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + multiNum.ToString(), 1);
			BindingMetaps.sendEvent("MoneyGacha", "GachaID:" + data.gacha_id + "-Exec:" + multiNum, 1);
		}
		else if(type == GachaData.Type.Rare)
		{
			cost = data.diamond * multiNum;
			key = "store_coin";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_RARE);
			if (GlobalData.Get().getStoreCoin() < cost)
			{
				ModalStoreCoinShop.Open(true, null, true, null);
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:StoreCoin", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + multiNum.ToString(), 1);
			BindingMetaps.sendEvent("StoreCoinGacha", "GachaID:" + data.gacha_id + "-Exec:" + multiNum, 1);
		}
		else if(type == GachaData.Type.Event)
		{
			cost = data.event_point * multiNum;
			key = "event_point";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_EVENT);
			long havePoint = 0;
			if(GlobalData.Get().event_point.ContainsKey(gachaId))
				havePoint = GlobalData.Get().event_point[gachaId];
			if(havePoint < cost)
			{
				ModalMessage.Open( string.Empty, obj.GetString("CANT_LOTTERY_GACHA_MESSAGE"));
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:Event", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + multiNum.ToString(), 1);
			BindingMetaps.sendEvent("EventGacha", "GachaID:" + data.gacha_id + "-Exec:" + multiNum, 1);
		}
		else if(type == GachaData.Type.Ticket)
		{
			cost = data.amount * multiNum;
			key = "amount";
			url = UrlDefine.Get(UrlDefine.Kind.GACHA_PLAY_TICKET);
			int havepoint = 0;
			if(GlobalData.Get().use_item_have_number.ContainsKey(data.item_category))
				havepoint = GlobalData.Get().use_item_have_number[data.item_category];
			if(havepoint < cost)
			{
				ModalMessage.Open( string.Empty, obj.GetString("CANT_LOTTERY_TICKET_GACHA_MESSAGE"));
				beforePlayUI.SetActive(true);
				return;
			}
			if(GlobalData.Get().gaObj != null)
				GlobalData.Get().gaObj.LogEvent("Gacha", "Type:Ticket", "GachaID:" + data.gacha_id.ToString() + "  Exec:" + multiNum.ToString(), 1);
			BindingMetaps.sendEvent("TicketGacha", "GachaID:" + data.gacha_id + "-Exec:" + multiNum, 1);
		}

		mMultiGachaPlay = true;
		beforePlayUI.SetActive(false);

		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("exec", multiNum.ToString());
		post.Add("gacha_id", data.gacha_id.ToString());
		post.Add(key, cost.ToString());

		if(type == GachaData.Type.Ticket)
			post.Add("item_category", data.item_category.ToString());
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(url, post, (str) =>
		{
			JSONObject json = new JSONObject(str);
			List<int> unitList = new List<int>();
			List<int> itemCategory = new List<int>();
			List<int> amountList = new List<int>();
			List<bool> isNewList = new List<bool>();
			// gachaMaxNum is overwritten on every entry and ends as the last index, which
			// SetGachaResult uses to find the final result.
			for(int index = 0; index < json.Count(); index++)
			{
				gachaMaxNum = index;
				int item_category = int.Parse(json[index].GetField("item_category").ToString());
				itemCategory.Add(item_category);
				// Each entry gets a unit id, amount and new flag in the same index order, so the
				// four arrays stay aligned for PlayMultiGacha.
				if(item_category > CATEGORY_V_UNIT)
					unitList.Add(item_category - CATEGORY_V_UNIT - 1);
				else if(item_category > CATEGORY_UNIT)
					unitList.Add(item_category - CATEGORY_UNIT - 1);
				else
					unitList.Add(-1);

				if(json[index].HasField("amount"))
					amountList.Add(int.Parse(json[index].GetField("amount").ToString()));
				else
					amountList.Add(0);

				if(item_category > CATEGORY_UNIT && json[index].GetField("oden") == null && json[index].GetField("over_limit") == null)
					isNewList.Add(true);
				else
					isNewList.Add(false);
			}
			StartCoroutine(PlayMultiGacha(unitList.ToArray(), itemCategory.ToArray(), isNewList.ToArray(), amountList.ToArray()));

			uiList.CheckUIData(type, gachaId);

			//レアガチャの消費を行ったら消費数を送信
			if(type == GachaData.Type.Rare)
			{
				BindingMetaps.sendSpend("Gacha", "n", cost);
			}
		}, null);
	}

	/// <summary>
	/// Each wrapper fixes the gacha type for the button wiring done in Start.
	/// </summary>
	public void TouchPlayMoney()
	{
		TouchPlayOneGacha(GachaData.Type.Normal);
	}

	public void TouchMultiPlayMoney()
	{
		TouchPlayMultiGacha(GachaData.Type.Normal);
	}

	public void TouchPlayStoreCoin()
	{
		TouchPlayOneGacha(GachaData.Type.Rare);
	}

	public void TouchMultiPlayStoreCoin()
	{
		TouchPlayMultiGacha(GachaData.Type.Rare);
	}

	public void TouchPlayEvent()
	{
		TouchPlayOneGacha(GachaData.Type.Event);
	}

	public void TouchMultiPlayEvent()
	{
		TouchPlayMultiGacha(GachaData.Type.Event);
	}

	public void TouchPlayTicket()
	{
		TouchPlayOneGacha(GachaData.Type.Ticket);
	}

	public void TouchMultiPlayTicket()
	{
		TouchPlayMultiGacha(GachaData.Type.Ticket);
	}

	/// <summary>
	/// Clears the previous result and repeats a single draw of the last used type; with
	/// pushButtonId still -1 no draw starts.
	/// </summary>
	public void TouchReplay()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		ViewReset(false);

		overlap = false;
		unitOverlap = false;
		now_result_id = -1;
		now_result_kind = -1;
		if(pushButtonId == (int)GachaData.Type.Normal)
		{
			TouchPlayMoney();
		}
		else if(pushButtonId == (int)GachaData.Type.Rare)
		{
			TouchPlayStoreCoin();
		}
		else if(pushButtonId == (int)GachaData.Type.Event)
		{
			TouchPlayEvent();
		}
		else if(pushButtonId == (int)GachaData.Type.Ticket)
			TouchPlayTicket();
		// The sprite cache is cleared and unused assets unloaded before the next reveal loads its
		// sprites.
		SpriteLoader.ClearSprite();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Hides the ten-draw after-play UI and shows the result grid.
	/// </summary>
	public void TouchGoMultiGachaResult()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		afterMultiPlayUI.SetActive(false);
		ViewMultiGachaResult();
		SpriteLoader.ClearSprite();
		Resources.UnloadUnusedAssets();
	}

	/////////////////////////////////////////
	// SNSボタン
	/////////////////////////////////////////
	public void TouchFB()
	{
		// Each share button starts the post and also reports the share to the server as sns_type
		// 1, 2 or 3; the reply is not used.
		StartCoroutine(PostMessageWithPhoto(SocialConnector.ServiceType.Facebook));

		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("sns_type","1");
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.SNS_CHECK), param, null, null);
	}

	public void TouchTW()
	{
		StartCoroutine(PostMessageWithPhoto(SocialConnector.ServiceType.Twitter));

		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("sns_type","2");
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.SNS_CHECK), param, null, null);

	}

	public void TouchLine()
	{
		StartCoroutine(PostMessageWithPhoto(SocialConnector.ServiceType.Line));

		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("sns_type","3");
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.SNS_CHECK), param, null, null);
	}

	private IEnumerator PostMessageWithPhoto(SocialConnector.ServiceType type)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		// The Adjust event is sent only when the SDK is enabled, with the token for this service
		// type.
		if(com.adjust.sdk.Adjust.isEnabled())
		{
			com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(aTokens[(int)type]);
			com.adjust.sdk.Adjust.trackEvent( adjustEvent );
		}

		//snsシェア回数を取得
		if(GlobalData.Get().gaObj != null)
			GlobalData.Get().gaObj.LogEvent("SnsShare", "Type:"+type , "Scene:Gacha", 1);
		BindingMetaps.sendEvent("SnsShare", "Type:"+type + "-Scene:Gacha", 1);
		// Made visible only for the capture and hidden again after the post.
		CopyRightImage.gameObject.SetActive(true);
		
		//Captureメソッドは次のフレームで描画されたオブジェクトを撮像するので、
		//1フレーム間隔を入れて、画像にエフェクトを描画してから撮像するようにする
		yield return new WaitForEndOfFrame();
		
		// now_result_id + 1 turns the unit id back into the number ItemData uses; with no result
		// both fields are -1.
		string charaName = ItemData.GetNameByCategory(now_result_kind, now_result_id + 1);
		Debug.LogWarning(charaName);

		string path = SavePNG.SaveScreenShot("ScreenShot");
		// Waits for the screenshot file to be saved before its path is passed to the post.
		yield return StartCoroutine(SavePNG.FileSaveCheck(path));
		
		string url = UrlDefine.Get(UrlDefine.Kind.SHERE_URL);
		GameStrings gameStrings = GameStrings.GetInstance();
		string message = gameStrings.GetString("SOCIAL_INTRODUCE_FORMAT",charaName);
		SocialConnector.PostMessage(
			type,
			message,																			//メッセージ
			url,										//遷移先URL
			path);
		CopyRightImage.gameObject.SetActive(false);
	}
}
