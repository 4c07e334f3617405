/*
 * Builds the staging script for the worst dispatch result. GetList always passes the single key
 * "4_1" to DispatchResultSceneManager.GetList, with no random pick. The private builder spawns one
 * unit, shows it from 2 s to 9.5 s, gives the home one Bound at that hide time and ends at 12 s.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大失敗
/// </summary>
public class DispatchResultDataWorst
{
	/// <summary>
	/// Holds the spawned units. The builder reads index 0, so it expects this list to start empty.
	/// </summary>
	private List<UnitDispatch> mUnitList = new List<UnitDispatch>();

	public DispatchResultDataWorst()
	{
		
	}

	public List<StagingBase> GetList(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		return DispatchResultSceneManager.GetList(home, unitParents, sun, "4_1");
	}

	// 4_1
	private List<StagingBase> GetList1(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		List<StagingBase> retList = new List<StagingBase>();

		home.Init(1.0f);
		RectTransform tra = home.transform as RectTransform;
		sun.Init(new Vector2(388f, 452f));
		Vector2 pos = tra.anchoredPosition;
		pos.x = 1150.0f;

		{
			UnitData param = GlobalData.Get().GetUnitData(235, 1);
			UnitData param2 = new UnitData(param);
			param2.walk_speed.Set(100.0f, true);
			param2.weight.Set(50.0f, true);
			var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}

		var stageHome = new StagingHome();
		stageHome.SetHome(home)
			.SetData(9.5f, StagingHome.eActionType.Bound);
		retList.Add(stageHome);

		{
			var stageChara = new StagingChara();
			stageChara.SetUnit(mUnitList[0])
				.SetData(2.0f, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(2.0f, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(9.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			retList.Add(stageChara);
		}

		var stegeEnd = new StagingEnd();
		stegeEnd.SetData(12f);
		retList.Add(stegeEnd);

		return retList;
	}
}
