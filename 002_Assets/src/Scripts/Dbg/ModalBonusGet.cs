/*
 * Shows the reward modal for a first clear, a login bonus, a shop purchase or a special login. A
 * static Open or OpenDispOnly call creates the modal and stores the kind, item and count. It then
 * fills the sprite, label and title through LoadData (enum item kind) or LoadNewItemData (numeric
 * category). For a character reward, CharaGet either unlocks the unit in GlobalData or queues a
 * follow-up overlap modal in modalAction; the display-only variants skip the unlock and only read
 * unit data. Update cycles the background frames, and TapClose runs any queued modal first, then
 * hides the visuals, clears the pause flag and picks where to go by kind.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ModalBonusGet : ModalBase
{
	public enum Kind
	{
		FirstClear = 0,
		Login = 1,
		OdenShop = 2,
		SpecialLogin = 3,
	}
	
	public Image titleImage;
	public Image bonusItem;
	public Image backLight;
	public Image backStar;
	public Text bonusLabel;
	public Text charaInfoText;
	
	/// <summary>
	/// Count shown for non-character items; for character items it is the 1-based unit number, so
	/// callers subtract 1 before indexing unit data.
	/// </summary>
	private int num = 1;
	
	/// <summary>
	/// Frame timer for Update; together with animeCount, which runs from 1 to 5, it drives the
	/// background animation.
	/// </summary>
	private float time;
	private int animeCount;
	
	private ItemData.Kind itemKind;
	private int category;
	private Kind modalKind;
	
	/// <summary>
	/// Set only by the OpenDispOnly overloads; it makes CharaGet read unit data without unlocking
	/// or leveling the unit.
	/// </summary>
	private bool isDispOnly = false;
	/// <summary>
	/// Passed straight to ModalCharaOverlap in the display-only path, in place of a freshly
	/// computed overlap result.
	/// </summary>
	private bool isOverrap = false;
	
	/// <summary>
	/// Follow-up modal queued by CharaGet; TapClose runs it once in place of closing.
	/// </summary>
	private Action modalAction = null;
	
	[SerializeField]
	protected Rides.TextureAtlasPivotAttachRebindPivot texturer_pivot_attacher_ = null;
	
	public static void Open( Kind modalKind, ItemData.Kind itemKind, int num, GameObject other = null )
	{
		// Fields are assigned after ModalBase.Open returns, so the load call has to come last
		// because it reads itemKind, modalKind and num.
		ModalBonusGet mo = ModalBase.Open<ModalBonusGet>( "ModalBonusGet", other );
		mo.itemKind = itemKind;
		mo.modalKind = modalKind;
		mo.num = num;
		mo.LoadData();
	}
	
	public static void Open( Kind modalKind, int category, int num, GameObject other = null )
	{
		ModalBonusGet mo = ModalBase.Open<ModalBonusGet>( "ModalBonusGet", other );
		mo.category = category;
		mo.modalKind = modalKind;
		mo.num = num;
		mo.LoadNewItemData();
	}
	
	public static void OpenDispOnly( Kind modalKind, ItemData.Kind itemKind, int num, bool overrap, GameObject other = null )
	{
		ModalBonusGet mo = ModalBase.Open<ModalBonusGet>( "ModalBonusGet", other );
		mo.itemKind = itemKind;
		mo.modalKind = modalKind;
		mo.num = num;
		mo.isDispOnly = true;
		mo.isOverrap = overrap;
		mo.LoadData();
	}
	
	public static void OpenDispOnly( Kind modalKind, int category, int num, bool overrap, GameObject other = null )
	{
		ModalBonusGet mo = ModalBase.Open<ModalBonusGet>( "ModalBonusGet", other );
		mo.category = category;
		mo.modalKind = modalKind;
		mo.num = num;
		mo.isDispOnly = true;
		mo.isOverrap = overrap;
		mo.LoadNewItemData();
	}
	
	private void LoadData()
	{
		int item = (int)itemKind;
		
		string str = ItemData.GetName( item, num );
		Sprite spr = ItemData.GetCharaMotionSprite( item, num );
		
		bonusItem.sprite = spr;
		bonusItem.SetNativeSize();
		
		if( ItemData.IsChara( item ) )
		{
			bonusItem.rectTransform.anchoredPosition = new Vector2( 0, 0 );
			
			// Character item kinds sit 7 above unit kinds; SetCharaGetID adds the 7 back to choose
			// the unit table.
			int unit_kind = item - 7;
			if( modalKind == Kind.FirstClear )
			{
				// Only a first clear grants the character here; other kinds just display it.
				CharaGet( num - 1, unit_kind );
			}
			
			UnitData unit = GlobalData.Get().GetUnitData( ( num - 1 ), unit_kind );
			charaInfoText.text = unit.ability_info;
			
			// Moves the label down to clear the full-size character sprite.
			bonusLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, -170 );
		}
		else
		{
			// A non-character item shows its count, such as ×3, instead of its name, and its
			// sprite is halved to fit.
			str = "×" + num;
			
			Vector2 vec = bonusItem.GetComponent<RectTransform>().sizeDelta;
			bonusItem.GetComponent<RectTransform>().sizeDelta = vec / 2;
			
			charaInfoText.gameObject.SetActive(false);
		}
		
		bonusLabel.text = str;
		
		if( modalKind == Kind.FirstClear )
		{
			titleImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect, "battlebonus_text" );
			titleImage.SetNativeSize();
		}
		else if( modalKind == Kind.Login )
		{
			titleImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.LoginBonus, "login_text" );
			titleImage.SetNativeSize();
		}
		else if( modalKind == Kind.OdenShop )
		{
			titleImage.gameObject.SetActive(false);
		}
		else if( modalKind == Kind.SpecialLogin )
		{
			titleImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.LoginBonus, "login_text" );
			titleImage.SetNativeSize();
		}
	}
	
	private void LoadNewItemData()
	{
		int item = category; //category
		int no = num;
		
		string name = ItemData.GetName( item, no );
		Sprite spr = ItemData.GetCharaMotionSprite( item, no );
		
		bool is_text_anim = true;
		if( ItemData.IsChara( item ) )
		{
			is_text_anim = false;
		}
		
		bonusItem.sprite = spr;
		bonusItem.SetNativeSize();
		if( is_text_anim )
		{
			Vector2 vec = bonusItem.GetComponent<RectTransform>().sizeDelta;
			bonusItem.GetComponent<RectTransform>().sizeDelta = vec / 2;
			
			charaInfoText.gameObject.SetActive(false);
			
			name = "×" + num;
		}
		else
		{
			bonusItem.rectTransform.anchoredPosition = new Vector2( 0, 0 );
			
			bonusLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, -170 );
			
			//========================================
			
			int unit_kind = item / 100000 - 1;	//0 : キャラ
			int unit_id = no;
			// A category such as 100003 gives unit_kind 0; when num is 0 the id falls back to the
			// low five digits, here 3, so the lookups use index 2.
			if( unit_id == 0 )
			{
				unit_id = ( item % 100000 );
			}
			
			if( modalKind == Kind.FirstClear )
			{
				CharaGet( unit_id - 1, unit_kind );
			}
			
			UnitData unit = GlobalData.Get().GetUnitData( ( unit_id - 1 ), unit_kind );
			
			name = unit.name;
			charaInfoText.text = unit.ability_info;
			
			//========================================
			
			// キャラクターリードコンポーネントの更新後イベント設定.
			if( null != texturer_pivot_attacher_ )
			{
				texturer_pivot_attacher_.AttachPivot();
			}
		}
		
		bonusLabel.text = name;
		
		if( modalKind == Kind.FirstClear )
		{
			titleImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect, "battlebonus_text" );
			titleImage.SetNativeSize();
		}
		else if( modalKind == Kind.Login )
		{
			titleImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.LoginBonus, "login_text" );
			titleImage.SetNativeSize();
		}
		else if( modalKind == Kind.OdenShop )
		{
			titleImage.gameObject.SetActive(false);
		}
		else if( modalKind == Kind.SpecialLogin )
		{
			titleImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.LoginBonus, "login_text" );
			titleImage.SetNativeSize();
		}
	}
	
	/// <summary>
	/// Takes a 0-based unit id. An owned unit is leveled by OverLevelUp and a new one is unlocked;
	/// in display-only mode nothing changes and only the overlap modal may be queued.
	/// </summary>
	private void CharaGet( int unit_id, int kind )
	{
		if( !isDispOnly )
		{
			bool overlap = false;
			
			if( GlobalData.Get().UnitOpenFlag( unit_id, kind ) )
			{
				// The overlap result is captured now but shown only after the player taps close.
				overlap = GlobalData.Get().OverLevelUp( unit_id, kind, true );
				modalAction = delegate() {
					ModalCharaOverlap.Open( unit_id, kind, overlap );
				};
			}
			else
			{
				GlobalData.Get().UnitOpen( unit_id, kind, true );
				if( modalKind == Kind.FirstClear )
				{
					SetCharaGetID( unit_id, kind );
				}
			}
		}
		else
		{
			UnitData unit = GlobalData.Get().GetUnitData( unit_id, kind );
			
			// In display-only mode the overlap modal is queued only when the unit already has
			// exceed levels.
			if( unit.getExceedLevel() > 0 )
			{
				modalAction = delegate() {
					ModalCharaOverlap.Open( unit_id, kind, isOverrap );
				};
			}
		}
	}
	
	/// <summary>
	/// Stamps the unit with the current DummyGetID and then decrements it, so successive stamps get
	/// distinct values; a kind that is neither NormalUnit nor RareUnit stamps nothing but still
	/// decrements.
	/// </summary>
	private void SetCharaGetID( int unit_id, int kind )
	{
		int item = kind + 7;
		if( item == (int)ItemData.Kind.NormalUnit )
		{
			GlobalData.Get().unit_data[ unit_id ].get_id = GlobalData.Get().DummyGetID;
		}
		else if( item == (int)ItemData.Kind.RareUnit )
		{
			GlobalData.Get().rare_unit_data[ unit_id ].get_id = GlobalData.Get().DummyGetID;
		}
		
		GlobalData.Get().DummyGetID--;
	}
	
	void Start()
	{
		backLight.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect, "light_01" );
		backLight.SetNativeSize();
		backStar.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect, "star_01" );
		backStar.SetNativeSize();
	}
	
	public override void Update()
	{
		time += Time.deltaTime;
		// Once more than 0.1 seconds have built up, the frame advances: the light uses frames 01
		// to 05, and the star maps counts 1 to 5 onto 01, 02, 03, 03, 04.
		if( time > 0.1f )
		{
			time = 0;
			
			animeCount++;
			if( animeCount > 5 )
			{
				animeCount = 1;
			}
			
			backLight.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect, "light_" + animeCount.ToString( "D2" ) );
			backLight.SetNativeSize();
			
			int cnt = animeCount;
			if( cnt > 3 )
			{
				cnt--;
			}
			backStar.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect, "star_" + cnt.ToString( "D2" ) );
			backStar.SetNativeSize();
			
			// Both layers are drawn at 1.5 times their native size.
			backLight.transform.localScale = Vector3.one * 1.5f;
			backStar.transform.localScale = Vector3.one * 1.5f;
		}
		
		base.Update();
	}
	
	/// <summary>
	/// True only for a first clear outside an event in chapter 0, when the current stage 0, 1 or 2
	/// has a clear counter of exactly 1; it then returns that stage's tutorial flag check, and
	/// TapClose skips loading Map.
	/// </summary>
	private bool CheckTutorial()
	{
		if( modalKind != Kind.FirstClear )
		{
			return false;
		}
		
		if( GlobalData.Get().eventId > 0 )
		{
			return false;
		}
		
		if( GlobalData.Get().chapterId == 0 )
		{
			if( GlobalData.Get().chapter_data[ 0 ].stage_clear_counter[ 2 ] == 1 &&
                GlobalData.Get().stageId == 2 )
			{
				return GlobalData.Get().checkTutorialFlag( (int)Tutorial.FLAG.MESSAGE13 /*28*/ );
			}
			else if( GlobalData.Get().chapter_data[ 0 ].stage_clear_counter[ 1 ] == 1 &&
                GlobalData.Get().stageId == 1 )
			{
				return GlobalData.Get().checkTutorialFlag( (int)Tutorial.FLAG.MESSAGE12 /*26*/ );
			}
			else if( GlobalData.Get().chapter_data[ 0 ].stage_clear_counter[ 0 ] == 1 &&
                GlobalData.Get().stageId == 0 )
			{
                return GlobalData.Get().checkTutorialFlag( (int)Tutorial.FLAG.MESSAGE11 /*24*/ );
			}
		}
		
		return false;
	}

	//=============================================
	// UI action
	public void TapClose()
	{
		//チュートリアルが出る前提のＳＥなのでここで再生.
		SoundManager.Instance.playSe( SoundManager.SE.BUTTON_OK );
		// A queued overlap modal takes the first tap and this modal stays open; a later tap goes
		// on to the close path.
		if( modalAction != null )
		{
			modalAction();
			modalAction = null;
			return;
		}
		
		backStar.gameObject.SetActive(false);
		backLight.gameObject.SetActive(false);
		bonusItem.gameObject.SetActive(false);
		titleImage.gameObject.SetActive(false);
		bonusLabel.gameObject.SetActive(false);
		
		// Clears the global pause flag before leaving the reward screen.
		GlobalData.Get().pauseFlag = false;
		
		Debug.Log( "============Bonus PauseFlag=========" );
		
		if( modalKind == Kind.FirstClear )
		{
			if( !CheckTutorial() )
			{
				SceneTransition.Instance.LoadLevel( "Map" );
			}
		}
		else if( modalKind == Kind.Login )
		{
			if( GlobalData.Get().SpecialLoginBonusFlag )
			{
				SceneTransition.Instance.LoadLevel( "SpecialLoginBonus" );
			}
			else
			{
				SceneTransition.Instance.LoadLevel( "Map" );
			}
		}
		else if( modalKind == Kind.OdenShop )
		{
			// Shop rewards close in place without changing scene.
			Destroy( gameObject );
		}
		else if( modalKind == Kind.SpecialLogin )
		{
			SceneTransition.Instance.LoadLevel( "Map" );
		}
	}
}
