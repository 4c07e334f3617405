/*
 * Maps units to abilities: each record links a unit_id and a kind to an ability_id. getData turns
 * the matching ability ids into full ability entries by asking AbilityData for each one.
 * LoadFromJSON fills the records from server JSON, replacing the list and caching the raw text.
 * LoadLocalData fills them from that cache and appends. getData, Length and both loaders use the
 * list of the object they are called on, normally the one GetInstance creates.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 敵能力管理クラス
/// </summary>
public class UnitAbilityData : IMasterData
{
    public const string FILE_NAME = "UnitAbility";

    //UnitAbilityDataの構造体
    public struct Data
    {
        public int id;
        public int unit_id;
        public int kind;
        public int ability_id;
    }

    private static UnitAbilityData sInstance = null;
    /// <summary>
    /// Counts the list of this object; unlike a static Length it needs an instance.
    /// </summary>
    public int Length { get { return mList.Count; } }

    /// <summary>
    /// Created together with the object, so a fresh instance starts with an empty list rather than
    /// null.
    /// </summary>
    private List<Data> mList = new List<Data>();

    /// <summary>
    /// Private, so GetInstance is the only way to obtain an object.
    /// </summary>
    private UnitAbilityData() { UnityEngine.Debug.Log("Caution Please do not New"); }

    /// <summary>
    /// Instance取得
    /// </summary>
    /// <returns></returns>
    public static UnitAbilityData GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new UnitAbilityData();
            UnityEngine.Debug.Log("Instance is Null " + sInstance);
        }
        return sInstance;
    }

    /// <summary>
    /// 指定のデータを返します
    /// </summary>
    /// <param name="unit_id"></param>
    /// <param name="kind"></param>
    /// <returns></returns>
    public List<AbilityData.Data> getData(int unit_id, int kind)
    {
        List<AbilityData.Data> abilityData = new List<AbilityData.Data>();
        if (mList == null)
        {
            LoadLocalData();
        }

        //検索してIDを配列に格納
        var datas = mList.Where(x => x.unit_id == unit_id && x.kind == kind).Select(x => x.ability_id);

        // The Where and Select above run lazily as this loop pulls from them, giving ability ids
        // in list order. No matching rows leaves the result empty, and an ability id that appears
        // in two rows is looked up and added twice.
        foreach (var data in datas)
        {
            //IDから特殊能力の種類を引っ張り出す
            abilityData.AddRange(AbilityData.GetInstance().GetData(data));
        }
        return abilityData;
    }


    public void LoadFromJSON(string iJsonString)
    {
        if (mList == null)
        {
            mList = new List<Data>();
        }
        JSONObject json = new JSONObject(iJsonString);
        // Earlier records are removed, so the list reflects only this JSON.
        mList.Clear();
        for (int i = 0, max = json.Count(); i < max; ++i)
        {
            Data d = ParseJsonToData(json[i]);
            mList.Add(d);
        }
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
        AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
    }

    public void LoadLocalData()
    {
        if (mList == null)
        {
            mList = new List<Data>();
        }
        // Parses the cached text and appends its records to whatever the list already holds.
        string s = AssetManager.LoadLocalMasterData(FILE_NAME);
        JSONObject json = new JSONObject(s);
        for (int i = 0, max = json.Count(); i < max; ++i)
        {
            Data d = ParseJsonToData(json[i]);
            mList.Add(d);
        }
    }

    private Data ParseJsonToData(JSONObject j)
    {
        // Each field goes through int.Parse, which throws on non-integer text and stops the load
        // partway.
        return new Data()
        {
            id = int.Parse(j.GetField("id").ToString()),
            unit_id = int.Parse(j.GetField("unit_id").ToString()),
            kind = int.Parse(j.GetField("kind").ToString()),
            ability_id = int.Parse(j.GetField("ability_id").ToString())
        };
    }

    public string GetName()
    {
        return FILE_NAME;
    }
    public void Delete()
    {
        if (mList != null)
        {
            mList.Clear();
        }
    }
}
