/*
 * Builds the timed staging script for the great-success dispatch result. GetList draws a weighted
 * random variant key and hands it to DispatchResultSceneManager.GetList. Each private builder
 * spawns half-scale units at the home's height and returns a list of StagingBase entries: one
 * StagingHome with Bound times, one StagingChara per unit with timed Disp, Animation, Emotion or
 * Voice actions, and a closing StagingEnd. Spawned units are kept in mUnitList, and the builders
 * index it from zero, so each built list expects a fresh instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大成功
/// </summary>
public class DispatchResultDataSuccess
{
	/// <summary>
	/// Units spawned by the builders, in spawn order. Staging entries look them up by index, so a
	/// builder run on an instance that already holds units would attach its staging to the earlier
	/// ones.
	/// </summary>
	private List<UnitDispatch> mUnitList = new List<UnitDispatch>();

	public DispatchResultDataSuccess()
	{
	}

	public List<StagingBase> GetList(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		// Relative weights of the five variant keys "1_1".."1_5", in order: 3000, 2000, 1000,
		// 2000, 2000, which is 30%, 20%, 10%, 20% and 20%.
		int[] hit = new int[]
		{
			3000,
			2000,
			1000,
			2000,
			2000
		};
		// Total weight, 10000 here. It sets the range of the draw, so changing any weight shifts
		// every variant's share.
		int num = 0;
		for (int i = 0; i < hit.Length; i++)
		{
			num += hit[i];
		}
		// Unity's integer Random.Range excludes the max, so num2 falls in 0..9999.
		int num2 = Random.Range(0, num);
		// Walks the buckets, subtracting each weight until the remainder fits. For example, num2 =
		// 3500 fails bucket 0, drops to 500 and picks bucket 1 ("1_2"). Because the test is <=, a
		// remainder equal to a weight still picks that bucket.
		for (int j = 0; j < hit.Length; j++)
		{
			if (num2 <= hit[j])
			{
				if (j == 0)
				{
					return DispatchResultSceneManager.GetList(home, unitParents, sun, "1_1");
				}
				if (j == 1)
				{
					return DispatchResultSceneManager.GetList(home, unitParents, sun, "1_2");
				}
				if (j == 2)
				{
					return DispatchResultSceneManager.GetList(home, unitParents, sun, "1_3");
				}
				if (j == 3)
				{
					return DispatchResultSceneManager.GetList(home, unitParents, sun, "1_4");
				}
				if (j == 4)
				{
					return DispatchResultSceneManager.GetList(home, unitParents, sun, "1_5");
				}
			}
			num2 -= hit[j];
		}
		// Fallback key when the loop picks no bucket.
		return DispatchResultSceneManager.GetList(home, unitParents, sun, "1_1");
	}

	// 1_1
	private List<StagingBase> GetList1(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		// Sends six units in one after another from x = 1150. Each hides 7.5 s after it appears,
		// and the home gets one Bound per hide.
		List<StagingBase> retList = new List<StagingBase>();

		home.Init(1.0f);
		RectTransform tra = home.transform as RectTransform;
		// Every builder in this file places the sun at this same fixed position.
		sun.Init(new Vector2(388f, 452f));
		// Vector2 is a value type, so setting pos.x leaves the home where it is. Units spawn at
		// the home's height but at x = 1150.
		Vector2 pos = tra.anchoredPosition;
		pos.x = 1150.0f;

		int num = 6;

		for(int i = 0; i < num; i++)
		{
			// Table entries 0..5 with second argument 0 form the base six-unit lineup.
			UnitData param = GlobalData.Get().GetUnitData(i, 0);
			UnitData param2 = new UnitData(param);
			// Every spawned unit gets walk speed 100 and weight 50, whatever its table values.
			param2.walk_speed.Set(100.0f, true);
			param2.weight.Set(50.0f, true);
			// The parent is a random element of unitParents, so the array must not be empty.
			var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}

		var stageHome = new StagingHome();
		// The Bound times 7.5..12.5 line up with the six hide times i + 7.5, with one more Bound
		// at 14.
		stageHome.SetHome(home)
			.SetData(7.5f, StagingHome.eActionType.Bound)
			.SetData(8.5f, StagingHome.eActionType.Bound)
			.SetData(9.5f, StagingHome.eActionType.Bound)
			.SetData(10.5f, StagingHome.eActionType.Bound)
			.SetData(11.5f, StagingHome.eActionType.Bound)
			.SetData(12.5f, StagingHome.eActionType.Bound)
			.SetData(14f, StagingHome.eActionType.Bound);
		retList.Add(stageHome);

		for(int i = 0; i < num; i++)
		{
			var stageChara = new StagingChara();
			// Unit i appears and starts animation 1 at i seconds. It shows emotion 17 at a random
			// moment between i + 1 and i + 6 and hides at i + 7.5. For example, unit 2 appears at
			// 2 s and hides at 9.5 s.
			stageChara.SetUnit(mUnitList[i])
				.SetData(1.0f * i, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(1.0f * i, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(1.0f * i + Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, new int[] { 17 })
				.SetData(1.0f * i + 7.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			retList.Add(stageChara);
		}

		var stegeEnd = new StagingEnd();
		// The script ends at 15 s, after the last Bound at 14.
		stegeEnd.SetData(15f);
		retList.Add(stegeEnd);

		return retList;
	}
	// 1_2
	private List<StagingBase> GetList2(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		// Uses the same six-unit lineup as the 1_1 layout, plus a seventh unit that enters from x
		// = 0 and stays shown until 15 s.
		List<StagingBase> retList = new List<StagingBase>();

		home.Init(1.0f);
		RectTransform homeTra = home.transform as RectTransform;
		sun.Init(new Vector2(388f, 452f));
		Vector2 pos = homeTra.anchoredPosition;
		pos.x = 1150.0f;

		int num = 6;

		for (int i = 0; i < num; i++)
		{
			UnitData param = GlobalData.Get().GetUnitData(i, 0);
			UnitData param2 = new UnitData(param);
			param2.walk_speed.Set(100.0f, true);
			param2.weight.Set(50.0f, true);
			var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}
		// seven
		{
			// Table entry 6 with second argument 2 supplies the extra unit.
			var data = GlobalData.Get().GetUnitData(6, 2);
			var data2 = new UnitData(data);
			data2.walk_speed.Set(100.0f, true);
			data2.weight.Set(50.0f, true);
			// The extra unit starts at x = 0 at the home's height and always goes under the first
			// parent.
			var dispatch = UnitDispatch.CreateObjectInit(new Vector2(0f, pos.y), unitParents[0], data2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}

		var stageHome = new StagingHome();
		stageHome.SetHome(home)
			.SetData(7.5f, StagingHome.eActionType.Bound)
			.SetData(8.5f, StagingHome.eActionType.Bound)
			.SetData(9.5f, StagingHome.eActionType.Bound)
			.SetData(10.5f, StagingHome.eActionType.Bound)
			.SetData(11.5f, StagingHome.eActionType.Bound)
			.SetData(12.5f, StagingHome.eActionType.Bound)
			.SetData(14f, StagingHome.eActionType.Bound);
		retList.Add(stageHome);

		for(int i = 0; i < num; i++)
		{
			var stageChara = new StagingChara();
			stageChara.SetUnit(mUnitList[i])
				.SetData(1.0f * i, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(1.0f * i, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(1.0f * i + Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, new int[] { 17 })
				.SetData(1.0f * i + 7.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			retList.Add(stageChara);
		}
		// 7
		{
			var stageChara = new StagingChara();
			// Count - 1 picks the extra unit, since it was added last.
			stageChara.SetUnit(mUnitList[mUnitList.Count - 1])
				.SetData(3.0f, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(3.0f, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(15.0f, StagingChara.eActionType.Disp, new int[] { 0 });
			retList.Add(stageChara);
		}
		var stegeEnd = new StagingEnd();
		stegeEnd.SetData(15f);
		retList.Add(stegeEnd);

		return retList;
	}
	// 1_3
	private List<StagingBase> GetList3(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		List<StagingBase> retList = new List<StagingBase>();

		home.Init(1.0f);
		RectTransform tra = home.transform as RectTransform;
		sun.Init(new Vector2(388f, 452f));
		Vector2 pos = tra.anchoredPosition;
		pos.x = 1150.0f;

		int num = 6;

		for (int i = 0; i < num; i++)
		{
			// Slot 0 takes table entry 6 with second argument 1 in place of entry 0. Slots 1..5
			// stay as in the base lineup, and the timing matches the 1_1 layout.
			if (i == 0)
			{
				UnitData param = GlobalData.Get().GetUnitData(6, 1);
				UnitData param2 = new UnitData(param);
				param2.walk_speed.Set(100.0f, true);
				param2.weight.Set(50.0f, true);
				var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
				dispatch.SetScaleRate(0.5f);
				mUnitList.Add(dispatch);
			}
			else
			{
				UnitData param = GlobalData.Get().GetUnitData(i, 0);
				UnitData param2 = new UnitData(param);
				param2.walk_speed.Set(100.0f, true);
				param2.weight.Set(50.0f, true);
				var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
				dispatch.SetScaleRate(0.5f);
				mUnitList.Add(dispatch);
			}
		}

		var stageHome = new StagingHome();
		stageHome.SetHome(home)
			.SetData(7.5f, StagingHome.eActionType.Bound)
			.SetData(8.5f, StagingHome.eActionType.Bound)
			.SetData(9.5f, StagingHome.eActionType.Bound)
			.SetData(10.5f, StagingHome.eActionType.Bound)
			.SetData(11.5f, StagingHome.eActionType.Bound)
			.SetData(12.5f, StagingHome.eActionType.Bound)
			.SetData(14f, StagingHome.eActionType.Bound);
		retList.Add(stageHome);

		for(int i = 0; i < num; i++)
		{
			var stageChara = new StagingChara();
			stageChara.SetUnit(mUnitList[i])
				.SetData(1.0f * i, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(1.0f * i, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(1.0f * i + Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, new int[] { 17 })
				.SetData(1.0f * i + 7.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			retList.Add(stageChara);
		}

		var stegeEnd = new StagingEnd();
		stegeEnd.SetData(15f);
		retList.Add(stegeEnd);

		return retList;

	}
	// 1_4
	private List<StagingBase> GetList4(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		List<StagingBase> retList = new List<StagingBase>();

		home.Init(1.0f);
		RectTransform tra = home.transform as RectTransform;
		sun.Init(new Vector2(388f, 452f));
		Vector2 pos = tra.anchoredPosition;
		pos.x = 1150.0f;

		// Seven units: the base six plus table entry 7 (second argument 1) in slot 6, sent in the
		// same way from x = 1150.
		int num = 6 + 1;

		for(int i = 0; i < num; i++)
		{
			if (i < 6)
			{
				UnitData param = GlobalData.Get().GetUnitData(i, 0);
				UnitData param2 = new UnitData(param);
				param2.walk_speed.Set(100.0f, true);
				param2.weight.Set(50.0f, true);
				var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
				dispatch.SetScaleRate(0.5f);
				mUnitList.Add(dispatch);
			}
			else
			{
				UnitData param = GlobalData.Get().GetUnitData(7, 1);
				UnitData param2 = new UnitData(param);
				param2.walk_speed.Set(100.0f, true);
				param2.weight.Set(50.0f, true);
				var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
				dispatch.SetScaleRate(0.5f);
				mUnitList.Add(dispatch);
			}
		}
		var stageHome = new StagingHome();
		// Seven Bound times, 7.5..13.5, match the seven hide times i + 7.5. For example, the
		// seventh unit appears at 6 s and hides at 13.5 s.
		stageHome.SetHome(home)
			.SetData(7.5f, StagingHome.eActionType.Bound)
			.SetData(8.5f, StagingHome.eActionType.Bound)
			.SetData(9.5f, StagingHome.eActionType.Bound)
			.SetData(10.5f, StagingHome.eActionType.Bound)
			.SetData(11.5f, StagingHome.eActionType.Bound)
			.SetData(12.5f, StagingHome.eActionType.Bound)
			.SetData(13.5f, StagingHome.eActionType.Bound);
		retList.Add(stageHome);

		for(int i = 0; i < num; i++)
		{
			var stageChara = new StagingChara();
			// Here the emotion window widens to i + 1 .. i + 7.
			stageChara.SetUnit(mUnitList[i])
				.SetData(1.0f * i, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(1.0f * i, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(1.0f * i + Random.Range(1.0f, 7.0f), StagingChara.eActionType.Emotion, new int[] { 17 })
				.SetData(1.0f * i + 7.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			retList.Add(stageChara);
		}

		var stegeEnd = new StagingEnd();
		stegeEnd.SetData(15f);
		retList.Add(stegeEnd);

		return retList;
	}
	// 1_5
	private List<StagingBase> GetList5(HomeDispatch home, Transform[] unitParents, SunDispatch sun)
	{
		List<StagingBase> retList = new List<StagingBase>();

		home.Init(1.0f);
		RectTransform homeTra = home.transform as RectTransform;
		sun.Init(new Vector2(388f, 452f));
		Vector2 pos = homeTra.anchoredPosition;
		pos.x = 1150.0f;

		int num = 6;

		for(int i = 0; i < num; i++)
		{
			UnitData param = GlobalData.Get().GetUnitData(i, 0);
			UnitData param2 = new UnitData(param);
			param2.walk_speed.Set(100.0f, true);
			param2.weight.Set(50.0f, true);
			var dispatch = UnitDispatch.CreateObjectInit(pos, unitParents[Random.Range(0, unitParents.Length)], param2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}
		// seven
		{
			// Three extra units from table entries 7, 9 and 1 (second argument 2) join at x = 0.
			// They land at indexes 6, 7 and 8, which the staging below reads directly.
			var data = GlobalData.Get().GetUnitData(7, 2);
			var data2 = new UnitData(data);
			data2.walk_speed.Set(100.0f, true);
			data2.weight.Set(50.0f, true);
			var dispatch = UnitDispatch.CreateObjectInit(new Vector2(0f, pos.y), unitParents[0], data2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}
		{
			var data = GlobalData.Get().GetUnitData(9, 2);
			var data2 = new UnitData(data);
			data2.walk_speed.Set(100.0f, true);
			data2.weight.Set(50.0f, true);
			var dispatch = UnitDispatch.CreateObjectInit(new Vector2(0f, pos.y), unitParents[0], data2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}
		{
			var data = GlobalData.Get().GetUnitData(1, 2);
			var data2 = new UnitData(data);
			data2.walk_speed.Set(100.0f, true);
			data2.weight.Set(50.0f, true);
			var dispatch = UnitDispatch.CreateObjectInit(new Vector2(0f, pos.y), unitParents[0], data2, true);
			dispatch.SetScaleRate(0.5f);
			mUnitList.Add(dispatch);
		}

		var stageHome = new StagingHome();
		// Bounds start at 8.5 here, the first hide time in this layout.
		stageHome.SetHome(home)
			.SetData(8.5f, StagingHome.eActionType.Bound)
			.SetData(9.5f, StagingHome.eActionType.Bound)
			.SetData(10.5f, StagingHome.eActionType.Bound)
			.SetData(11.5f, StagingHome.eActionType.Bound)
			.SetData(12.5f, StagingHome.eActionType.Bound)
			.SetData(14f, StagingHome.eActionType.Bound);
		retList.Add(stageHome);

		for(int i = 0; i < num; i++)
		{
			var stageChara = new StagingChara();
			stageChara
				.SetUnit(mUnitList[i])
				.SetData(1.0f * i, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(1.0f * i, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(1.0f * i + Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, new int[] { 17 });

			// Units 0..2 play animations 2, 3 and 1 half a second apart, starting at 6.5, 7.5 and
			// 8.5. Each hides one second after its last animation, at 8.5, 9.5 and 10.5.
			if (i == 0)
			{
				stageChara
					.SetData(6.5f, StagingChara.eActionType.Animation, new int[] { 2 })
					.SetData(7.0f, StagingChara.eActionType.Animation, new int[] { 3 })
					.SetData(7.5f, StagingChara.eActionType.Animation, new int[] { 1 })
					.SetData(8.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			}
			else if (i == 1)
			{
				stageChara
					.SetData(7.5f, StagingChara.eActionType.Animation, new int[] { 2 })
					.SetData(8.0f, StagingChara.eActionType.Animation, new int[] { 3 })
					.SetData(8.5f, StagingChara.eActionType.Animation, new int[] { 1 })
					.SetData(9.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			}
			else if (i == 2)
			{
				stageChara
					.SetData(8.5f, StagingChara.eActionType.Animation, new int[] { 2 })
					.SetData(9.0f, StagingChara.eActionType.Animation, new int[] { 3 })
					.SetData(9.5f, StagingChara.eActionType.Animation, new int[] { 1 })
					.SetData(10.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			}
			else
			{
				// Units 3..5 keep the base hide time i + 7.5, which is 10.5, 11.5 and 12.5.
				stageChara.SetData(1.0f * i + 7.5f, StagingChara.eActionType.Disp, new int[] { 0 });
			}
			retList.Add(stageChara);
		}

		{
			var stageChara = new StagingChara();
			// Extra units 6, 7 and 8 appear at 3.0, 4.2 and 4.6, each with its own voice cue. They
			// switch to animations 2 and 6 at 6.7/7.0, 7.7/8.0 and 8.7/9.0, so each starts
			// animation 2 0.2 s after units 0, 1 and 2 do.
			stageChara.SetUnit(mUnitList[6])
				.SetData(3.0f, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(3.0f, StagingChara.eActionType.Voice, new int[] { 567 })
				.SetData(3.0f, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(6.7f, StagingChara.eActionType.Animation, new int[] { 2 })
				.SetData(7.0f, StagingChara.eActionType.Animation, new int[] { 6 });
			retList.Add(stageChara);
		}
		{
			var stageChara = new StagingChara();
			stageChara.SetUnit(mUnitList[7])
				.SetData(4.2f, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(4.2f, StagingChara.eActionType.Voice, new int[] { 518 })
				.SetData(4.2f, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(7.7f, StagingChara.eActionType.Animation, new int[] { 2 })
				.SetData(8.0f, StagingChara.eActionType.Animation, new int[] { 6 });
			retList.Add(stageChara);
		}
		{
			var stageChara = new StagingChara();
			stageChara.SetUnit(mUnitList[8])
				.SetData(4.6f, StagingChara.eActionType.Disp, new int[] { 1 })
				.SetData(4.6f, StagingChara.eActionType.Voice, new int[] { 477 })
				.SetData(4.6f, StagingChara.eActionType.Animation, new int[] { 1 })
				.SetData(8.7f, StagingChara.eActionType.Animation, new int[] { 2 })
				.SetData(9.0f, StagingChara.eActionType.Animation, new int[] { 6 });
			retList.Add(stageChara);
		}

		var stegeEnd = new StagingEnd();
		stegeEnd.SetData(15f);
		retList.Add(stegeEnd);

		return retList;
	}
}
