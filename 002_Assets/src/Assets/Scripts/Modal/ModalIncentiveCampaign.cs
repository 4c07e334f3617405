/*
 * Shows a store campaign notice: its end date, and one cell for each bonus product fetched from
 * the server. LoadData sets the sprites, starts the data request, hides the scroll view, writes
 * the period text and plays a voice line. The response is grouped by product code into cells
 * stacked downward. The scroll view appears, scrolled to the top, once the open animation ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ModalIncentiveCampaign : ModalBase
{
	public GameObject shopBtn;
	public UnityEngine.UI.Text periodText;
	public RectTransform cellParent;
	public UnityEngine.UI.ScrollRect cellScroll;
	
	private System.Action mCloseAction;
	[SerializeField]
	private UnityEngine.UI.Image image_title;
	
	private List<IncentiveCell> incentiveCells = new List<IncentiveCell>();
	
	private float cellSpacing = 10f;
	
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="other">他に開いているモーダル.</param>
	public static void Open(bool viewShopBtn, System.Action iCloseAction = null, GameObject other = null)
	{
		// Open is used here instead of OpenOnce, and the result is used without a null check.
		ModalIncentiveCampaign modal = ModalBase.Open<ModalIncentiveCampaign>("ModalIncentiveCampaign", other);
		modal.shopBtn.SetActive(viewShopBtn);
		modal.LoadData();
		// The close action is stored after LoadData. It is only read when the shop button is
		// touched.
		modal.mCloseAction = iCloseAction;
	}
	void LoadData(){
		SetupImages();
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.STORE_BONUS_DATA), 
			null,
			new Action<string>(GetStoreItemData));
		// Kept hidden until FinishOpenAnimation, so the list does not show during the open
		// animation.
		cellScroll.gameObject.SetActive(false);
		
		// The Japanese culture makes the "ddd" pattern give a Japanese weekday name.
		System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo( "ja-JP" );
		
		periodText.text = "期間：" + GlobalData.Get().campaignEndTime.ToString("yyyy/M/d(ddd) HH:mm", culture) + "まで";
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySystemVoice( SystemVoices.Pattern.INCENTIVE_NEWS, false );
	}


	void SetupImages()
	{
		UnityEngine.Sprite sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "campaign_title", "shop/campaign");
		this.image_title.sprite = sprite;

		sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "campaign_bt_01", "shop/campaign");
		shopBtn.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
	}
	
	private void GetStoreItemData(string str)
	{
		JSONObject json = new JSONObject(str);
		Dictionary<string, List<JSONObject>>	dic	= new Dictionary<string, List<JSONObject>>();
		
		for(int i = 0; i < json.Count(); i++)
		{
			JSONObject arr = json[i];
			
			if (false == arr.HasField("product_code"))
			{
				continue;
			}
			
			// The product code's JSON text has its quotes removed, so the same code from several
			// entries becomes one key.
			string		productCode	= arr.GetField("product_code").ToString().Replace("\"", string.Empty);
			List<JSONObject>		jsonList	= null;
			
			// Entries with the same product code are grouped into one list, and each list becomes
			// one cell.
			if (false == dic.ContainsKey(productCode))
			{
				jsonList	= new List<JSONObject>();
				jsonList.Add(arr);
				dic.Add(productCode, jsonList);
			}
			else
			{
				dic[productCode].Add(arr);
			}
		}//for
		
		// Cells start one spacing below the top and each adds its height plus spacing. Two cells
		// of height 100 sit at -10 and -120, and the content height becomes 230.
		float	y	= cellSpacing;
		foreach (KeyValuePair<string, List<JSONObject>>	pair in dic)
		{
			GameObject cellObj = GameObject.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Map/IncentiveCell")) as GameObject;
			cellObj.transform.SetParent(cellParent);
			cellObj.transform.localScale = Vector3.one;
			
			IncentiveCell cell	= cellObj.GetComponent<IncentiveCell>();
			cell.SetData(pair.Key, pair.Value);
			cellObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -y);
			y	+= cell.cellHeight + cellSpacing;
			
			incentiveCells.Add(cell);
		}//foreach
		
		//スクロール
		Vector2	s	= cellParent.GetComponent<RectTransform>().sizeDelta;
		s.y	= y;
		cellParent.sizeDelta	= s;
	}
	
	public override void FinishOpenAnimation()
	{
		base.FinishOpenAnimation();
		cellScroll.gameObject.SetActive(true);
		// A vertical normalized position of 1 is the top of a ScrollRect, so the list opens at its
		// first cell.
		cellScroll.verticalNormalizedPosition = 1;
	}
	
	public void TouchShopBtn()
	{
		// Passes the stored close action on to the coin shop, and this modal is then destroyed
		// without a close animation.
		ModalStoreCoinShop.Open( false, mCloseAction );
		Destroy(gameObject);
	}
}
