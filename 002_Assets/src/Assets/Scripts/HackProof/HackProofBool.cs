using System;
using System.Text;

/// <summary>
/// bool型をチート対策して使う型
/// </summary>
public class HackProofBool : HackProof
{
    //保存する値
    private bool mValue;



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iTag">タグ</param>
    public HackProofBool(string iTag)
        : this(false, iTag)
    {
        //処理なし
    }



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iValue">値</param>
    /// <param name="iTag">タグ</param>
    /// <param name="iUpdateHash">ハッシュ更新するか</param>
    public HackProofBool(bool iValue, string iTag, bool iUpdateHash = true)
        : base(iTag, iUpdateHash)
    {
        mValue = false;

        Set(iValue);
    }



    /// <summary>
    /// 値の設定
    /// </summary>
    public void Set(bool iValue, bool iIsCheck = true)
    {
        mValue = iValue;

        if (iIsCheck)
        {
            UpdateHash(mTag);
        }
    }



    /// <summary>
    /// 値の取得
    /// </summary>
    public bool Get()
    {
        CheckValid();

        return this.GetUncheck();
    }



    /// <summary>
    /// 値の取得(非セキュア)
    /// </summary>
    public bool GetUncheck()
    {
        return mValue;
    }



    /// <summary>
    /// バイト情報を取得
    /// </summary>
    protected override byte[] GetBytes()
    {
        return BitConverter.GetBytes(this.GetUncheck());
    }



    public static implicit operator bool(HackProofBool iValue)
    {
        return iValue.GetUncheck();
    }
}
