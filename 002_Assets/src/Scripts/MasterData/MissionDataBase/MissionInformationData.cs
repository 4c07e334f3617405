/*
 * Holds mission information texts looked up by mission type, loaded from a JSON array into the
 * list of a shared singleton. LoadFromJSON parses the given JSON and then saves the raw string
 * locally under FILE_NAME, and LoadLocalData rebuilds the list from that saved copy. GetByType
 * returns one entry for a type.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MissionInformationData : IMasterData
{
    public const string FILE_NAME = "MissionInformation";

    private List<Data> mList = new List<Data>();
    /// <summary>
    /// The load methods fill this shared instance's list, not the list of the object they are
    /// called on. Length and GetByType dereference it, so they throw if it was never created.
    /// </summary>
    private static MissionInformationData sInstance;

    //構造体
    public struct Data
    {
        public int id;
		public int type;
		public string info;

		public void ParseJsonToData( JSONObject j )
		{
			string val_str = j.GetField( "id" ).ToString();
			if ( !int.TryParse( val_str, out this.id ) )
				this.id = 0;

			val_str = j.GetField( "type" ).ToString();
			if ( !int.TryParse( val_str, out this.type ) )
				this.type = 0;

			JSONObject j_info = j.GetField( "info" );
			// The Replace calls strip every double quote, including any inside the text, and turn
			// the two characters backslash-n into a real newline: "a\nb" becomes a, newline, b. If
			// the info field is missing, info stays null.
			if ( j_info != null )
				this.info = j_info.ToString().Replace( "\"", string.Empty ).Replace("\\n", "\n");	//文字列に含まれるダブルクォーテーションを除去
		}
    }
    
    //プロパティ
    public static int Length
    {
        get
        {
            return sInstance.mList.Count;
        }
    }

    //関数
    public static MissionInformationData GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new MissionInformationData();
            Debug.Log("Instance is Null " + sInstance);
        }

        return sInstance;
    }

	public void LoadFromJSON( string iJsonString )
    {
		if( sInstance == null ){
			sInstance = new MissionInformationData();
		}
		if( sInstance.mList == null ){
			sInstance.mList = new List<Data>();
		}
		JSONObject jsonObject = new JSONObject( iJsonString );
		// Clearing first makes a reload replace the old entries rather than append to them.
		sInstance.mList.Clear();

		int cnt = jsonObject.Count();
		for (int i = 0; i < cnt; ++i)
		{
			Data data = new Data();
			data.ParseJsonToData( jsonObject[i] );
			sInstance.mList.Add( data );
		}

		// json文字列保存
		byte[] binary = Encoding.UTF8.GetBytes( iJsonString );
		// The raw string is saved only after parsing has finished, so the local copy is the text
		// that was just loaded.
		AssetManager.SaveLocalMasterData( binary, FILE_NAME );
    }

	public void LoadLocalData()
	{
		if( sInstance == null ){
			sInstance = new MissionInformationData();
		}
		if( sInstance.mList == null ){
			sInstance.mList = new List<Data>();
		}
		string txt = AssetManager.LoadLocalMasterData( FILE_NAME );
		JSONObject jsonObject = new JSONObject( txt );
		sInstance.mList.Clear();
		
		int cnt = jsonObject.Count();
		for (int i = 0; i < cnt; ++i)
		{
			Data data = new Data();
			data.ParseJsonToData( jsonObject[i] );
			sInstance.mList.Add( data );
		}
	}

	/// <summary>
	/// ミッションを取得
	/// </summary>
	/// <param name="type">ミッションタイプ</param>
	public static Data GetByType( int type )
	{
		Data data = new Data();
		// Searches from the end, so when several entries share a type the last one in the list
		// wins. If nothing matches, it returns default Data with id 0 and info null.
		for (int index = Length - 1; index >= 0; index--)
		{
			if (sInstance.mList[index].type == type)
			{
				data = sInstance.mList[index];
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// AssetBundle名の取得.
	/// </summary>
	public string GetName(){
		return FILE_NAME;
	}
	
	/// <summary>
	/// 破棄.
	/// </summary>
	public void Delete(){
		// Clears this object's list, which is the shared list only when called on the singleton.
		if( mList != null ){
			mList.Clear();
		}
	}
}
