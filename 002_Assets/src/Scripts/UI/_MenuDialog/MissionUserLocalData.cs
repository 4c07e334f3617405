/*
 * Tracks mission counters in memory, keyed by integer mission type values, and keeps them in
 * PlayerPrefs. LoadGameData reads nine fixed counters plus thirty numbered rare-oden counters, and
 * SaveGameData writes the same set back. Between those calls, GetCount, SetCount and AddCount read
 * and change the in-memory values. Each write through SetCount is capped at COUNT_MAX.
 * InitGiveRareOdenCount adds zero counters for the rare-oden mission types that MissionRoomData
 * reports.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ミッションのkeyValue.
/// </summary>
public class MissionUserLocalData
{
	/// <summary>
	/// Upper cap applied in SetCount: SetCount(x, 1000005) stores 1000000. There is no lower bound.
	/// </summary>
	private const int COUNT_MAX = 1000000;


	private enum eLabel
	{
		CHIBITA_TAP_COUNT,
		WHISTLE_COUNT,
		SHOT_CANNON_COUNT,
		DISP_YONGIN_COUNT,

		DISP_YONGIN_SECOND_COUNT,
		DISP_YONGIN_THIRD_COUNT,
		DISP_YONGIN_RIGHT_COUNT,
		DISP_YONGIN_CATCHER_COUNT,
		DISP_YONGIN_PITCHER_COUNT,

		GIVE_RAREODEN_COUNT,
	}

	/// <summary>
	/// Holds the PlayerPrefs key for each counter. The GIVE_RAREODEN_COUNT entry is a prefix that
	/// gets the rare number appended, so 7 gives GIVE_RAREODEN_COUNT_7.
	/// </summary>
	private Dictionary<eLabel, string> mSaveLabelDic = new Dictionary<eLabel, string>()
	{
		{ eLabel.CHIBITA_TAP_COUNT,			"CHIBITA_TAP_COUNT" },		//140001
		{ eLabel.WHISTLE_COUNT,				"WHISTLE_COUNT" },			//100002
		{ eLabel.SHOT_CANNON_COUNT,			"SHOT_CANNON_COUNT" },		//130001

		{ eLabel.DISP_YONGIN_COUNT,			"DISP_YONGIN_COUNT" },		//150001
		{ eLabel.DISP_YONGIN_SECOND_COUNT,	"DISP_YONGIN_SECOND_COUNT" },//150002
		{ eLabel.DISP_YONGIN_THIRD_COUNT,	"DISP_YONGIN_THIRD_COUNT" },//150003
		{ eLabel.DISP_YONGIN_RIGHT_COUNT,	"DISP_YONGIN_RIGHT_COUNT" },//150004
		{ eLabel.DISP_YONGIN_CATCHER_COUNT,	"DISP_YONGIN_CATCHER_COUNT" },//150005
		{ eLabel.DISP_YONGIN_PITCHER_COUNT,	"DISP_YONGIN_PITCHER_COUNT" },//150006

		{ eLabel.GIVE_RAREODEN_COUNT,		"GIVE_RAREODEN_COUNT_" },	//1034XX
	};


	/// <summary>
	/// The nine fixed keys exist from construction, so SaveGameData can index them even if
	/// LoadGameData never ran. Keys 103001 to 103030 are added later.
	/// </summary>
	private Dictionary<int, int> mCountDic = new Dictionary<int, int>()
	{
		{ 140001, 0 },	// おせんべちびた・タップ回数
		{ 100002, 0 },	// 汽笛をならす回数
		{ 130001, 0 },	// ぶきみ空砲撃ち合わせ回数

		{ 150001, 0 },	// 走者に対する応援
		{ 150002, 0 },	// 二塁に走者あり応援
		{ 150003, 0 },	// 三塁に走者あり応援
		{ 150004, 0 },	// ライトを応援
		{ 150005, 0 },	// キャッチャーを応援
		{ 150006, 0 },	// ピッチャーを応援
	};

	/// <summary>
	/// カウント数取得.
	/// </summary>
	public int GetCount( MissionTypeData.eMissionType type )
	{
		return this.GetCount( (int)type );
	}

	/// <summary>
	/// カウント数取得.
	/// </summary>
	public int GetCount( int type )
	{
		if( this.mCountDic.ContainsKey( type ) == false )
		{
			return 0;
		}

		return this.mCountDic[ type ];
	}

	/// <summary>
	/// カウント数設定.
	/// </summary>
	public void SetCount( MissionTypeData.eMissionType type, int count )
	{
		this.SetCount( (int)type, count );
	}

	/// <summary>
	/// カウント数設定.
	/// </summary>
	public void SetCount( int type, int count )
	{
		if( count > COUNT_MAX ) count = COUNT_MAX;

		if( this.mCountDic.ContainsKey( type ) == false )
		{
			this.mCountDic.Add( type, 0 );
		}

		this.mCountDic[ type ] = count;
	}


	/// <summary>
	/// カウント数を増やす.
	/// </summary>
	public void AddCount( MissionTypeData.eMissionType type )
	{
		this.AddCount( (int)type );
	}


	/// <summary>
	/// カウント数を増やす.
	/// </summary>
	public void AddCount( int type )
	{
		int count = 0;
		if( this.mCountDic.ContainsKey( type ) == true )
		{
			count = this.mCountDic[ type ];
		}
		count++;

		this.SetCount( type, count );
	}

	/// <summary>
	/// ゲームデータ読み込み.
	/// </summary>
	public void LoadGameData()
	{
		this.mCountDic[ 140001 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.CHIBITA_TAP_COUNT ], 0 );
		this.mCountDic[ 100002 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.WHISTLE_COUNT ], 0 );
		this.mCountDic[ 130001 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.SHOT_CANNON_COUNT ], 0 );
		this.mCountDic[ 150001 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_COUNT ], 0 );
		this.mCountDic[ 150002 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_SECOND_COUNT ], 0 );
		this.mCountDic[ 150003 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_THIRD_COUNT ], 0 );
		this.mCountDic[ 150004 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_RIGHT_COUNT ], 0 );
		this.mCountDic[ 150005 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_CATCHER_COUNT ], 0 );
		this.mCountDic[ 150006 ] = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_PITCHER_COUNT ], 0 );

		// Creates all thirty keys whether or not such a mission exists: i = 12 reads
		// GIVE_RAREODEN_COUNT_12 into key 103012.
		for( int i = 1; i <= 30; i++ )
		{
			int rareodenCount = PlayerPrefs.GetInt( this.mSaveLabelDic[ eLabel.GIVE_RAREODEN_COUNT ] + i, 0 );
			if( this.mCountDic.ContainsKey( 103000 + i ) == true )
			{
				this.mCountDic[ 103000 + i ] = rareodenCount;
			}
			else
			{
				this.mCountDic.Add( 103000 + i, rareodenCount );
			}
		}
	}

	/// <summary>
	/// ゲームデータ保存.
	/// </summary>
	public void SaveGameData()
	{
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.CHIBITA_TAP_COUNT ], this.mCountDic[ 140001 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.WHISTLE_COUNT ], this.mCountDic[ 100002 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.SHOT_CANNON_COUNT ], this.mCountDic[ 130001 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_COUNT ], this.mCountDic[ 150001 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_SECOND_COUNT ], this.mCountDic[ 150002 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_THIRD_COUNT ], this.mCountDic[ 150003 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_RIGHT_COUNT ], this.mCountDic[ 150004 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_CATCHER_COUNT ], this.mCountDic[ 150005 ] );
		PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.DISP_YONGIN_PITCHER_COUNT ], this.mCountDic[ 150006 ] );

		// A rare counter is written only when its key is present, so before LoadGameData or
		// InitGiveRareOdenCount none may be saved.
		for( int i = 1; i <= 30; i++ )
		{
			if( this.mCountDic.ContainsKey( 103000 + i ) == true )
			{
				PlayerPrefs.SetInt( this.mSaveLabelDic[ eLabel.GIVE_RAREODEN_COUNT ] + i, this.mCountDic[ 103000 + i ] );
			}
		}
	}

	/// <summary>
	/// For each rare number 1 to 30, looks up mission rooms of type 103000 + n. If any exist, it
	/// adds a zero counter keyed by the first room's type and leaves existing counts unchanged.
	/// </summary>
	public void InitGiveRareOdenCount()
	{
		for( int rareNo = 1; rareNo <= 30; rareNo++ )
		{
			List<MissionRoomData.Data> missionRoomDataList = MissionRoomData.GetByType( 103000 + rareNo );
			if( missionRoomDataList.Count <= 0 ) continue;

			if( this.mCountDic.ContainsKey( missionRoomDataList[ 0 ].type ) == false )
			{
				this.mCountDic.Add( missionRoomDataList[ 0 ].type, 0 );
			}
		}
	}
}
