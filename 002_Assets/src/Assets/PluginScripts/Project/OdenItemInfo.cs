using System;
using UnityEngine;

/// <summary>
/// おでん屋さんの商品1つ (表示と購入)
/// </summary>
public class OdenItemInfo
{
	private const string DATE_FORMAT = "yyyy/M/d HH:mm";

	private OdenDealingsData.Data mData;
	private Action<OdenItemInfo> mInfoUpdateAction;
	private int mBuyPrice;

	public void SetInfo(OdenDealingsData.Data data) { mData = data; }

	public uint UniqueId { get { return mData.id; } }
	public string Title { get { return mData.name; } }
	public string Detail { get { return mData.description; } }
	public uint Price { get { return mData.price; } }
	public uint DiscountPrice { get { return mData.discount_price; } }
	/// 販売数の上限 (最大値なら上限なし)
	public uint CountLimit { get { return mData.fixed_stock; } }

	public bool IsKindChara() { return mData.IsCategoryChara(); }
	public bool IsSalesPeriod() { return mData.IsPeriodInner(); }
	public bool IsSoldOut() { return mData.purchase_count >= mData.fixed_stock; }
	public uint GetCountLimitSub() { return IsSoldOut() ? 0 : mData.fixed_stock - mData.purchase_count; }

	public bool IsDiscountPeriod()
	{
		return mData.discount_price != uint.MaxValue && Util.IsPeriodInner(mData.discount_start, mData.discount_end);
	}

	public string GetDiscountText()
	{
		return IsDiscountPeriod() ? "割引期間：" + mData.discount_end.ToString(DATE_FORMAT) + "まで" : string.Empty;
	}

	public string GetSalesText()
	{
		return mData.IsLimitedItem() ? "販売期間：" + mData.sales_end.ToString(DATE_FORMAT) + "まで" : string.Empty;
	}

	public Sprite GetGachaSprite()
	{
		int category = mData.item_category;
		if (!IsKindChara()) {
			return ItemData.GetItemSprite(category);
		}
		string name = "chara_" + category / (int)ItemData.ItemCategory.NormalUnit + (category % (int)ItemData.ItemCategory.NormalUnit).ToString("D3") + "_g";
		return SpriteManager.GetSprite(SpriteManager.Atlas.CharaGacha, name, name);
	}

	public Sprite GetRaritySprite()
	{
		if (!IsKindChara()) {
			return null;
		}
		return SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "gacha_rare_" + GetUnitData().rare_id);
	}

	private UnitData GetUnitData()
	{
		int category = mData.item_category;
		return GlobalData.Get().GetUnitData(category % (int)ItemData.ItemCategory.NormalUnit - 1, category / (int)ItemData.ItemCategory.NormalUnit - 1);
	}

	public void SetInfoUpdateAction(Action<OdenItemInfo> action) { mInfoUpdateAction += action; }
	public void ClearInfoUpdateAction(Action<OdenItemInfo> action) { mInfoUpdateAction -= action; }

	/// 購入を送る前に値段を決めておく (通信中に割引期間が変わってもこの値段)
	public void PreDispUnit()
	{
		mBuyPrice = (int)(IsDiscountPeriod() ? DiscountPrice : Price);
	}

	/// 購入できた: おでんを払って受け取り、表示する
	public void DispUnit()
	{
		GlobalData gd = GlobalData.Get();
		gd.addOden(-mBuyPrice);
		int num = (int)mData.number_of_sales;
		if (IsKindChara()) {
			UnitData unit = GetUnitData();
			if (gd.UnitOpenFlag(unit.id, unit.kind)) {
				gd.OverLevelUp(unit.id, unit.kind, false);
			} else {
				gd.UnitOpen(unit.id, unit.kind, false);
			}
			num = 0;
		} else {
			gd.addItem(mData.item_category, num);
		}
		gd.GameDataSave();
		ModalBonusGet.Open(ModalBonusGet.Kind.OdenShop, mData.item_category, num);
	}

	/// 販売数を数える
	public void AddCount()
	{
		mData.purchase_count++;
		if (mInfoUpdateAction != null) {
			mInfoUpdateAction(this);
		}
	}
}
