using System;
using System.Text;

/// <summary>
/// float型をチート対策して使う型
/// </summary>
public class HackProofFloat : HackProof
{
    //保存する値
    private float mValue;



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iTag">タグ</param>
    public HackProofFloat(string iTag)
        : this(0.0f, iTag)
    {
        //処理なし
    }



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iValue">値</param>
    /// <param name="iTag">タグ</param>
    /// <param name="iUpdateHash">ハッシュ更新するか</param>
    public HackProofFloat(float iValue, string iTag, bool iUpdateHash = true)
        :base(iTag, iUpdateHash)
    {
        mValue = 0.0f;

        Set(iValue, iUpdateHash);
    }



    /// <summary>
    /// 値の設定
    /// </summary>
    public void Set(float iValue, bool iIsCheck = true)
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
    public float Get()
    {
        CheckValid();

        return this.GetUncheck();
    }



    /// <summary>
    /// 値の取得(非セキュア)
    /// </summary>
    public float GetUncheck()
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



    public static implicit operator float(HackProofFloat iValue)
    {
        return iValue.GetUncheck();
    }
}
