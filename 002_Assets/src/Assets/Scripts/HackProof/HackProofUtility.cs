/*
 * Each instance registers with a Manager for its tag, which keeps weak references to every
 * instance with that tag and one hash over all their bytes. Subclass setters rehash through
 * UpdateHash after they store a value, and checked getters call CheckValid, which recomputes the
 * hash and throws SecurityException on a mismatch. A field changed without a rehashing Set makes
 * the next checked Get of any value under that tag throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;

/// <summary>
/// ハックプルーフの基底クラス
/// </summary>
public abstract class HackProof
{
    private class Manager
    {
        private const string DEFAULT_TAG = "Default";

        private static Dictionary<string, Manager> sManagerDictionary;
        private LinkedList<WeakReference> mList;
        private HackProof mSeed;
        private int mHash;

        public static Manager GetInstance(string iTag = DEFAULT_TAG)
        {
            if (sManagerDictionary == null)
            {
                sManagerDictionary = new Dictionary<string, Manager>();
            }

            if (!sManagerDictionary.ContainsKey(iTag))
            {
                var manager = new Manager();

                // The manager is added to the dictionary before Initialize, because Initialize
                // builds a HackProofInt with the same tag, and its constructor calls GetInstance
                // again and must find this manager.
                sManagerDictionary.Add(iTag, manager);
                manager.Initialize(iTag);
            }

            return sManagerDictionary[iTag];
        }

        public void Register(HackProof iValue, bool iUpdateHash = true)
        {
            lock (mList)
            {
                // The list holds weak references, so it does not keep values alive; the finalizer
                // removes entries.
                mList.AddLast(new WeakReference(iValue, true));

                if (iUpdateHash)
                {
                    UpdateHash();
                }
            }
        }

        public void Unregister(HackProof iValue)
        {
            lock (mList)
            {
                for (var node = mList.First; node != null; node = node.Next)
                {
                    if (node.Value.Target == iValue)
                    {
                        mList.Remove(node);
                        break;
                    }
                }
                UpdateHash();
            }
        }

        public void UpdateHash()
        {
            lock (mList)
            {
                mHash = this.ComputeHash();
            }
        }

        public bool Validate()
        {
            lock (mList)
            {
                return (mHash == this.ComputeHash());
            }
        }

        private void Initialize(string iTag)
        {
            // mList must exist before the seed is created, because the seed's constructor
            // registers into it.
            mList = new LinkedList<WeakReference>();
            // The seed registers in this list, so its random value enters every hash for the tag.
            // The mSeed field keeps it strongly referenced.
            mSeed = new HackProofInt(UnityEngine.Random.Range(1073741823, int.MaxValue), iTag);

            mHash = 0;
        }

        private int ComputeHash()
        {
            // Entries whose target has been collected are skipped. Bytes are folded in list order.
            int hash = 65599;

            foreach (WeakReference reference in mList)
            {
                HackProof hackProof = reference.Target as HackProof;
                if (hackProof == null)
                {
                    continue;
                }

                foreach (byte c in hackProof.GetBytes())
                {
                    // The shifts add up to hash * 65599 + c. For example, with hash 2 and byte 3,
                    // the result is 131201. Overflow wraps in the default unchecked context.
                    hash = c + (hash << 6) + (hash << 16) - hash;
                }
            }

            return hash;
        }

        /// <summary>
        /// デバッグ用。HackProof変数の数を表示
        /// </summary>
        public static void ShowManageVariableCounts()
        {
            string result = string.Empty;
            foreach (string key in sManagerDictionary.Keys)
            {
                result += string.Format("{0} : {1}{2}", sManagerDictionary[key].mList.Count, key, Environment.NewLine);
            }
        }
    }



    protected string mTag;



    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iTag">タグ</param>
    /// <param name="iUpdateHash">更新するか</param>
    public HackProof(string iTag, bool iUpdateHash)
    {
        mTag = iTag;
        // Registration runs before the subclass constructor body, so the first hash sees default
        // subclass fields. Subclass constructors then call Set to store the value and rehash.
        Manager.GetInstance(mTag).Register(this, iUpdateHash);
    }



    /// <summary>
    /// デストラクタ
    /// </summary>
    ~HackProof()
    {
        Manager.GetInstance(mTag).Unregister(this);
    }



    /// <summary>
    /// 値が正しいかをチェック
    /// </summary>
    protected void CheckValid()
    {
        // One manager covers the whole tag, so tampering with any one value fails checks on all of
        // them.
        if (!Manager.GetInstance(mTag).Validate())
        {
            throw new SecurityException("unexpected value change detected");
        }
    }



    /// <summary>
    /// ダミー例外を発生
    /// </summary>
    public static void GenerateDummyException()
    {
        throw new SecurityException("unexpected value change detected");
    }



    /// <summary>
    /// デバッグ用。HackProof変数の数を表示
    /// </summary>
    public static void DescribeAllManageVariables()
    {
        Manager.ShowManageVariableCounts();
    }



    /// <summary>
    /// ハッシュを更新
    /// </summary>
    protected void UpdateHash(string iTag)
    {
        Manager.GetInstance(iTag).UpdateHash();
    }



    /// <summary>
    /// ハッシュを更新(外部から使用する)
    /// </summary>
    public static void UpdateHashWithTag(string iTag)
    {
        // Rehashes after values were stored with Set(value, false).
        Manager.GetInstance(iTag).UpdateHash();
    }



    /// <summary>
    /// バイト情報を取得
    /// </summary>
    protected abstract byte[] GetBytes();
}
