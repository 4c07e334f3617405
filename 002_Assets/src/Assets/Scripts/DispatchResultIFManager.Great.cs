/*
 * Builds the staging list for one dispatch result screen, as timed StagingBase entries. GetList
 * makes a weighted choice between two scene keys and hands the build to
 * DispatchResultSceneManager.GetList. GetList1 builds a scene itself: it spawns seven units, then
 * queues home bounces, a show, idle, emotion and hide step for each unit, and a closing
 * StagingEnd. Spawned units are kept in mUnitList so the staging loop can reach them by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DispatchResultDataGreat
{
	/// <summary>
	/// Units in creation order. The staging loop reads entries 0 to 6 by index, so it relies on the
	/// list being empty when GetList1 starts.
	/// </summary>
	List<UnitDispatch> mUnitList = new List<UnitDispatch>();

	public DispatchResultDataGreat() { }

	public List<StagingBase> GetList( HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{

        int[] sel_list = new int[] { 5000, 5000 };

		int sum = 0;
		for (int i = 0; i < sel_list.Length; i++)
		{
			sum += sel_list[i];
		}

		int rand = UnityEngine.Random.Range(0, sum);
		for (int i = 0; i < sel_list.Length; i++)
		{
			// The weights are equal and rand runs from 0 to 9999. A draw of 0 to 5000 picks "2_1",
			// since 5000 <= 5000 still matches. A draw of 5001 to 9999 drops to 1 to 4999 after
			// the subtraction and picks "2_2".
			if (rand <= sel_list[i])
			{
                if (i == 0)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "2_1");
                }
                else if (i == 1){
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "2_2");
                }
            }
			rand -= sel_list[i];
		}
        // Fallback only; with these weights the loop matches every draw.
        return DispatchResultSceneManager.GetList(home, unitParents, sun, "2_1");
	}

	List<StagingBase> GetList1( HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		List<StagingBase> scene = new List<StagingBase>();

		home.Init(1.0f);
		var rect_transform = home.transform as RectTransform;

		sun.Init(new Vector2(388, 452));

		// Vector2 is a struct, so setting x here moves only the spawn point and not the home.
		Vector2 anchored_pos = rect_transform.anchoredPosition;
		anchored_pos.x = 1150;

		int unit_num = 7;
		for (int i = 0; i < unit_num; i++)
		{
            UnitData unit_data;
            if (i < 6)
            {
                unit_data = GlobalData.Get().GetUnitData(i, 0);
            }
            else
            {
                unit_data = GlobalData.Get().GetUnitData(130, 1);
            }

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

			// The int Random.Range excludes its max, so any parent can be picked; unitParents must
			// not be empty.
			var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
			unit.SetScaleRate(0.5f);

			mUnitList.Add(unit);
		}

		{
			var staging = new StagingHome();
			// The seven Bound times, 7.5 to 13.5, match each unit's hide time i + 7.5, giving one
			// bounce per unit that leaves.
			staging.SetHome(home)
			   .SetData(7.5f, StagingHome.eActionType.Bound)
			   .SetData(8.5f, StagingHome.eActionType.Bound)
			   .SetData(9.5f, StagingHome.eActionType.Bound)
			   .SetData(10.5f, StagingHome.eActionType.Bound)
			   .SetData(11.5f, StagingHome.eActionType.Bound)
			   .SetData(12.5f, StagingHome.eActionType.Bound)
               .SetData(13.5f, StagingHome.eActionType.Bound);
			scene.Add(staging);
		}

		for (int i = 0; i < unit_num; i++)
		{
			var staging = new StagingChara();
			staging.SetUnit(mUnitList[i])
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 7.0f), StagingChara.eActionType.Emotion, (int)(17))
				.SetData(0.0f + 1.0f * i + 7.5f, StagingChara.eActionType.Disp, (int)(0));
			scene.Add(staging);
		}
		{
			StagingEnd staging_end = new StagingEnd();
			staging_end.SetData(15.0f);
			scene.Add(staging_end);
		}

		return scene;
	}
}
