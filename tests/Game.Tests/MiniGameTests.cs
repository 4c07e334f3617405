using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests
{
	const string Fsm = "DailyMiniGameSceneFsm/";

	static string State() => string.Join(",", GameHost.Find("DailyMiniGameSceneFsm")?.GetComponents<Rides.StateBaseBehaviour>()
		.Where(b => b.enabled && !(b is Rides.StateMachineBehaviour)).Select(b => b.GetType().Name) ?? new string[0]);

	static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

	static float Gauge() => GameHost.Find(Fsm + "time_gauge_/trans_gauge_").transform.localScale.x;

	static void Taps(int n)
	{
		for (int i = 0; i < n; i++) GameHost.Tap(Fsm + "tap_event_handler_");
	}

	static void NoExceptions() => Assert.Empty(Engine.Exceptions);

	/// <summary>A player who has seen the tutorial opens the daily mini game.</summary>
	static GameRun Play(string serverData = null)
	{
		var run = new GameRun(serverData: serverData).ThroughTitle();
		GlobalData.Get().daily_minigame_flag = 1;
		run.Host.Command("scene DailyMiniGame", Console.Out);
		return run;
	}

	static string ServerWith(string file, string answer)
	{
		var data = GameRun.CopyServerData();
		if (answer == null) File.Delete(Path.Combine(data, file));
		else File.WriteAllText(Path.Combine(data, file), answer);
		return data;
	}

	[Fact]
	public void TheFirstDailyGameShowsTheTutorialThenTapsAreCountedPostedAndRewarded()
	{
		using var run = new GameRun().ThroughTitle();
		run.Host.Command("scene DailyMiniGame", Console.Out);
		Assert.NotNull(run.WaitFor("ModalPictureStoryTutorial/button_arrow_right"));
		Assert.Null(GameHost.Find("ModalCanvas/ModalPictureStoryTutorial/close"));
		run.Tap("ModalCanvas/ModalPictureStoryTutorial/button_arrow_right");
		run.Wait(1);
		run.Tap("ModalCanvas/ModalPictureStoryTutorial/button_arrow_right");
		run.Wait(1);
		Assert.True(run.Tap("ModalCanvas/ModalPictureStoryTutorial/close"));
		Assert.True(run.Until(() => State() == "InGame", 30));
		Assert.Equal(1, GlobalData.Get().daily_minigame_flag);

		Taps(20);
		// 10000, less 1000 for each of the series' 2 units the player owns, less 20 taps of 180 (3rd login day: +80 %)
		Assert.Equal("4400/10000", GameHost.Find(Fsm + "text_hp_").GetComponent<Text>().text);
		Assert.True(run.Until(() => run.Screen().Contains("\"5ストアコイン\""), 40));
		Assert.Equal("play_date=2024-04-01&tap_count=20", run.Server.LastBody["minigame/finished"]);
		var screen = run.Screen();
		foreach (var text in new[] { "20<size=30>HIT</size>", "+500<size=26>コイン</size>", "+120<size=26>コイン</size>", "620<size=36>コイン</size>", "松の像", "1000ダメージ×2キャラ", "攻撃力40%×2日目" })
			Assert.Contains("\"" + text + "\"", screen);
		run.Wait(1);
		Assert.True(run.Tap("ModalCanvas/ModalDailyMiniGameResult/button_ok"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Map", 10));
		NoExceptions();
	}

	[Fact]
	public void TheBaseCollapsesStageByStageAndOverkillGradesUpToTheDaysMaximum()
	{
		using var run = Play();
		Assert.True(run.Until(() => State() == "InGame", 30));
		var fsm = GameHost.Find("DailyMiniGameSceneFsm").GetComponent<DailyMiniGameSceneFsm>();
		var stages = new System.Collections.Generic.List<(int, int)>();
		for (int tap = 1, stage = 0; tap <= 45; tap++)
		{
			run.Tap(Fsm + "tap_event_handler_");
			int now = (int)Field(Field(fsm, "base_"), "collapse_state_");
			if (now != stage) stages.Add((tap, stage = now));
		}
		// hp 8000 less 180 a tap: at most 66 % (6560), 33 % (3140), nothing left (-100)
		Assert.Equal(new[] { (8, 1), (27, 2), (45, 3) }, stages);
		Assert.True(run.Until(() => State() == "BonusIntervalEffect", 5));
		Assert.True(run.Until(() => State() == "InGame", 10));
		Taps(100);
		Assert.True(run.Until(() => run.Screen().Contains("\"5ストアコイン\""), 40));
		Assert.Contains("\"145<size=30>HIT</size>\"", run.Screen());
		Assert.Contains("text_gradeup_count_ \"3\"", run.Screen());
		NoExceptions();
	}

	[Fact]
	public void PauseStopsTheGameClockResumeGoesOnAndRetireLeaves()
	{
		using var run = Play();
		Assert.True(run.Until(() => State() == "InGame", 30));
		run.Wait(1);
		Assert.True(run.Tap(Fsm + "button_pause_"));
		Assert.NotNull(run.WaitFor("ModalDailyMiniGamePause/button_cancel_", 2));
		float paused = Gauge();
		run.Wait(3);
		Assert.Equal("Pause", State());
		Assert.Equal(paused, Gauge());
		run.Tap("ModalCanvas/ModalDailyMiniGamePause/button_cancel_");
		Assert.True(run.Until(() => State() == "InGame", 2));
		run.Wait(1);
		Assert.InRange(Gauge(), paused - 0.15f, paused - 0.05f);

		run.Tap(Fsm + "button_pause_");
		Assert.NotNull(run.WaitFor("ModalDailyMiniGamePause/button_ok_", 2));
		run.Tap("ModalCanvas/ModalDailyMiniGamePause/button_ok_");
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Map", 10));
		Assert.DoesNotContain("minigame/finished", run.Server.Requests);
	}

	[Fact]
	public void AnAlreadyFinishedDayOrAFailedRequestEndsInTheGamesErrorState()
	{
		var finished = File.ReadAllText(Path.Combine(GameHost.ProjectRoot, "stubs/Server/data/minigame/start.json")).Replace("\"play\":1", "\"play\":" + (int)DailyMiniGameSceneFsm.PlayState.AlreadyFinished);
		foreach (var (file, answer) in new[] { ("minigame/start.json", finished), ("minigame/start.json", null), ("minigame/finished.json", null) })
		{
			using var run = Play(ServerWith(file, answer));
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalMessage", 60));
			Assert.Equal("Error", State());
			Assert.Contains("\"ミニゲームの通信に失敗しました\"", run.Screen());
			Assert.Equal(file == "minigame/finished.json", run.Server.Requests.Contains("minigame/finished"));
			run.Wait(1);
			run.Tap("ModalCanvas/ModalMessage/okButton");
			Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Map", 10));
			NoExceptions();
		}
	}

	[Fact]
	public void TheDebugScenesSettingsReplaceTheServersInTheGameItStarts()
	{
		using var run = new GameRun().ThroughTitle();
		GlobalData.Get().daily_minigame_flag = 1;
		run.Host.Command("scene Debug_MiniGame", Console.Out);
		run.Wait(1);
		foreach (var toggle in new[] { "toggle_custom_", "toggle_units_", "list_toggle_units_0", "toggle_login_days_", "toggle_finish_target_", "toggle_series_" })
			Assert.True(run.Tap("Debug_MiniGame/" + toggle));
		Assert.True(GameHost.Type("Debug_MiniGame/slider_login_days_", "5"));
		Assert.True(GameHost.Type("Debug_MiniGame/slider_finish_target_", "6"));
		Assert.Equal(("5日目", "トド松"), (GameHost.Find("Debug_MiniGame/slider_login_days_/text_").GetComponent<Text>().text, GameHost.Find("Debug_MiniGame/slider_finish_target_/text_").GetComponent<Text>().text));
		// the series choice: its list opens, the third series is chosen
		Assert.True(run.Tap("Debug_MiniGame/text_series_name_"));
		Assert.True(run.Tap("Debug_MiniGame/object_series_select_/trans_contents_root_/prefab_series_cell_(Clone)/text_series_name_#3"));
		Assert.Null(GameHost.Find("Debug_MiniGame/object_series_select_"));
		Assert.True(run.Tap("Debug_MiniGame/button_play_start"));
		Assert.True(run.Until(() => State() == "InGame", 30));
		// the chosen series, one unit owned (1000 at the bonus) and day 5's 260 a tap, where the server says series 1 and day 3
		Assert.Equal("イベントの物語", GameHost.Find(Fsm + "text_serie_name_").GetComponent<Text>().text);
		Taps(1);
		Assert.Equal("8740/10000", GameHost.Find(Fsm + "text_hp_").GetComponent<Text>().text);
		// the error start toggle takes the game's start error
		run.Host.Command("scene Debug_MiniGame", Console.Out);
		run.Wait(1);
		foreach (var toggle in new[] { "toggle_custom_", "toggle_error_check_", "toggle_error_start_", "button_play_start" })
			Assert.True(run.Tap("Debug_MiniGame/" + toggle));
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalMessage", 60));
		Assert.Equal("Error", State());
		NoExceptions();
	}
}
