using System;
using System.Text;

/// <summary>
/// int型をチート対策して使う型
/// </summary>
public class HackProofInt : HackProof
{
    //マスク値
    private int mMask;

    //保存する値(実際はXORされている)
    private int mValue;



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iTag">タグ</param>
    public HackProofInt(string iTag)
        : this(0, iTag)
    {
        //処理なし
    }



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iValue">値</param>
    /// <param name="iTag">タグ</param>
    /// <param name="iUpdateHash">ハッシュ更新するか</param>
    public HackProofInt(int iValue, string iTag, bool iUpdateHash = true)
        : base(iTag, iUpdateHash)
    {
        mMask = UnityEngine.Random.Range(0, int.MaxValue);
        mValue = 0;

        this.Set(iValue, iUpdateHash);
    }
    


    /// <summary>
    /// 値の設定
    /// </summary>
    public void Set(int iValue, bool iIsCheck = true)
    {
        mValue = iValue ^ mMask;

        if (iIsCheck)
        {
            UpdateHash(mTag);
        }
    }



    /// <summary>
    /// 値の取得
    /// </summary>
    public int Get()
    {
        this.CheckValid();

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
        return BitConverter.GetBytes(GetUncheck());
    }



    public static implicit operator int(HackProofInt iValue)
    {
        return iValue.GetUncheck();
    }
}
