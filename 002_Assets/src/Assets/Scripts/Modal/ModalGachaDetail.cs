/*
 * Lists the units obtainable from one gacha, grouped by rarity. Open asks the server for the unit
 * list of a gacha id and type. On success it builds one rarity section for each rarity from 4 down
 * to 1, stacks them top to bottom with a divider line under each, and sets the scroll content
 * height to the total.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ガチャ詳細.
/// </summary>
public class ModalGachaDetail : ModalBase
{
	/// <summary>コンテンツ.</summary>
	public Transform mContent;
	/// <summary>キャラリスト親.</summary>
	public Transform mCharaListParent;

	/// <summary>帯画像の位置X.</summary>
	private const float LINE_IMAGE_POS_X	= 420f;
	/// <summary>帯画像の間隔.</summary>
	private const float LINE_IMAGE_SPACE_Y	= 30f;

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="gachaId">ガチャID.</param>
	/// <param name="other">他に開いているモーダル.</param>
	public static void Open(int gachaId, GachaData.Type gachaType, GameObject other = null)
	{
		// Converts the enum to its integer value and uses the same request path.
		Open(gachaId, (int)gachaType, other);
	}

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="gachaId">ガチャID.</param>
	/// <param name="other">他に開いているモーダル.</param>
	public static void Open(int gachaId, int gachaType, GameObject other = null)
	{
		ModalGachaDetail modal = ModalBase.OpenOnce<ModalGachaDetail>("ModalGachaDetail", other);
		
		if (null != modal)
		{
			modal.Connect(gachaId, gachaType);
		}
	}

	/// <summary>
	/// ガチャデータを取得.
	/// </summary>
	/// <param name="gachaId">ガチャID.</param>
	/// <returns></returns>
	public void Connect(int gachaId, int gachaType)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("gacha_id", gachaId.ToString());
		parameters.Add("gacha_type", gachaType.ToString());
		
		// Only a success callback is passed here, so a failed request leaves the list empty.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.GACHA_UNIT_LIST),
		                                                  parameters,
		                                                  delegate(string json)
		                                                  {
															  SuccessConnect(json);
		                                                  });
	}

	/// <summary>
	/// 接続成功.
	/// </summary>
	/// <param name="json">json.</param>
	private void SuccessConnect(string json)
	{
		GameObject prefab	= AssetManager.instance.GetPrefabFromBundle("prefabs/gacha_ab", "RareList");

		float nextY	= 0f;
		JSONObject jsonObject	= new JSONObject(json);
		// An empty response returns before any layout, so the content keeps its previous size.
		if (null == jsonObject || 0 == jsonObject.Count())
		{
			return;
		}

		List<UnitData> tempList = new List<UnitData>();
		for (int i = 0; i < jsonObject.Count(); i++)
		{
			JSONObject jsonObject2 = jsonObject[i];
			
			JSONObject field = jsonObject2.GetField("unit_id");
			JSONObject field2 = jsonObject2.GetField("kind");
			
			// Entries missing either the unit id or the kind field are skipped.
			if( field == null || field2 == null ) continue;
			
			// The server's ids are treated as one-based and reduced by one before the lookup.
			tempList.Add( GlobalData.Get().GetUnitData( int.Parse(field.ToString())-1, int.Parse(field2.ToString())-1 ) );
		}

		// Only rarities 1 to 4 get sections, with the highest first, and a rarity with no units is
		// skipped without taking up space.
		for (int rare = 4; rare > 0; rare -= 1)//lv表記なので０から4に(レア度)
		{
			List<UnitData> dataList = tempList.FindAll(x => x.rare_id == rare);
			//キャラリスト生成
			if (dataList.Count == 0)
			{
				continue;
			}
			GameObject prefabObj	= GameObject.Instantiate(prefab) as GameObject;
			Transform	objTrans	= prefabObj.transform;
			objTrans.SetParent(mCharaListParent);
			objTrans.localPosition	= new Vector3(-50, -nextY);
			objTrans.localScale		= Vector3.one;
			objTrans.localEulerAngles = Vector3.zero;
			
			GachaRareListView	rareListView	= prefabObj.GetComponent<GachaRareListView>();

			rareListView.Init(rare, dataList);

			// 帯テクスチャ
			GameObject	obj		= new GameObject("LineImage");
			UnityEngine.UI.Image	image		= obj.AddComponent<UnityEngine.UI.Image>();
			Transform	trans	= obj.transform;
			trans.SetParent(mCharaListParent);
			// The divider sits 30 below the bottom of its section. Then nextY moves 60 past that
			// bottom. For section heights 200 and 100, the sections start at 0 and -260, the
			// dividers sit at -230 and -390, and the total height is 420.
			trans.localPosition	= new Vector3(LINE_IMAGE_POS_X, -(nextY + LINE_IMAGE_SPACE_Y + rareListView.Height));
			trans.localScale		= Vector3.one;
			trans.localEulerAngles	= Vector3.zero;
			
			image.sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "line_01");
			image.type		= UnityEngine.UI.Image.Type.Tiled;
			image.rectTransform.sizeDelta	= new Vector2(800, 6);

			nextY	+= 60f + rareListView.Height;
		}//for

		Vector2 s	= (mContent as RectTransform).sizeDelta;
		// Only the height is changed, so the scroll range matches the stacked sections.
		s.y	= nextY;
		(mContent as RectTransform).sizeDelta	= s;
	}//func
}
