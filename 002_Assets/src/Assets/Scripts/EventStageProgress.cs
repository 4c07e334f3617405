/*
 * Keeps one shared table of event_id/stage_id pairs. LoadFromJSON parses a JSON array into the
 * shared list and saves the raw string through AssetManager under FILE_NAME. LoadLocalData
 * rebuilds the list from that saved copy. Both loaders create sInstance and its list on demand,
 * but Length and Get expect one of them to have run first.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class EventStageProgress : IMasterData
{
	public const	string				FILE_NAME = "EventStageProgress";
	public struct Data
	{
		public int event_id;
		public int stage_id;
	};
	private static EventStageProgress		sInstance = null;
	private List<Data>						mList	  = null;

	public EventStageProgress()
	{
	}

	public static int Length
	{
		get {return sInstance.mList.Count;}
	}
	
	public static EventStageProgress GetInstance ()
	{
		if (sInstance == null)
		{
			sInstance = new EventStageProgress ();
			Debug.Log ("Instance is Null " + sInstance);
		}

		return sInstance;
	}

	public void LoadFromJSON (string iJsonString)
	{
		if (sInstance == null)					{sInstance = new EventStageProgress ();}
		if (sInstance.mList == null)			{sInstance.mList = new List<Data>();}

		JSONObject	json	= new JSONObject (iJsonString);

		// Clearing before the loop makes each load replace the table rather than append to it.
		sInstance.mList.Clear ();
		for(int i = 0, imax = json.Count(); i < imax; ++ i)
		{
			sInstance.mList.Add (ParseJsonToData (json [i]));
		}

		// セーブ ------------------------------
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}
	public void  LoadLocalData ()
	{
		if (sInstance == null)				{sInstance = new EventStageProgress ();}
		if (sInstance.mList == null)		{sInstance.mList = new List<Data>();}

		// データロード ---------------------------
		string		jsonString	= AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject	json		= new JSONObject (jsonString);
		
		sInstance.mList.Clear ();
		for(int i = 0, imax = json.Count(); i < imax; ++ i)
		{
			Data	dat	= ParseJsonToData (json [i]);
			
			sInstance.mList.Add (dat);
		}
	}	

	private static Data ParseJsonToData (JSONObject j)
	{
		Data	dat					= new Data ();
		       dat.event_id            = int.Parse(j.GetField("event_id").ToString());
		       dat.stage_id            = int.Parse(j.GetField("stage_id").ToString());

		return dat;
	}

	public static Data Get (int event_id)
	{
		Data	dat	= new Data ();

		// Scanning from the end returns the last entry with this id. A miss leaves event_id set to
		// the argument and stage_id at -1, so Get(3) on [{1,5}] gives {3,-1}. An empty list skips
		// the loop and returns {0,0}.
		for(int i = Length - 1; i>=0; --i)
		{
			if (sInstance.mList [i].event_id == event_id)
			{
				dat = sInstance.mList [i];

				break;
			}

			dat.event_id	= event_id;
			dat.stage_id	= -1;
		}

		return dat;
	}

	//追加部分
	//インターフェースの実身をここに記述していく
	
	public string GetName()
	{
		return FILE_NAME;
	}
	
	//マスターデータ削除
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear ();
		}
	}
}
