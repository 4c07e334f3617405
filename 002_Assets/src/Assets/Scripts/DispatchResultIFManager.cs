/*
 * Builds the staging list for a failed dispatch result. GetList draws one of six scene keys by
 * weight and delegates the build to DispatchResultSceneManager.GetList; only the fifth key also
 * gets the Animator. GetList1 to GetList5 build scenes themselves. Each one initializes the home
 * and sun and spawns the six units from GetUnitData(i, 0) at x 1150, sometimes with extras. Each
 * then queues StagingChara, StagingHome, StagingSun or StagingCannon entries keyed by time and
 * closes with a StagingEnd. Spawned units are appended to mUnitList, and the staging code relies
 * on their indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DispatchResultDataFailure
{
    /// <summary>
    /// Filled in creation order. Indices 0 to 5 hold the GetUnitData(i, 0) units, and later indices
    /// hold each method's extras, which the staging blocks reach by fixed index or by Count - 1.
    /// None of the builds clears the list, so each relies on it being empty when it starts.
    /// </summary>
    List<UnitDispatch> mUnitList = new List<UnitDispatch>();

    public DispatchResultDataFailure() { }

    public List<StagingBase> GetList( HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator )
    {

        // The weights sum to 10000, and rand runs from 0 to 9999, losing each missed weight in
        // turn. For example, rand 7500 passes 3000 and 2000 and reaches 2500 at entry 2. That is
        // over 2000, so it drops to 500 and picks entry 3, "3_4".
        int[] sel_list = new int[] { 3000, 2000, 2000, 1000, 1000, 1000 };

        int sum = 0;
        for (int i = 0; i < sel_list.Length; i++)
        {
            sum += sel_list[i];
        }

        int rand = UnityEngine.Random.Range(0, sum);
        for (int i = 0; i < sel_list.Length; i++)
        {
            if(rand <= sel_list[i]){
                if(i == 0){
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "3_1");
                }else if(i == 1){
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "3_2");
                }else if (i == 2)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "3_3");
                }else if (i == 3)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "3_4");
                }else if (i == 4)
                {
                    // Only this key goes through the GetList overload that also takes the
                    // Animator.
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, animator, "3_5");
 }                else if (i == 5)
                {
                    return DispatchResultSceneManager.GetList(home, unitParents, sun, "3_6");
                }
            }
            rand -= sel_list[i];
        }
        // Fallback only. Any draw that reaches the last entry has at most 999 left, which is
        // within its weight of 1000, so the loop returns first.
        return DispatchResultSceneManager.GetList(home, unitParents, sun, "3_1");
    }

    /// <summary>
    /// Scene where the six units walk in and a seventh unit from GetUnitData(6, 2), spawned at x 0
    /// instead of 1150, paces in short steps and then settles. The scene ends at 15.0.
    /// </summary>
    List<StagingBase> GetList1( HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator )
    {
        List<StagingBase> scene = new List<StagingBase>();

        home.Init(1.0f);
        var rect_transform = home.transform as RectTransform;

        sun.Init(new Vector2(388, 452));

        Vector2 anchored_pos = rect_transform.anchoredPosition;
        // Fixed spawn x. Since Vector2 is a struct, the home keeps its own position.
        anchored_pos.x = 1150;

        int unit_num = 6;
        for(int i = 0;i < unit_num;i++){
            UnitData unit_data = GlobalData.Get().GetUnitData(i, 0);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            // The int Random.Range excludes its max, so the parent index is 0 to Length - 1. An
            // empty unitParents leaves no valid index.
            var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }

        {
            UnitData unit_data = GlobalData.Get().GetUnitData(6, 2);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            // The extra unit keeps the row's y but starts at x 0, and it always goes under the
            // first parent. It ends up at index 6 in mUnitList.
            var unit = UnitDispatch.CreateObjectInit(new Vector2(0, anchored_pos.y), unitParents[0], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }

        // Covers only the first six units. Unit i appears and idles at time i, shows emotion 17 at
        // i plus 1 to 6, and plays SUCCESS at i + 7, so unit 5 reaches SUCCESS at 12.0.
        for (int i = 0; i < unit_num; i++)
        {
            var staging = new StagingChara();
            staging.SetUnit(mUnitList[i])
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, (int)(17))
                .SetData(0.0f + 1.0f * i + 7.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS));
            scene.Add(staging);
        }
        {
            var staging = new StagingChara();
            // Count - 1 is the extra unit at index 6. It appears at 3.0 and alternates MOVE and
            // STOP every 0.5 from 6.5 to 12.0. It switches to COMPLETE_IDLE at 13.0, before the
            // end at 15.0.
            staging.SetUnit(mUnitList[mUnitList.Count - 1])
                .SetData(3.0f, StagingChara.eActionType.Disp, (int)(1))
                .SetData(3.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(3.0f + 3.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 4.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 4.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 5.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 5.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 6.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 6.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 7.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 7.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 8.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 8.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 9.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 10.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_COMPLETE_IDLE));
            scene.Add(staging);
        }

        {
            StagingEnd staging_end = new StagingEnd();
            staging_end.SetData(15.0f);
            scene.Add(staging_end);
        }

        return scene;
    }

    /// <summary>
    /// Seven units walk in. The six from GetUnitData(i, 0) get emotion 18, a Reverse step and the
    /// FAILURE animation, while the seventh, from GetUnitData(130, 1), plays STOP. An extra from
    /// GetUnitData(6, 2) appears at 7.0 with a voice and is hidden at 10.0.
    /// </summary>
    List<StagingBase> GetList2(HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator)
    {
        List<StagingBase> scene = new List<StagingBase>();

        home.Init(1.0f);
        var rect_transform = home.transform as RectTransform;

        sun.Init(new Vector2(388, 452));

        Vector2 anchored_pos = rect_transform.anchoredPosition;
        anchored_pos.x = 1150;

        int unit_num = 7;
        for (int i = 0; i < unit_num; i++)
        {
            UnitDispatch unit;

            if (i < 6)
            {
                UnitData unit_data = GlobalData.Get().GetUnitData(i, 0);

                UnitData instance_unit_data = new UnitData(unit_data);
                instance_unit_data.walk_speed.Set(100, true);
                instance_unit_data.weight.Set(50, true);

                unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
                unit.SetScaleRate(0.5f);
            }
            else
            {
                UnitData unit_data = GlobalData.Get().GetUnitData(130, 1);

                UnitData instance_unit_data = new UnitData(unit_data);
                instance_unit_data.walk_speed.Set(100, true);
                instance_unit_data.weight.Set(50, true);
                instance_unit_data.attack_speed.Set(999999, true);
                instance_unit_data.attack_anime_speed = 999999;

                unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
                unit.SetScaleRate(0.5f);
            }

            mUnitList.Add(unit);
        }

        {
            UnitData unit_data = GlobalData.Get().GetUnitData(6, 2);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            // Unlike the extras in the other builds, this one spawns at the same x 1150 as the
            // rest, with the last argument false. It sits at index 7, which the block below reads
            // through Count - 1.
            var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[0], instance_unit_data, false);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }

        // All seven loop units appear at time i, but they switch to COMPLETE_IDLE together at 7.0
        // whatever their entry time.
        for (int i = 0; i < unit_num; i++)
        {
            var staging = new StagingChara();
            staging.SetUnit(mUnitList[i])
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(7.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_COMPLETE_IDLE));

            if (i < 6)
            {

                // Only units 0 to 3 get an early emotion. Its window runs from i + 1 up to i + (6
                // - i) = 6; for example, unit 3 draws from 4.0 to 6.0. So every early emotion
                // lands before the shared step at 7.0.
                if (i < 4)
                {
                    staging.SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 6.0f - i * 1.0f), StagingChara.eActionType.Emotion, (int)(17));
                }
                staging.SetData(7.0f, StagingChara.eActionType.Emotion, (int)(18))
                .SetData(9.0f, StagingChara.eActionType.Reverse)
                .SetData(10.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_FAILURE));
            }else{
                // The seventh unit (i == 6) skips the emotion, Reverse and FAILURE steps. Instead
                // it plays STOP at 10.0, the same time the six play FAILURE.
                staging.SetData(10.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP));
            }

            scene.Add(staging);
        }
        {
            var staging = new StagingChara();
            // The extra unit appears and plays voice 531 at 7.0, idles, and goes to COMPLETE_IDLE
            // at 7.5. It is hidden at 10.0, and the StagingEnd follows at 12.0.
            staging.SetUnit(mUnitList[mUnitList.Count - 1])
                .SetData(7.0f, StagingChara.eActionType.Disp, (int)(1))
                .SetData(7.0f, StagingChara.eActionType.Voice, 531)
                .SetData(7.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(7.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_COMPLETE_IDLE))
                .SetData(10.0f, StagingChara.eActionType.Disp, (int)(0));

            scene.Add(staging);
        }

        {
            StagingEnd staging_end = new StagingEnd();
            staging_end.SetData(12.0f);
            scene.Add(staging_end);
        }

        return scene;
    }

    /// <summary>
    /// Six units walk in and play SUCCESS one after another. Meanwhile three extras from
    /// GetUnitData(7, 2), (9, 2) and (1, 2) appear from x 0 at staggered times, each with its own
    /// voice id, and each moves in two short steps.
    /// </summary>
    List<StagingBase> GetList3(HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator)
    {
        List<StagingBase> scene = new List<StagingBase>();

        home.Init(1.0f);
        var rect_transform = home.transform as RectTransform;

        sun.Init(new Vector2(388, 452));

        Vector2 anchored_pos = rect_transform.anchoredPosition;
        anchored_pos.x = 1150;

        int unit_num = 6;
        for (int i = 0; i < unit_num; i++)
        {
            UnitData unit_data = GlobalData.Get().GetUnitData(i, 0);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }

        {
            // The three extra blocks differ only in the GetUnitData id. They land at indices 6, 7
            // and 8, which the staging blocks below use directly.
            var unit_data = GlobalData.Get().GetUnitData(7, 2);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            var unit = UnitDispatch.CreateObjectInit(new Vector2(0, anchored_pos.y), unitParents[0], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }
        {
            var unit_data = GlobalData.Get().GetUnitData(9, 2);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            var unit = UnitDispatch.CreateObjectInit(new Vector2(0, anchored_pos.y), unitParents[0], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }
        {
            var unit_data = GlobalData.Get().GetUnitData(1, 2);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            var unit = UnitDispatch.CreateObjectInit(new Vector2(0, anchored_pos.y), unitParents[0], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }

        // The SUCCESS time is i + 7 - 0.1i = 7 + 0.9i. That gives 7.0, 7.9, 8.8, 9.7, 10.6 and
        // 11.5 for units 0 to 5.
        for (int i = 0; i < unit_num; i++)
        {
            var staging = new StagingChara();
            staging.SetUnit(mUnitList[i])
            .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
            .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
            .SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, (int)(17))
                .SetData(0.0f + 1.0f * i + 7.0f - 0.1f * (float)i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS));
            scene.Add(staging);
        }
        {
            var staging = new StagingChara();
            // Each extra moves twice for 0.5. Their STOP times equal the six SUCCESS times above:
            // 7.0 and 9.7 for unit 6, 7.9 and 10.6 for unit 7, and 8.8 and 11.5 for unit 8.
            staging.SetUnit(mUnitList[6])
                .SetData(3.0f, StagingChara.eActionType.Disp, (int)(1))
                .SetData(3.0f, StagingChara.eActionType.Voice, 567)
                .SetData(3.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(3.0f + 3.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 4.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 6.2f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(3.0f + 6.7f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(3.0f + 10.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_COMPLETE_IDLE));
            scene.Add(staging);
        }
        {
            var staging = new StagingChara();
            staging.SetUnit(mUnitList[7])
                .SetData(4.2f, StagingChara.eActionType.Disp, (int)(1))
                .SetData(4.2f, StagingChara.eActionType.Voice, 518)
                .SetData(4.2f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(4.2f + 3.2f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(4.2f + 3.7f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(4.2f + 5.9f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(4.2f + 6.4f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(4.2f + 8.8f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_COMPLETE_IDLE));
            scene.Add(staging);
        }
        {
            var staging = new StagingChara();
            // Unit 8's last step is written as 13.0 directly. Units 6 and 7 reach the same time as
            // 3.0 + 10.0 and 4.2 + 8.8, so all three reach COMPLETE_IDLE together before the end
            // at 14.5.
            staging.SetUnit(mUnitList[8])
                .SetData(4.6f, StagingChara.eActionType.Disp, (int)(1))
                .SetData(4.6f, StagingChara.eActionType.Voice, 477)
                .SetData(4.6f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(4.6f + 3.7f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(4.6f + 4.2f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(4.6f + 6.4f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_MOVE))
                .SetData(4.6f + 6.9f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_STOP))
                .SetData(13.0f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_COMPLETE_IDLE));
            scene.Add(staging);
        }

        {
            StagingEnd staging_end = new StagingEnd();
            staging_end.SetData(14.5f);
            scene.Add(staging_end);
        }

        return scene;
    }

    /// <summary>
    /// Six units walk in while the sun falls at 7.0, rolls at 7.5 and waits at 11.5, and the units
    /// play SUCCESS in a quick cascade. No StagingHome entry is queued in this build.
    /// </summary>
    List<StagingBase> GetList4(HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator)
    {
        List<StagingBase> scene = new List<StagingBase>();

        home.Init(1.0f);
        var rect_transform = home.transform as RectTransform;

        sun.Init(new Vector2(388, 452));

        Vector2 anchored_pos = rect_transform.anchoredPosition;
        anchored_pos.x = 1150;

        int unit_num = 6;
        for (int i = 0; i < unit_num; i++)
        {
            UnitData unit_data = GlobalData.Get().GetUnitData(i, 0);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            instance_unit_data.weight.Set(50, true);

            var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }


        {
            // The last sun step, Wait at 11.5, has the same time as the StagingEnd below.
            var staging = new StagingSun();
            staging.SetSun(sun).SetData(7.0f, StagingSun.eActionType.Fall)
                .SetData(7.5f, StagingSun.eActionType.Roll)
                .SetData(11.5f, StagingSun.eActionType.Wait);
            scene.Add(staging);
        }
        // The emotion window here is i + 1 to i + 5, one step narrower than in the other builds.
        for (int i = 0; i < unit_num; i++)
        {
            var staging = new StagingChara();
            staging.SetUnit(mUnitList[i])
            .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
            .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
                .SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 5.0f), StagingChara.eActionType.Emotion, (int)(17));
            // Unit 0 plays SUCCESS at 7.2, just after the Fall at 7.0. The others follow at 7.5 +
            // 0.25i, which gives 7.75, 8.0, 8.25, 8.5 and 8.75.
            if (i == 0)
            {
                staging.SetData(7.0f + 0.2f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS));
            }
            else
            {
                staging.SetData(0.0f + 0.25f * i + 7.0f + 0.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS));
            }
            scene.Add(staging);
        }


        {
            StagingEnd staging_end = new StagingEnd();
            staging_end.SetData(11.5f);
            scene.Add(staging_end);
        }

        return scene;
    }

    /// <summary>
    /// Six units walk in and are hidden one per bounce of the home. A StagingCannon entry using the
    /// passed Animator is set at 13.5, and all six units reappear with SUCCESS at 16.5, before the
    /// end at 19.5.
    /// </summary>
    List<StagingBase> GetList5(HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator)
    {
        List<StagingBase> scene = new List<StagingBase>();

        home.Init(1.0f);
        var rect_transform = home.transform as RectTransform;

        sun.Init(new Vector2(388, 452));

        Vector2 anchored_pos = rect_transform.anchoredPosition;
        anchored_pos.x = 1150;

        int unit_num = 6;
        for (int i = 0; i < unit_num; i++)
        {
            UnitData unit_data = GlobalData.Get().GetUnitData(i, 0);

            UnitData instance_unit_data = new UnitData(unit_data);
            instance_unit_data.walk_speed.Set(100, true);
            // Unit 0 gets weight 70. Unit i gets 50 * (i * 2) = 100i, which gives 100, 200, 300,
            // 400 and 500 for units 1 to 5.
            if (i == 0)
            {
                instance_unit_data.weight.Set(70, true);
            }else{
                instance_unit_data.weight.Set(50 * (i * 2), true);
            }

            var unit = UnitDispatch.CreateObjectInit(anchored_pos, unitParents[UnityEngine.Random.Range(0, unitParents.Length)], instance_unit_data, true);
            unit.SetScaleRate(0.5f);

            mUnitList.Add(unit);
        }

        {
            var staging = new StagingHome();
            // The six Bound times, 7.5 to 12.5, match the hide times i + 7.5 of units 0 to 5.
            staging.SetHome(home)
               .SetData(7.5f, StagingHome.eActionType.Bound)
               .SetData(8.5f, StagingHome.eActionType.Bound)
               .SetData(9.5f, StagingHome.eActionType.Bound)
               .SetData(10.5f, StagingHome.eActionType.Bound)
               .SetData(11.5f, StagingHome.eActionType.Bound)
               .SetData(12.5f, StagingHome.eActionType.Bound);

            scene.Add(staging);
        }
        for (int i = 0; i < unit_num; i++)
        {
            var staging = new StagingChara();
            staging.SetUnit(mUnitList[i])
            .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Disp, (int)(1))
                .SetData(0.0f + 1.0f * i, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_IDLE))
            .SetData(0.0f + 1.0f * i + (float)UnityEngine.Random.Range(1.0f, 6.0f), StagingChara.eActionType.Emotion, (int)(17))
                .SetData(0.0f + 1.0f * i + 7.5f, StagingChara.eActionType.Disp, (int)(0));
            // Every unit has been hidden since i + 7.5. Each is shown again at 16.5 and starts
            // SUCCESS at the same time.
            staging.SetData(16.5f, StagingChara.eActionType.Disp, (int)(1))
                .SetData( 16.5f, StagingChara.eActionType.Animation, (int)(StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS));
            scene.Add(staging);
        }

        {
            // The passed Animator goes into this entry. Its time, 13.5, falls between the last
            // hide at 12.5 and the reappearance at 16.5.
            var staging = new StagingCannon();
            staging.SetAnimator(animator)
            .SetData(13.5f);
            scene.Add(staging);
        }

        {
            StagingEnd staging_end = new StagingEnd();
            staging_end.SetData(19.5f);
            scene.Add(staging_end);
        }

        return scene;
    }
}
