using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
	// The Battle scene is not in this code: an empty one, with the unit manager and the effect panel it would hold.
	static GameRun BattleScene()
	{
		var run = new GameRun().ThroughTitle();
		run.Host.Command("scene Battle", Console.Out);
		new GameObject("UnitManager").AddComponent<UnitManager>();
		GlobalData.Get().effectPanel = new GameObject("EffectPanel").transform;
		return run;
	}

	static UnitBase Unit(int id, int kind, float x)
	{
		var data = new UnitData();
		data.setData(id, kind, 1);
		var unit = UnitBase.createObject(new Vector2(x, 0), GlobalData.Get().uManager.transform, data, 100 * kind + id, 0);
		unit.setState(UnitBase.STATE_WALK);
		return unit;
	}

	[Fact]
	public void ASortiedAllyAndAnEnemyWalkUpFightAndTheEnemyDiesAndIsDestroyed()
	{
		using var run = BattleScene();
		var g = GlobalData.Get();
		g.GetUnitData(0, 0).setData(0, 0, 10);		// attack 50 + 3 × 9, hp 500 + 20 × 9
		g.uManager.ally_counter++;
		g.uManager.addUnitAlly(0, 0, 1);
		var ally = g.uManager.GetComponentInChildren<UnitBase>();
		var enemy = Unit(0, 2, 400);
		float cost = g.battle_cost_point.Get();

		Assert.True(run.Until(() => enemy.hp < 500f, 60));
		Assert.Equal(500f - 77f, enemy.hp);			// type rate 1.0 (attack type 1, move type 1), no boss
		Assert.True(ally.transform.localPosition.x > 0f && enemy.transform.localPosition.x < 400f);
		Assert.True(run.Until(() => enemy == null, 60));
		Assert.True(ally != null);
		Assert.Equal(1, g.dead_enemy_count);
		Assert.Equal(cost + 10f, g.battle_cost_point.Get());
		Assert.Equal(1, g.uManager.ally_counter);
		Assert.True(run.Until(() => ally.state == UnitBase.STATE_WALK, 5));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DamageFollowsTypeRateAndBossScalingAndAGhostBossIsNeitherHitNorHitting()
	{
		using var run = BattleScene();
		Assert.Equal((1f, 1.2f, 0.8f, 0f), (UnitManager.GetAttackDamageRate(1, 1), UnitManager.GetAttackDamageRate(1, 2),
			UnitManager.GetAttackDamageRate(2, 1), UnitManager.GetAttackDamageRate(2, 2)));
		var ally = Unit(0, 0, -600);				// attack type 1, ability: +1.2 % against a boss
		var walker = Unit(0, 2, 1000);
		var boss = Unit(1, 2, 1000);
		var floater = Unit(2, 2, 1000);				// attack type 2, move type 2
		var ghost = Unit(3, 2, -450);

		walker.Damage(ally, 1f);
		Assert.Equal(450f, walker.hp);
		floater.Damage(ally, 1f);
		Assert.Equal(440f, floater.hp);
		var effect = GlobalData.Get().effectPanel.GetChild(GlobalData.Get().effectPanel.childCount - 1);
		Assert.Equal(new Vector3(-0.55f / 0.75f, 0.55f / 0.75f, 0.55f / 0.75f), effect.localScale);	// old effects scaled to the new unit size, turned for an enemy
		ally.Damage(floater, 1f);
		Assert.Equal(460f, ally.hp);
		boss.Damage(ally, 1f);
		Assert.Equal(500f - 50f * 1.012f, boss.hp, 3);
		ghost.Damage(ally, 1f);
		Assert.Equal(500f, ghost.hp);

		// the ghost walks past the ally in its range, neither attacks, and it is destroyed past the left edge
		bool fought = false;
		Assert.True(run.Until(() => { fought |= ally.state != UnitBase.STATE_WALK || ghost && ghost.state != UnitBase.STATE_WALK; return ghost == null; }, 40));
		Assert.False(fought);
		Assert.Equal(460f, ally.hp);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StaminaHealsOnePointAnIntervalShowsTheNextAndStopsAtTheMax()
	{
		using var run = new GameRun().ThroughTitle();
		var g = GlobalData.Get();
		var point = new GameObject("TextStageCostPoint").AddComponent<Text>();
		var next = new GameObject("TextStageCostPointHealTime").AddComponent<Text>();
		g.stage_cost_point = 10;
		g.stage_cost_point_time = g.NowDateTime.AddSeconds(-240);	// the game's time is real time: one interval (3 min) and a minute ago
		run.Wait(0.1f);
		Assert.Equal(11, g.stage_cost_point);
		Assert.Equal("11/30", point.text);
		Assert.Matches("^次の回復まで0(2:00|1:59)$", next.text);

		g.stage_cost_point_time = g.NowDateTime.AddSeconds(-180 * 100);
		run.Wait(0.1f);
		Assert.Equal(30, g.stage_cost_point);
		Assert.Equal("30/30", point.text);
		Assert.False(next.enabled);
	}

	[Fact]
	public void TimeSpentWithTheGameClosedCounts()
	{
		// closed at 11:51 with 25 points (the server's last heal time), started again at 12:00 (the server's now): 3 intervals
		var data = GameRun.CopyServerData();
		var own = Path.Combine(data, "user", "own.json");
		File.WriteAllText(own, File.ReadAllText(own).Replace("\"stage_cost_point\":30", "\"stage_cost_point\":25")
			.Replace("\"last_heal_time\":\"2018-06-01 12:00:00\"", "\"last_heal_time\":\"2018-06-01 11:51:00\""));
		using var run = new GameRun(serverData: data).ThroughTitle();
		Assert.Equal(28, GlobalData.Get().stage_cost_point);
	}
}
