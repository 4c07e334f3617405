using System;
using System.Text;

/// <summary>
/// int型をチート対策して使う型(最小値と最大値ありバージョン)
/// </summary>
public class HackProofMinMaxInt : HackProof
{
    //マスク値
    private int mMask;

    //最小値
    private int mMin;

    //最大値
    private int mMax;

    //保存する値(実際はXORされている)
    private int mValue;



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iMin">最小</param>
    /// <param name="iMax">最大</param>
    /// <param name="iTag">タグ</param>
    public HackProofMinMaxInt(int iMin, int iMax, string iTag)
        : this(iMin, iMax, 0, iTag)
    {
        //処理なし
    }



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iMin">最小</param>
    /// <param name="iMax">最大</param>
    /// <param name="iValue">値</param>
    /// <param name="iTag">タグ</param>
    /// <param name="iUpdateHash">ハッシュ更新するか</param>
    public HackProofMinMaxInt(int iMin, int iMax, int iValue, string iTag, bool iUpdateHash = true)
        : base(iTag, iUpdateHash)
    {
        mMask = UnityEngine.Random.Range(0, int.MaxValue);
        mMin = iMin;
        mMax = iMax;
        mValue = 0;

        Set(iValue, iUpdateHash);
    }



    /// <summary>
    /// 最小値を設定
    /// </summary>
    public void SetMin(int iMin)
    {
        mMin = iMin;
    }


    /// <summary>
    /// 最小値を取得
    /// </summary>
    public int GetMin()
    {
        return mMin;
    }



    /// <summary>
    /// 最大値を設定
    /// </summary>
    public void SetMax(int iMax)
    {
        mMax = iMax;
    }



    /// <summary>
    /// 最大値を取得
    /// </summary>
    public int GetMax()
    {
        return mMax;
    }



    /// <summary>
    /// 値の設定
    /// </summary>
    public void Set(int iValue, bool iIsCheck = true)
    {
        mValue = UnityEngine.Mathf.Clamp(iValue, mMin, mMax) ^ mMask;

        if (iIsCheck)
        {
            UpdateHash(mTag);
        }
    }



    /// <summary>
    /// 値の加算
    /// </summary>
    /// <param name="iValue">加算する値</param>
    /// <returns>実際に加算された値</returns>
    public int Add(int iValue)
    {
        bool plusFlag = (iValue >= 0);

        int before = Get();
        Set(before + iValue);

        int addValue = (Get() - before);
        if (plusFlag && addValue < 0)
        {
            //オーバーフロー対策
            Set(mMax);
        }
        else if (!plusFlag && addValue > 0)
        {
            //アンダーフロー対策
            Set(mMin);
        }

        return Get() - before;
    }



    /// <summary>
    /// 値の取得
    /// </summary>
    public int Get()
    {
        CheckValid();

        return this.GetUncheck();
    }



    /// <summary>
    /// 値の取得(非セキュア)
    /// </summary>
    public int GetUncheck()
    {
        return (mValue ^ mMask);
    }



    /// <summary>
    /// バイト情報を取得
    /// </summary>
    protected override byte[] GetBytes()
    {
        return BitConverter.GetBytes(this.GetUncheck());
    }



    public static implicit operator int(HackProofMinMaxInt iValue)
    {
        return iValue.GetUncheck();
    }
}
