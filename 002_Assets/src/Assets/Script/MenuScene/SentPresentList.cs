/*
 * Keeps one lazily created, process-wide list of pending gifts, keyed by the list size at
 * insertion, and credits each gift to GlobalData when it is claimed. Callers add entries with
 * SetSentPresentData, read them with GetSentPresentData, and claim one with SentPresent or all
 * with SentAllPresent; every claimed entry is then removed. Claiming routes by Category: zero
 * falls back to Kind, values above 200000 or 100000 become characters, and anything else goes to a
 * currency or item credited only within its cap. An owned character gets an overlap level-up and a
 * stored modal action; a new one is unlocked and stamped with a descending dummy acquisition ID.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ジェムボーナスやプレゼントのアイテムやキャラクターを受け取るクラス.
/// </summary>
public class SentPresentList
{
    /// <summary>
    /// リストのインスタンス.
    /// </summary>
    static SentPresentList mInstance;

    /// <summary>
    /// プレゼントリスト
    /// </summary>
    Dictionary<int, SentPresentData> mSentPresentDataList;	
    
    /// <summary>
    /// 送られてきたものリストの中身
    /// </summary>
    public class SentPresentData
    {
        public ItemData.Kind Kind;
        public int Value;
        public int UnitId;
        public string Text;
        public string Date;
        public int Category;
        
        public SentPresentData(ItemData.Kind iKind, int iUnitId, int iValue,string iText,string date,int iCategory)
        {
            Kind = iKind;
            Value = iValue;
            UnitId = iUnitId;
            Text = iText;
            Date = date;
            Category = iCategory;
        }
    }

    #region 外で設定されるデリゲート
    /// <summary>
    /// モーダルを開く処理
    /// </summary>
    System.Action mModalAction;
    /// <summary>
    /// Set only by CharaGet when the claimed character is already owned; nothing in this class
    /// resets it, and the modal is only stored, never opened here.
    /// </summary>
    public System.Action ModalAction { get { return mModalAction; } }

    #endregion

    #region 初期化
    /// <summary>
    /// インスタンスを返す
    /// </summary>
    /// <returns></returns>
    public static SentPresentList GetInstance()
    {
		//null判定により初期化をしていなかったら初期化をする
		if(mInstance==null)
		{
			// The dictionary exists only after this runs, so every instance method depends on the
			// instance coming from GetInstance.
			mInstance=new SentPresentList();
			mInstance.mSentPresentDataList = new Dictionary<int, SentPresentData>();
		}
		return mInstance;
    }
    #endregion

    /// <summary>
    /// プレゼントのデータを返す
    /// </summary>
    /// <param name="iIndex"></param>
    /// <returns></returns>
    public SentPresentData GetSentPresentData(int iIndex)
    {
        SentPresentData iData = null;
        // A missing key yields null here, whereas SentPresent indexes directly and throws
        // KeyNotFoundException.
        if (mSentPresentDataList.ContainsKey(iIndex))
        {
            iData = mSentPresentDataList[iIndex];
        }

        return iData;
    }

    /// <summary>
    /// 贈りものリストの中身を入れる
    /// </summary>
    /// <param name="iKind"></param>
    /// <param name="iUnitId"></param>
    /// <param name="iValue"></param>
    /// <param name="iText"></param>
    /// <param name="date"></param>
    /// <param name="iCategory"></param>
    public void SetSentPresentData(ItemData.Kind iKind, int iUnitId, int iValue, string iText, string date, int iCategory)
    {
		SentPresentData iData = new SentPresentData(iKind, iUnitId, iValue, iText, date, iCategory);

        // Keys come from the current count, so entries added to an empty list get 0, 1, 2 and the
        // next one gets 3.
        int count = mSentPresentDataList.Count; //現在の個数
        mSentPresentDataList.Add(count, iData);   //現在の個数のKeyで登録
    }

    /// <summary>
    /// 贈りものプレゼントする
    /// </summary>
    public void SentPresent(int iIndex, bool iIsOpenModal)
    {
		SentPresentData data = mSentPresentDataList[iIndex];

        if (data.Category == 0)
        {
            Debug.LogWarning("------SentPresentData  category = 0");
            // CharaGet takes a zero-based id from the one-based UnitId and (int)Kind - 7 as the
            // unit kind; SetCharaGetID adds the 7 back.
            if (data.Kind == ItemData.Kind.NormalUnit || data.Kind == ItemData.Kind.RareUnit)
            {
                //---Unit取得
                CharaGet(data.UnitId - 1, (int)data.Kind - 7);
                
            }
            else
            {
                //---Item取得
                ItemGet(data.Kind, data.Value);
            }
        }
        else
        {
            // The larger threshold is tested first because those values also exceed 100000; for
            // example, 200005 gives CharaGet(4, 1) and 100005 gives CharaGet(4, 0).
            if (data.Category > 200000)
            {
                CharaGet(data.Category - 200000 -1, 1);

            }
            else if (data.Category > 100000)
            {
                CharaGet(data.Category - 100000 - 1, 0);
            }
            else
            {
                ItemGet(data.Category, data.Value);
            }

        }

        // The entry is removed after ItemGet even when a cap check skipped the credit, so that
        // reward is not kept.
        mSentPresentDataList.Remove(iIndex);

    }

    public void SentAllPresent()
    {
		// The keys are copied first because SentPresent removes entries, and a Dictionary cannot
		// be changed while its keys are enumerated.
		List<int> keys = new List<int>(mSentPresentDataList.Keys);
		for( int i = keys.Count-1 ; i >=0 ; i--  )
        {
            SentPresent(keys[i], false);
        }
    }
    
    /// <summary>
    /// アイテム取得
    /// </summary>
    /// <param name="iKind"></param>
    /// <param name="iValue"></param>
    private void ItemGet(ItemData.Kind iKind, int iValue)
    {
        // A credit that would pass the cap is skipped rather than clamped; for example, with money
        // 990, a cap of 1000 and a value of 20, nothing is added.
        if (iKind == ItemData.Kind.Money)
        {
            //所持金額の場合,上限をこえないように調整
			if( GlobalData.Get().money + iValue <= GlobalData.Get().MONEY_MAX )
			{
            	GlobalData.Get().addMoney(iValue);
			}
        }
        else if (iKind == ItemData.Kind.StoreCoin)
        {
            //ジェムの場合,上限をこえないように調整
			if( GlobalData.Get().getStoreCoin() + iValue <= GlobalData.Get().STORE_COIN_MAX )
			{
            	GlobalData.Get().addStoreCoin_2(iValue);
			}
        }
        else
        {
            //---Itemの加算数が上限をこえないかチェック
            if( GlobalData.Get().use_item_have_number[(int)iKind + 1000 + 1] + iValue <= GlobalData.Get().ITEM_HAVE_MAX )
            {
                GlobalData.Get().addItem((int)iKind + 1000 + 1, iValue);
            }
        }
    }

    private void ItemGet(int iCategory, int iValue)
    {

        // The category codes are 2000 for money, 3000 or 3002 for gems, 4000 for Oden, and 5001 to
        // 5999 for event points; any other code counts as an item id, credited only if
        // use_item_have_number already has that key.
        if (iCategory == 2000)
        {
            //所持金額の場合,上限をこえないように調整
            if (GlobalData.Get().money + iValue <= GlobalData.Get().MONEY_MAX)
            {
                GlobalData.Get().addMoney(iValue);
            }
        }
        else if ( (iCategory == 3000) || (iCategory == 3002) )
        {
            //ジェムの場合,上限をこえないように調整
            if (GlobalData.Get().getStoreCoin() + iValue <= GlobalData.Get().STORE_COIN_MAX)
            {
                GlobalData.Get().addStoreCoin_2(iValue);
            }
        }
        else if ( (iCategory > 5000) && (iCategory < 6000))
        {
            //イベントポイントの場合,上限をこえないように調整
            if (GlobalData.Get().event_point[iCategory - 5000] + iValue <= GlobalData.Get().EVENT_POINT_MAX)
            {
                // The event point slot is Category - 5000, so 5003 adds to event_point[3].
                GlobalData.Get().event_point[iCategory - 5000] += (uint)iValue;
            }
        }
        else if (iCategory == 4000)
        {
            //おでんの場合,上限をこえないように調整
            if (GlobalData.Get().getOden() + iValue <= GlobalData.Get().ODEN_MAX)
            {
                GlobalData.Get().addOden(iValue);
            }
        }
        else
        {
            //---Itemの加算数が上限をこえないかチェック
            if (GlobalData.Get().use_item_have_number.ContainsKey(iCategory) && GlobalData.Get().use_item_have_number[iCategory] + iValue <= GlobalData.Get().ITEM_HAVE_MAX)
            {
                GlobalData.Get().addItem(iCategory, iValue);
            }
        }
    }

    /// <summary>
    /// キャラクター取得
    /// </summary>
    /// <param name="iUnitId"></param>
    /// <param name="iKind"></param>
    private void CharaGet(int iUnitId, int iKind)
    {
        bool overlap = false;
        // The overlap result is captured by the delegate, so ModalCharaOverlap.Open later receives
        // the value computed here.
        if (GlobalData.Get().UnitOpenFlag(iUnitId, iKind))
        {
            overlap = GlobalData.Get().OverLevelUp(iUnitId, iKind, true);
            mModalAction = delegate
            {
                ModalCharaOverlap.Open(iUnitId, iKind, overlap, null, null);
            };
        }
        else
        {
            // The unit is opened before SetCharaGetID runs.
            GlobalData.Get().UnitOpen(iUnitId, iKind, true);
            SetCharaGetID(iUnitId, iKind);
        }

    }

    /// <summary>
    /// キャラクターに入手したダミーの入手IDを登録
    /// </summary>
    /// <param name="unit_id"></param>
    /// <param name="kind"></param>
    void SetCharaGetID(int unit_id, int kind)
    {
        // Kind 0 maps to 7 and writes unit_data, kind 1 maps to 8 and writes rare_unit_data; any
        // other kind writes nothing but still decrements the counter.
        int iKind = kind + 7;
        if (iKind == 7)
        {
            GlobalData.Get().unit_data[unit_id].get_id = GlobalData.Get().DummyGetID;
        }
        else if (iKind == 8)
        {
            GlobalData.Get().rare_unit_data[unit_id].get_id = GlobalData.Get().DummyGetID;
        }
        // The counter decreases after each use, so successive new characters get distinct IDs;
        // starting from 10, the next two get 10 and then 9.
        GlobalData.Get().DummyGetID--;
        return;
    }

    public int GetLength()
    {
        return mSentPresentDataList.Count;
    }

    /// <summary>
    /// プレゼントされたデータ全てを削除
    /// </summary>
    public void ClearPresentData()
    {
        // Discards every pending entry without crediting any of them.
        mSentPresentDataList.Clear();
    }
}
