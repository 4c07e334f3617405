using System;
using UnityEngine;

/// <summary>
/// 派遣リスト1件分の情報 (派遣先と、派遣中ならその状況)
/// </summary>
public class DispatchCellInfo
{
	private int mNo;					// 派遣リストの番号
	private DispatchData.Data mData;	// 派遣先

	public void SetData(int no, DispatchData.Data data)
	{
		mNo = no;
		mData = data;
	}

	public int GetNo()
	{
		return mNo;
	}

	public string GetName()
	{
		return mData.name;
	}

	public string GetDescriptionText()
	{
		return mData.description;
	}

	/// <summary>要求値 (派遣できるキャラ数).</summary>
	public int GetIndication()
	{
		return mData.indication;
	}

	/// <summary>すぐ完了させるのに必要なストアコイン.</summary>
	public int GetNeedStoreCoin()
	{
		return mData.store_coin;
	}

	/// <summary>派遣中のデータ (派遣中でなければ id:0).</summary>
	public DispatchUserNowData.Data GetNowData()
	{
		return DispatchUserNowData.GetAll().Find(d => d.dispatch_list_no == mNo);
	}

	/// <summary>残り時間 (派遣中でなければ派遣にかかる時間).</summary>
	public TimeSpan GetRemainingTime()
	{
		DispatchUserNowData.Data now = GetNowData();
		if (now.id == 0) {
			return TimeSpan.FromMinutes(mData.time);
		}
		TimeSpan span = now.end_date - GlobalData.Get().NowDateTime;
		return (span < TimeSpan.Zero) ? TimeSpan.Zero : span;
	}

	public string GetItemText()
	{
		return string.Format("{0} ×{1:#,0}", ItemData.GetNameByCategory(mData.item_category, 0), mData.amount);
	}

	public Sprite GetItemIcon()
	{
		return ItemData.GetDetailSprite(mData.item_category, 0);
	}

	public bool IsKindChara()
	{
		return ItemData.IsChara(mData.item_category);
	}

	/// <summary>報酬キャラの攻撃タイプアイコン.</summary>
	public Sprite GetTypeIcon()
	{
		return ItemData.GetAttackTypeSprite(mData.item_category, mData.item_category % (int)ItemData.ItemCategory.NormalUnit);
	}
}
