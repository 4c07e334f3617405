/*
 * Builds the staging list for another dispatch result screen. GetList draws one of five scene keys
 * with equal weight and lets DispatchResultSceneManager.GetList build it. GetList1 builds a
 * six-unit scene itself. The units enter one per time step while the home bounces, and each plays
 * a voice picked from its own row, an emotion and an idle animation. A StagingEnd closes the list.
 * mUnitList keeps the spawned units so the staging loop can address them by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DispatchResultDataStart
{
	List<UnitDispatch> mUnitList = new List<UnitDispatch>();

	public DispatchResultDataStart() { }

    public List<StagingBase> GetList(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{

		// Five weights of 2000 give a sum of 10000, and rand loses 2000 for each entry it misses.
		// For example, rand 4500 misses entries 0 and 1, becomes 500 at entry 2, and picks "0_3".
		int[] sel_list = new int[] { 2000, 2000, 2000, 2000, 2000 };

		int sum = 0;
		for (int i = 0; i < sel_list.Length; i++)
		{
			sum += sel_list[i];
		}

		int rand = UnityEngine.Random.Range(0, sum);
		for (int i = 0; i < sel_list.Length; i++)
		{
			if (rand <= sel_list[i])
			{
                if (i == 0)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "0_1");
                }
                else if (i == 1)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "0_2");
                }
                else if (i == 2)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "0_3");
                }
                else if (i == 3)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "0_4");
                }
                else if (i == 4)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "0_5");
                }
            }
			rand -= sel_list[i];
		}
        return DispatchResultSceneManager.GetList(home, unitParents, sun, "0_1");
	}

	List<StagingBase> GetList1( HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		List<StagingBase> scene = new List<StagingBase>();

		home.Init(1.0f);
		var rect_transform = home.transform as RectTransform;

		sun.Init(new Vector2(890, 462));

		Vector2 anchored_pos = rect_transform.anchoredPosition;
		// Shifts the spawn point right by the home's width. The home stays where it is, because
		// anchored_pos is a struct copy.
		anchored_pos.x += rect_transform.sizeDelta.x;

		int unit_num = 6;
		for (int i = 0; i < unit_num; i++)
		{
			UnitData unit_data = GlobalData.Get().GetUnitData(i, 0);

			UnitData instance_unit_data = new UnitData(unit_data);
			instance_unit_data.walk_speed.Set(100, true);
			instance_unit_data.weight.Set(50, true);

			var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, false);
			unit.SetScaleRate(0.5f);

			mUnitList.Add(unit);
		}

		{
			var staging = new StagingHome();
			// The Bound times 0 to 5 match the appearance time i of each of the six units.
			staging.SetHome(home)
			   .SetData(0.0f, StagingHome.eActionType.Bound)
			   .SetData(1.0f, StagingHome.eActionType.Bound)
			   .SetData(2.0f, StagingHome.eActionType.Bound)
			   .SetData(3.0f, StagingHome.eActionType.Bound)
			   .SetData(4.0f, StagingHome.eActionType.Bound)
			   .SetData(5.0f, StagingHome.eActionType.Bound);
			scene.Add(staging);
		}

		// One row of voice ids per unit, indexed by unit number. A row's length sets how many ids
		// Random.Range can pick from.
		int[][] sel_list_list = new int[][]{
			new int[]{1, 2, 6},
			new int[]{58, 61, 62},
			new int[]{117, 120, 122},
			new int[]{172, 173, 176},
			new int[]{229, 230, 235},
			new int[]{289, 290, 293},
		};

		for (int i = 0; i < unit_num; i++)
		{
			int[] sel_list = sel_list_list[i];

			var staging = new StagingChara();
			// The int Random.Range(17, 20) excludes 20, so the emotion id is 17, 18 or 19. It
			// plays at a random time 1 to 6 after the unit appears.
			staging.SetUnit(mUnitList[i])
				.SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
				.SetData(0.0f + 1.0f * i, StagingChara.eActionType.Voice, (int)(sel_list[UnityEngine.Random.Range(0, sel_list.Length)]))
				.SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, (int)(UnityEngine.Random.Range(17, 20)))
				.SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE));
			scene.Add(staging);
		}
		{
			StagingEnd staging_end = new StagingEnd();
			staging_end.SetData(13.0f);
			scene.Add(staging_end);
		}

		return scene;
	}
}
