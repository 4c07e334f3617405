/*
 * Shows one shop item bought with rare_oden and lets the player buy it. Open fills the view once
 * through SetInfoView, which draws the fixed parts, then the count, price and button state, and
 * registers SetInfoView0 so the item info can refresh them. TouchBuy repeats the button checks,
 * reserves the unit display and posts a purchase request whose success callback shows the unit,
 * raises the count and marks the modal as bought. Close unregisters the refresh callback and plays
 * a cancel voice when nothing was bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalCharaDetail : ModalBase {

	// ゲーム中サイズと違い, 横長だとはみ出すので.
	private const float CHARA_SIZE_X_LIMIT = 424f;
	private const float CHARA_SIZE_Y_LIMIT = 432f;	// ステータスが見えなくならないように.

	private OdenItemInfo mInfo;	//선택한 오뎅꼬치

	public Image mCharaImage;
	public Image mRareImage;
	public Image mBuyButtonImage;
	public Text mTitle;
	public Text mDetail;
	public Text mCountLimit;
	public Text mLimitTime;
	public Text mNeedLabel;
	public Text mNeedOden;
	public Button mBuyButton;
	/// <summary>
	/// True from SetInfoView until a purchase succeeds; Close plays the cancel voice only while it
	/// is true.
	/// </summary>
	private	bool	mbNotBuying;
	
	public GameObject mDebugButtonObj;

	public static void Open( OdenItemInfo info, GameObject other = null ){
		// OpenOnce can return null, and then no view is filled.
		var mo = ModalBase.OpenOnce<ModalCharaDetail>( "ModalCharaDetail", other );
		if( mo != null ){
			mo.SetInfoView( info );
		}
	}

	public static bool IsOpened(){
		return ModalBase.IsOpened( "ModalCharaDetail" );
	}

	public void SetInfoView( OdenItemInfo info ){
		mInfo = info;	//오뎅꼬치 기록
		mbNotBuying = true;
		SetViewText();
		SetInfoView0( info);
		// Registered after the first draw; Close removes the same method so later updates stop
		// reaching this modal.
		info.SetInfoUpdateAction( SetInfoView0 );
	}

	private void SetInfoView0( OdenItemInfo info ){
		SetViewCount();
	}

	private void SetViewText(){
		if( mInfo == null ){ return; }
		
		if( mCharaImage != null )
		{
			mCharaImage.sprite = mInfo.GetGachaSprite();
			mCharaImage.SetNativeSize();
			
			// アスペクト比固定しないと, キャラがサイズ以上だと変形するのでアスペクト比固定.
			float chara_fix = 1f;
			{
				// The smaller shrink factor wins, which keeps the aspect ratio: 848x300 gets 0.5
				// from x alone and becomes 424x150, while 500x864 gets 0.848 from x and 0.5 from y
				// and becomes 250x432.
				if( mCharaImage.rectTransform.sizeDelta.x > CHARA_SIZE_X_LIMIT )
				{
					chara_fix = CHARA_SIZE_X_LIMIT / mCharaImage.rectTransform.sizeDelta.x;
				}
				
				if( mCharaImage.rectTransform.sizeDelta.y > CHARA_SIZE_Y_LIMIT )
				{
					float temp = CHARA_SIZE_Y_LIMIT / mCharaImage.rectTransform.sizeDelta.y;
					if( chara_fix > temp )
					{
						chara_fix = temp;
					}
				}
				
				if( chara_fix != 1f )
				{
					mCharaImage.rectTransform.sizeDelta *= chara_fix;
				}
			}
		}
		
		if( mRareImage != null )
		{
			mRareImage.sprite = mInfo.GetRaritySprite();
			mRareImage.SetNativeSize();
		}
		
		if( mTitle != null ){ mTitle.text = mInfo.Title; }
		if( mDetail != null ){ mDetail.text = mInfo.Detail; }
		if( mBuyButtonImage != null )
		{
			
			mBuyButtonImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.None, "shop_bt_2", "shop/shop" );
		}
		if( mNeedLabel != null )
		{
			mNeedLabel.text = GameStrings.GetInstance().GetString( "LABEL_NEED_ODEN" );
		}
	}
	
	private void SetViewCount()
	//ボタンの状態の更新.
	{
		if( mInfo == null ){ return; }
		
		GameStrings gameStrings = GameStrings.GetInstance();
		
		if( mCountLimit != null )
		{
			// With no real count limit the text is hidden; otherwise it shows the remaining count
			// from GetCountLimitSub.
			if( mInfo.CountLimit.IsMinMaxValue() )
			{
				mCountLimit.gameObject.SetActive( false );
			}
			else
			{
				mCountLimit.gameObject.SetActive( true );
				mCountLimit.text = gameStrings.GetString( "DEALINGS_ITEM_COUNTS", mInfo.GetCountLimitSub() );
			}
		}
		
		if( mLimitTime != null )
		{
			mLimitTime.gameObject.SetActive( true );
			
			{
				// Discount text takes priority over sales text; with neither, the time label is
				// hidden.
				string text = mInfo.GetDiscountText();
				if( !string.IsNullOrEmpty( text ) )
				{
					mLimitTime.text = text;
				}
				else
				{
					text = mInfo.GetSalesText();
					if( !string.IsNullOrEmpty( text ) )
					{
						mLimitTime.text = text;
					}
					else
					{
						mLimitTime.gameObject.SetActive( false );
					}
				}
			}
		}
		
		int price = 0;	//봉의 값
		// The discount price applies only during the discount period; TouchBuy picks the price by
		// the same rule.
		if( !mInfo.IsDiscountPeriod() )
		{
			price = (int)mInfo.Price;
		}
		else
		{
			price = (int)mInfo.DiscountPrice;
		}
		
		if( mNeedOden != null )
		{
			// The format groups thousands, so 12345 shows as 12,345.
			mNeedOden.text = price.ToString( "#,0" );
		}
		
		//ボタンの制御.
		if( GlobalData.Get().rare_oden < price )
		{//金足りない.
			// A lack of funds, a closed sales period or no stock each disables the button;
			// TouchBuy checks the same conditions in the same order.
			mBuyButton.SetInteractiveWithColor( false );
		}
		else if( !mInfo.IsSalesPeriod() )
		{//購入可能期間外.
			mBuyButton.SetInteractiveWithColor( false );
		}
		else if( mInfo.IsSoldOut() )
		{//売り切れ.
			mBuyButton.SetInteractiveWithColor( false );
		}
	}
	
	
	public void TouchBackList(){
	}

	public void TouchBuy(){
		//APIの通信中か、閉じるモーダル中なら無視.
		if( APIConnector.Instance.nowConnecting || closeAnimationNow ){ return; }
		
		if( mInfo == null ){ return; }
		
		//値段.
		int price = 0;
		if( !mInfo.IsDiscountPeriod() )
		{
			price = (int)mInfo.Price;
		}
		else
		{
			price = (int)mInfo.DiscountPrice;
		}
		
		var gameStrings = GameStrings.GetInstance();
		// Rechecked at tap time because funds, period and stock can change after the view was
		// drawn; on any failure the button is disabled, an error message opens and no request is
		// sent.
		if( GlobalData.Get().rare_oden < price )
		{//金足りない.
			mBuyButton.SetInteractiveWithColor( false );
			ModalMessage.Open( gameStrings.GetString( "ODEN_SHOP_ERROR_TITLE" )
							  ,gameStrings.GetString( "ODEN_SHOP_ERROR_NOT_ENOUGH" )
							   );
			return;
		}
		else if( !mInfo.IsSalesPeriod() )
		{//期限切れ.
			mBuyButton.SetInteractiveWithColor( false );
			ModalMessage.Open( gameStrings.GetString( "ODEN_SHOP_ERROR_TITLE" )
							  ,gameStrings.GetString( "ODEN_SHOP_ERROR_LIMIT_TIME_OVER" )
							   );
			return;
		}
		else if( mInfo.IsSoldOut() )
		{//売り切れ.
			mBuyButton.SetInteractiveWithColor( false );
			ModalMessage.Open( gameStrings.GetString( "ODEN_SHOP_ERROR_TITLE" )
							  ,gameStrings.GetString( "ODEN_SHOP_ERROR_LIMIT_OVER" )
							   );
			return;
		}
		
		//キャラの出現を予約.
		mInfo.PreDispUnit();
		
		// The unit display is reserved before the request goes out; the server receives only the
		// item's unique id.
		var post = new System.Collections.Generic.Dictionary<string,string>();
		post.Add( "item_id", mInfo.UniqueId.ToString() );
		APIConnector.Instance.WWW(
			 UrlDefine.Get( UrlDefine.Kind.ODEN_DEALINGS_PURCHASE )
			,post
			,delegate( string json ){
		    	// On success the unit is shown, the purchase count rises and mbNotBuying is
		    	// cleared so Close skips the cancel voice; no failure callback is passed.
		    	mInfo.DispUnit();
				mInfo.AddCount();
				mbNotBuying = false;
		    	SoundManager.Instance.PlaySystemVoice( SystemVoices.Pattern.SHOP_BUY, false );
			}
			,null
		);
		
	}
	
	void BuyCallback(){
		// 最新情報に更新.
		SetViewCount();
	}

	public override void Close(){
		mInfo.ClearInfoUpdateAction( SetInfoView0 );
		if( mbNotBuying )
		{//Debugダイアログが出てくれないとうまい聞こえない、エラーが出るのか、AUDIO　システムの問題.
			Debug.Log("不買時ボイス");
			SoundManager.Instance.PlaySystemVoice( SystemVoices.Pattern.SHOP_CANCEL, false );
		}
		base.Close();
	}
	
	void Start()
	{
		if( mDebugButtonObj != null )
		{
			// The debug button is removed as soon as the modal starts.
			Destroy( mDebugButtonObj );
		}
	}
	
	public void DebugReset(){
	}
}
