/*
 * Keeps system voice records in a dictionary keyed by Id. LoadFromJSON fills it from server JSON
 * and caches the raw text; LoadLocalData fills it from that cache. LoadFromJSON writes into the
 * shared sInstance, so GetInstance must have run before it, and a separate version string is
 * stored beside the cache. The static GetAll and Get read sInstance and return null or default
 * Data when nothing is loaded. Pattern names the speaking situations with values 1 to 17, followed
 * by MAX.
 */
using System.Linq;
using System.Collections.Generic;


/// <summary>
/// システムボイスマスタ.
/// </summary>
public class SystemVoices : IMasterData
{
	/// <summary>
	/// データ.
	/// </summary>
	public struct Data
	{
		public int      Id;             // マスタID
		public int      AchievementId;  // 実績ID
		public int	    VoiceType;      // ボイスタイプ
		public int      VoiceId;        // ボイスID
		public int	    ChoiceRate;     // 発声確率
	};


    // 発声パターン.
    public enum Pattern : int
    {
		TITLE_CALL         = 1,
		HOME_WAIT          = 2,
		RESULT_WIN         = 3,
		RESULT_LOSE        = 4,
		LOGIN              = 5,
		TEAM_DECISION      = 6,
		PUSH_NEWS_BUTTON   = 7,     // ニュースを配る.
		SHOP_BUY           = 8,
		SHOP_OPEN          = 9,
		SHOP_CANCEL        = 10,
		BATTLE_PAUSE_BUTTON    = 11,
		BATTLE_CONTINUE_BUTTON = 12,
		BATTLE_BOM_BUTTON      = 13,
		ODEN_SHOP_DEKOPIN      = 14,
		ODEN_SHOP_OPEN      = 15,
		INCENTIVE_NEWS      = 16,
		MISSION_ACHIEVED    = 17,


		/// <summary>
		/// MAX takes the next value, 18, one past the last pattern.
		/// </summary>
		MAX
    } ;

	public const string  FILE_NAME = "SystemVoices";

	/// <summary>
	/// Public, and replaced by a new dictionary on each load, so a reference held before a reload
	/// keeps the old contents.
	/// </summary>
	public Dictionary<int, Data> mSystemVoices;

	private	static	SystemVoices	sInstance	= null;



	
	public SystemVoices() { }





	public void LoadFromJSON(string iJsonString)
    {
        JSONObject json = new JSONObject(iJsonString);
		// Writes to sInstance rather than this, and swaps in a fresh dictionary instead of
		// clearing the old one.
		sInstance.mSystemVoices = new Dictionary<int, Data>();
		for(int i=0,max=json.Count();i<max;++i)
        {
			Data d = sInstance.CreateData(json[i]);

			// Dictionary.Add throws ArgumentException when two records share an Id, which stops
			// the load before the cache write below.
			sInstance.mSystemVoices.Add( d.Id, d );
		}

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
    }
    
    public void LoadLocalData()
    {
		// Works on the object it is called on, which is the shared one only when reached through
		// GetInstance.
		string s = AssetManager.LoadLocalMasterData(FILE_NAME);
        JSONObject json = new JSONObject(s);
		mSystemVoices = new Dictionary<int, Data>();
        for(int i=0,max=json.Count();i<max;++i)
        {
			Data d = CreateData(json[i]);

			mSystemVoices.Add(d.Id, d);
        }
    }

    
	/// <summary>
	/// データバージョンを保存する
	/// </summary>
	public void SaveDataVersion(string iVersion)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iVersion);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME+"_Version");
	}
	
	/// <summary>
	/// ローカルのデータバージョンを取得する
	/// </summary>
	/// <returns>The data version.</returns>
	public string GetDataVersion()
	{
		return AssetManager.LoadLocalMasterData(FILE_NAME+"_Version");
	}





	private Data	CreateData( JSONObject iJSonObject )
	{
		Data	data = new Data();
		
		data.Id              = iJSonObject.GetFieldAsInt( "id"            );
		data.AchievementId   = iJSonObject.GetFieldAsInt( "achievement_id");
		data.VoiceType       = iJSonObject.GetFieldAsInt( "voice_type"   );
		data.VoiceId         = iJSonObject.GetFieldAsInt( "voice_id"     );
		data.ChoiceRate      = iJSonObject.GetFieldAsInt( "choice_rate"  );

		return data;
	} 



	public static SystemVoices GetInstance()
    {
        if(sInstance == null)
        {
            sInstance = new SystemVoices();
        }
        return sInstance;
    }



	public static Data[] GetAll()
	{
		// Returns null before GetInstance. Otherwise ToArray gives a new array of copied structs,
		// so changing it leaves the dictionary untouched.
		if( sInstance==null )	return null;

		return 	sInstance.mSystemVoices.Values.ToArray();
	}


	public static Data Get( int iId )
	{
		// A missing instance, dictionary or key each yields default Data with Id 0, so Id 0
		// signals "no record".
		if( sInstance==null )									return new Data();
		if( sInstance.mSystemVoices==null )						return new Data();
		if( sInstance.mSystemVoices.ContainsKey(iId)==false )	return new Data();
	
		return sInstance.mSystemVoices[iId];
	}



	/// <summary>
	/// データファイル名を戻します
	/// </summary>
	public	string	GetName()	
	{
		return FILE_NAME;
	}


	/// <summary>
	/// データを削除します
	/// </summary>
	public void Delete()
	{
		// Empties the dictionary in place, so anyone holding the same dictionary sees it empty
		// too.
		if(mSystemVoices!=null)	mSystemVoices.Clear();
	}
}
