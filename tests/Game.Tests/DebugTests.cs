using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DebugTests
{
	static GameRun OpenDebug(GameRun run)
	{
		run.Host.Command("scene Debug", Console.Out);
		run.Wait(1);
		return run;
	}

	static string Scene() => SceneManager.GetActiveScene().name;

	static bool Modal(string title) => GameHost.Find("ModalCanvas/ModalMessage")?.GetComponent<ModalMessage>().titleText.text == title;

	// the form last posted to a path, decoded
	static Dictionary<string, string> Body(GameRun run, string path) =>
		run.Server.LastBody[path].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));

	static void Type(string field, string text) => Assert.True(GameHost.Type("DebugScene/" + field, text));

	[Fact]
	public void TheMenuGrantsCoinsAndItemsThatAreSavedAndOpensEveryUnitThroughTheServersDebugApi()
	{
		var data = GameRun.CopyServerData();
		string dataDir;
		uint money;
		using (var run = OpenDebug(new GameRun(serverData: data).ThroughTitle()))
		{
			dataDir = run.DataDir;
			var g = GlobalData.Get();
			Assert.Contains("DebugScene/versionText \"ver. 1.0.0\"", run.Screen());
			Assert.Contains("DebugScene/CoinGetButton (button)", run.Screen());
			Assert.Contains("DebugScene/LoginBonusField", run.Screen());
			money = g.money + 100000;
			Assert.True(run.Tap("DebugScene/CoinGetButton"));
			Assert.True(run.Until(() => g.money == money, 5));
			Assert.Equal("[{\"item_id\":6,\"amount\":100000}]", Body(run, "debug/item/item_get_history")["item_data"]);
			Assert.False(Modal("上限です"));
			Assert.False(g.UnitOpenFlag(5, 0));
			// the items-to-max answer updates the game's own data and saves it (the coins with it)
			run.Tap("DebugScene/ItemMaxButton");
			Assert.True(run.Until(() => g.use_item_have_number[1001] == g.ITEM_HAVE_MAX, 5));
			// near the cap: the limit message, and the grant stops at MONEY_MAX
			g.money = g.MONEY_MAX - 10;
			run.Tap("DebugScene/CoinGetButton");
			Assert.True(Modal("上限です"));
			Assert.True(run.Until(() => g.money == g.MONEY_MAX, 5));
			// the login bonus day: the server steps to the day before the chosen one, then the Title again
			Type("LoginBonusField", "3");
			run.Tap("DebugScene/LoginBonusResetButton");
			Assert.True(run.Until(() => Scene() == "Title", 5));
			Assert.Equal(new Dictionary<string, string> { ["step"] = "2", ["sp_step"] = "2" }, Body(run, "debug/logbo/reset_step"));
			OpenDebug(run);
			// every unit: the enemy library here, the player's units on the server, then the Title again
			g.updateEnemyLibrary();
			Assert.All(g.enemy_zukan_open_flag, f => Assert.Equal(0, f));
			run.Tap("DebugScene/AllCharaGetButton");
			Assert.True(run.Until(() => Scene() == "Title", 5));
			Assert.Equal("False", Body(run, "debug/unit/unit_data_all")["voice_unlock"]);
			Assert.NotEmpty(g.enemy_zukan_open_flag);
			Assert.All(g.enemy_zukan_open_flag, f => Assert.Equal(1, f));
			Assert.Empty(Engine.Exceptions);
		}
		// the server now holds every unit
		var units = UnitBaseData.GetLength(0);
		File.WriteAllText(Path.Combine(data, "user", "unit.json"), "{\"unit_data\":[" + string.Join(",", Enumerable.Range(1, units).Select(i => "{\"id\":" + i + ",\"unit_id\":" + i + ",\"kind\":1,\"level\":1,\"over_limit\":0}")) + "],\"sortie_data\":[]}");
		using (var run = new GameRun(dataDir: dataDir, serverData: data))
		{
			Assert.Equal(money, GlobalData.Get().money);
			Assert.Equal(999, GlobalData.Get().use_item_have_number[1010]);
			run.ThroughTitle();
			Assert.All(Enumerable.Range(0, units), i => Assert.True(GlobalData.Get().UnitOpenFlag(i, 0)));
		}
	}

	[Fact]
	public void ACharacterGrantTakesTheServersVoicesAndOdenAndReloadsTheUnits()
	{
		using var run = OpenDebug(new GameRun().ThroughTitle());
		var oden = GlobalData.Get().rare_oden;
		Type("UnitIdField", "1");
		Type("UnitKindField", "1");
		run.Tap("DebugScene/CharaGetButton");
		Assert.True(run.Until(() => run.Server.Requests.Count(r => r == "user/unit") == 2, 5));
		run.Wait(1);
		Assert.Equal(new Dictionary<string, string> { ["kind"] = "1", ["unit_id"] = "1" }, Body(run, "debug/unit/unit_data"));
		Assert.Equal(new[] { 3, 3, 3, 1, 1, 1, 1 }, UserUnitVoices.Get(0, 0).VoiceLocks);
		Assert.Equal(oden + 10, GlobalData.Get().rare_oden);
		Assert.Equal((oden + 10).ToString(), PlayerPrefs.GetString("rare_oden"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheStageButtonsStepTheChosenStoryStageAndTheClearButtonOpensStagesUpToTheChosenOne()
	{
		using var run = OpenDebug(new GameRun().ThroughTitle());
		string Text(string name) => GameHost.Find("DebugScene/" + name).GetComponent<UnityEngine.UI.Text>().text;
		run.Tap("DebugScene/StageIDNextButton");
		run.Tap("DebugScene/StageIDNextButton");
		run.Tap("DebugScene/ChapterIDNextButton");
		Assert.Equal(("2", "1"), (Text("StageID"), Text("ChapterID")));
		Assert.Equal("---", Text("StoryText"));
		for (int i = 0; i < 3; i++) run.Tap("DebugScene/StageIDPrevButton");
		run.Tap("DebugScene/ChapterIDPrevButton");
		Assert.Equal(("0", "0"), (Text("StageID"), Text("ChapterID")));
		Assert.Equal("イベント開幕だ！", Text("StoryText"));

		Type("chapter", "2");
		Type("stage", "3");
		run.Tap("DebugScene/StageClearButton");
		var g = GlobalData.Get();
		Assert.Equal(1, g.clear_chapter);
		Assert.Equal(new[] { 1, 1, 0, 0, 0 }, g.chapter_clear_flag);
		Assert.All(g.chapter_data[0].stage_open_flag.Take(10), f => Assert.Equal(1, f));
		Assert.Equal(new[] { 1, 1, 1, 0, 0 }, g.chapter_data[1].stage_open_flag.Take(5));
		Assert.All(g.chapter_data.Skip(2), c => Assert.Equal(0, c.stage_open_flag.Take(10).Sum() + c.stage_clear_counter.Take(10).Sum()));
		Assert.Contains("[1,1,0,0,0]", PlayerPrefs.GetString("chapter_clear_flag"));
		Assert.True(run.Until(() => Scene() == "Map", 5));
	}

	[Fact]
	public void EventPointsAreGrantedOnlyForAnEventIdThatIsANumberThePlayerHas()
	{
		using var run = OpenDebug(new GameRun().ThroughTitle());
		var points = GlobalData.Get().event_point;
		Type("EventPointField", "50");
		foreach (var id in new[] { "abc", "99" })
		{
			Type("EventIdField", id);
			run.Tap("DebugScene/EventPointGetButton");
			run.Wait(1);
			Assert.DoesNotContain("debug/event/add_eventpoint", run.Server.Requests);
		}
		Assert.False(points.ContainsKey(99));
		Type("EventIdField", "1");
		var before = points[1];
		run.Tap("DebugScene/EventPointGetButton");
		Assert.True(run.Until(() => points[1] == before + 50, 5));
		Assert.Equal(new Dictionary<string, string> { ["event_id"] = "1", ["event_point"] = "50" }, Body(run, "debug/event/add_eventpoint"));
	}

	[Fact]
	public void AMovieAdPlaysOnlyWhenOneIsReady()
	{
		using var run = OpenDebug(new GameRun().ThroughTitle());
		string id = AdfurikunAccessUtil.GetRetryID();
		// the ad utility object comes from the Map scene (not in this code); preparing a movie makes it
		AdfurikunMovieRewardUtility.SetPrepared(id);
		run.Tap("DebugScene/MovieButton");
		AdfurikunMovieRewardUtility.FinishPlaying(id);
		run.Wait(1);
		Assert.True(Modal("動画再生完了"));
		run.Tap("ModalCanvas/ModalMessage/okButton");
		run.Wait(1);
		// no movie ready: the SDK answers "not prepared" and the menu shows nothing
		run.Tap("DebugScene/MovieButton");
		AdfurikunMovieRewardUtility.FinishPlaying(id);
		run.Wait(1);
		Assert.Null(GameHost.Find("ModalCanvas/ModalMessage"));
		Assert.Empty(Engine.Exceptions);
	}
}
