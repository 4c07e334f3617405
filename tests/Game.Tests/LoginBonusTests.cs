using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginBonusTests
{
	static LoginBonusCell[] Cells() => GameHost.Find("LoginBonusScene/listView").GetComponentsInChildren<LoginBonusCell>(true);

	static string Scene() => SceneManager.GetActiveScene().name;

	static object Field(object o, string name) => o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

	/// <summary>A tap on the view shows the bonus (its label, its item category) in ModalBonusGet, whose close reaches the map.</summary>
	static void TapShowsTheBonusThenTheMap(GameRun run, string view, string label, int category)
	{
		Assert.True(run.Tap(view));
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalBonusGet", 2));
		Assert.Contains("ModalBonusGet/bonusLabel \"" + label + "\"", run.Screen());
		Assert.Equal(category, Field(GameHost.Find("ModalCanvas/ModalBonusGet").GetComponent<ModalBonusGet>(), "category"));
		Assert.True(run.Tap("ModalCanvas/ModalBonusGet/tapClose"));
		Assert.True(run.Until(() => Scene() == "Map", 5));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheTitleSendsThePlayerToTheLoginBonusWhichStampsTodayAndShowsTodaysBonus()
	{
		var data = GameRun.CopyServerData();
		File.WriteAllText(Path.Combine(data, "login", "bonus_to_box.json"), "{\"loginbonus\":{\"lap\":1,\"day\":4},\"next_logbo\":\"2018-06-02 04:00:00\"}");
		using var run = new GameRun(serverData: data).ThroughTitle();
		Assert.Equal("LoginBonus", Scene());
		run.Wait(0.5f);
		var cells = Cells();
		Assert.Equal(7, cells.Length);
		Assert.Equal(Enumerable.Range(1, 7).Select(d => d + "日目"), cells.Select(c => c.numText.text));
		Assert.Equal(new[] { "×500", "×5", "×500", "×5", "×500", "×5", "×500" }, cells.Select(c => c.valueText.text));
		Assert.Equal(new[] { true, true, true, false, false, false, false }, cells.Select(c => c.stamp.activeSelf));
		Assert.Equal(4, GlobalData.Get().login_bonus_date_id);
		Assert.Equal("4", PlayerPrefs.GetString("login_bonus_date_id"));
		run.Wait(3);
		Assert.True(cells[3].stamp.activeSelf);
		Assert.False(cells[4].stamp.activeSelf);

		// day 4 of lap 1: 5 free store coins (the item's sprite is a blank atlas's, so the item is read from the modal)
		TapShowsTheBonusThenTheMap(run, "LoginBonusScene/listView", "×5", 3002);
	}

	[Fact]
	public void TheLastDayMovesToTheNextLapFromDayOneButNotPastTheLastLapAndTheModalGoesOnToTheSpecialBonus()
	{
		using var run = new GameRun().ThroughTitle();
		var g = GlobalData.Get();
		g.login_bonus_lap = 0;
		g.login_bonus_date_id = 6;
		run.Host.Command("scene LoginBonus", System.Console.Out);
		run.Wait(2);
		Assert.Equal((1, 0), (g.login_bonus_lap, g.login_bonus_date_id));
		Assert.Equal("1", PlayerPrefs.GetString("login_bonus_lap"));
		// the bonus shown is still today's: lap 1, day 7
		run.Tap("LoginBonusScene/listView");
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalBonusGet", 2));
		Assert.Contains("ModalBonusGet/bonusLabel \"×500\"", run.Screen());
		// with a special login bonus the modal goes on to its scene
		g.SpecialLoginBonusFlag = true;
		run.Tap("ModalCanvas/ModalBonusGet/tapClose");
		Assert.True(run.Until(() => Scene() == "SpecialLoginBonus", 5));

		g.login_bonus_lap = 3;
		g.login_bonus_date_id = 6;
		run.Host.Command("scene LoginBonus", System.Console.Out);
		run.Wait(2);
		Assert.Equal((3, 0), (g.login_bonus_lap, g.login_bonus_date_id));
		Assert.Equal("3", PlayerPrefs.GetString("login_bonus_lap"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AfterTheDailyBonusTheSpecialLoginBonusStampsItsStepsShowsTodaysRewardAndGoesOnToTheMap()
	{
		var data = GameRun.CopyServerData();
		File.WriteAllText(Path.Combine(data, "login", "bonus_to_box.json"), "{\"loginbonus\":{\"lap\":1,\"day\":4},\"sp_loginbonus\":[{\"logbo_id\":1,\"max_step\":4,\"step\":2}],\"next_logbo\":\"2018-06-02 04:00:00\"}");
		var master = Path.Combine(data, "master", "SpLoginBonusData.json");
		File.WriteAllText(master, File.ReadAllText(master).Replace("\"item_category\":4000,\"amount\":5", "\"item_category\":100003,\"amount\":1"));
		using var run = new GameRun(serverData: data).ThroughTitle();
		run.Wait(0.5f);
		Assert.True(run.Tap("LoginBonusScene/listView"));
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalBonusGet", 2));
		Assert.True(run.Tap("ModalCanvas/ModalBonusGet/tapClose"));
		Assert.True(run.Until(() => Scene() == "SpecialLoginBonus", 5));
		run.Wait(0.5f);
		var cells = GameHost.Find("SpecialLoginBonusScene/listView").GetComponentsInChildren<SpecialLoginBonusCell>(true);
		// the rewards of SpLoginBonusData, logbo 1, days 1-4 (day 4: one チョロ松)
		Assert.Equal(new[] { "✕1000", "✕10", "✕1", "✕1" }, cells.Select(c => c.numText.text));
		Assert.Equal(new[] { true, false, false, false }, cells.Select(c => c.stamp.activeSelf));
		run.Wait(3);
		Assert.Equal(new[] { true, true, false, false }, cells.Select(c => c.stamp.activeSelf));

		// day 2: 10 free store coins
		TapShowsTheBonusThenTheMap(run, "SpecialLoginBonusScene/listView", "×10", 3002);
		// day 4: the unit reward names its unit, not the unit numbered by its count
		GlobalData.Get().special_login_bonus_step = 4;
		run.Host.Command("scene SpecialLoginBonus", System.Console.Out);
		run.Wait(0.5f);
		TapShowsTheBonusThenTheMap(run, "SpecialLoginBonusScene/listView", "チョロ松", 100003);
	}

	[Fact]
	public void ATapBeforeTheDaysAreLaidOutDoesNothing()
	{
		using var run = new GameRun("LoginBonus");
		run.Wait(2);
		Assert.True(LoginBonusScene.GetIsWait());
		Assert.True(run.Tap("LoginBonusScene/listView"));
		run.Wait(1);
		Assert.Null(GameHost.Find("ModalCanvas/ModalBonusGet"));
		Assert.Empty(Cells());
	}
}
