/*
 * Loads battle voice master records from JSON into a singleton dictionary keyed by a value built
 * from unit and kind, so a voice set can be looked up per unit and situation. LoadFromJSON builds
 * the table and caches the raw string through AssetManager, and LoadLocalData rebuilds it from
 * that cache. Both loads dereference sInstance, so GetInstance must be called before either; the
 * static Get overloads and GetAll then read that shared table.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class BattleVoices : IMasterData {
	public enum Pattern {
		SORTIE = 0,
		ATTACK,
		KNOCK_BACK,
		DEAD,
		WAIT,
		RESULT_WON,
		RESULT_LOSE,
		MAX,
	};
	public struct Data{
		public int Id;
		public int Kind;
		public int UnitId;
		public int[] Achivement_Id;
		/// <summary>
		/// Voices所属音声Id
		/// </summary>
		public int[] VoiceId;
		/// <summary>
		/// Voices毎の再生確率
		/// </summary>
		public int[] PlayRate;

		/// <summary>
		/// ハッシュ用キー
		/// </summary>
		public int Key;
	};
	public const string FILE_NAME = "BattleVoices";
	private const int CONDITION_MAX = 3;
	private Dictionary<int , Data> mBattleVoices;

	private static BattleVoices sInstance;


	public void LoadFromJSON(string iJsonString)
	{
		JSONObject jsonObj = new JSONObject(iJsonString);
		
		// A fresh dictionary replaces the old one, and Dictionary.Add throws on a duplicate key,
		// so two rows with the same unit and kind abort the load.
		sInstance.mBattleVoices = new Dictionary<int , Data>();
		for(int i = 0; i < jsonObj.Count(); i++)
		{
			Data setData = CreateData(jsonObj[i]);
			sInstance.mBattleVoices.Add(setData.Key, setData);	
		}
		
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}

	public void LoadLocalData()
	{
		string jsonString = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject jsonObj = new JSONObject(jsonString);
		sInstance.mBattleVoices = new Dictionary<int , Data>();
		for(int i = 0; i < jsonObj.Count(); i++)
		{
			Data setData = CreateData(jsonObj[i]);
			sInstance.mBattleVoices.Add(setData.Key , setData);	
		}
	}

	public static Data CreateData(JSONObject iJSonObject)
	{
		Data retBattleVoice = new Data();
		int[] achivementIds = new int[7];
		int[] voiceIds = new int[7];
		retBattleVoice.Id = iJSonObject.GetFieldAsInt("id");
		// kind and unit_id are stored zero-based; for example unit_id 3 and kind 2 become UnitId 2
		// and Kind 1.
		retBattleVoice.Kind = iJSonObject.GetFieldAsInt("kind") -1;
		retBattleVoice.UnitId = iJSonObject.GetFieldAsInt("unit_id") -1;
		// Each record reads seven numbered columns, achievement_id_1 to achievement_id_7 and
		// voice_id_1 to voice_id_7, into fixed seven-slot arrays.
		for(int i = 0 ; 7 > i ; ++i)
		{
			achivementIds[i] = iJSonObject.GetFieldAsInt("achievement_id_" + (i + 1));
			voiceIds[i] = iJSonObject.GetFieldAsInt("voice_id_" + (i + 1));
		}
		retBattleVoice.Achivement_Id = achivementIds;
		retBattleVoice.VoiceId = voiceIds;

		retBattleVoice.Key = ConversionKeyFlomID(retBattleVoice.UnitId , retBattleVoice.Kind);
		return retBattleVoice;
	}
	public static BattleVoices GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new BattleVoices();
		}
		return sInstance;
	}
	public static Data[] GetAll()
	{
		if(sInstance == null)
		{
			return null;
		}
		return sInstance.mBattleVoices.Values.ToArray();
	}
	public static Data Get(int iId)
	{
		// Every failed lookup returns a default Data with null arrays rather than throwing.
		if (sInstance == null)
		{
			return new Data();
		}

		if (sInstance.mBattleVoices == null)
		{
			return new Data();
		}
		
		if (sInstance.mBattleVoices.ContainsKey(iId) == false)
		{
			return new Data();
		}

		Data retData = new Data();
		sInstance.mBattleVoices.TryGetValue(iId , out retData);
		return retData;
	}
	public static Data Get(int iKind , int iUnitId)
	{
		int key = ConversionKeyFlomID(iUnitId , iKind);
		Data retVal = Get(key);
		return retVal;
	}

	/// <summary>
	/// Continuing the example, UnitId 2 and Kind 1 give (2+1)*10+1 = 31; keys stay distinct only
	/// while Kind is between 0 and 9.
	/// </summary>
	private static int ConversionKeyFlomID(int iUnitId , int iKind)
	{
		return (iUnitId + 1) * 10 + iKind;
	}

	public string GetName()
	{
		return FILE_NAME;
	}
	
	public void Delete()
	{
		if (mBattleVoices != null)
		{
			mBattleVoices.Clear();
		}
	}
}
