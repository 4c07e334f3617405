using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StageTests
{
	const string First = "ModalCanvas/ModalStageSelectFirst/", Second = "ModalCanvas/ModalStageSelectSecond/";

	/// <summary>The map's stage button, as the missing Map scene would call it: stage 1-1.</summary>
	static void OpenStage(GameRun run)
	{
		GameHost.Call("ModalStageSelectFirst.Open", new[] { "0", "0" });
		run.Wait(0.5f);
	}

	static ModalStageSelectSecond Next(GameRun run)
	{
		Assert.True(run.Tap(First + "image_decision_btn"));
		var second = Object.FindObjectOfType<ModalStageSelectSecond>();
		run.Wait(0.5f);
		return second;
	}

	// edits: (file, from, to) triples
	static GameRun RunWith(params string[] edits)
	{
		var data = GameRun.CopyServerData();
		for (int i = 0; i < edits.Length; i += 3)
		{
			var path = Path.Combine(data, edits[i]);
			File.WriteAllText(path, File.ReadAllText(path).Replace(edits[i + 1], edits[i + 2]));
		}
		return new GameRun(serverData: data).ThroughTitle();
	}

	const string Own = "user/own.json", Stamina = "\"stage_cost_point\":30";

	static string Text(string path) => GameHost.Find(path).GetComponent<UnityEngine.UI.Text>().text;

	[Fact]
	public void AStageIsStartedWithTheChosenTeamAndItemForItsCost()
	{
		using var run = new GameRun().ThroughTitle();
		// the team edit's event filter (its caller, the Team scene, is not in this code): the chosen event filters its list
		GameHost.Call("ModalStrategyCharaFilter.Open", new[] { "null" });
		Assert.True(run.Tap("ModalCanvas/ModalStrategyCharaFilter/mCharaListParent/EditEventList(Clone)/mGridLayout/TeamEditEventImage(Clone)/evnetImage"));
		Assert.Equal(1, GlobalData.Get().strategy_evnet_id_filter_values);
		run.Wait(0.5f);
		OpenStage(run);
		Assert.Equal("はじまりの球場", Text(First + "text_stage_name_"));
		Assert.True(run.Tap(First + "sortieTeamPoint/SortieTeamForSelect(Clone)/buttonRight"));
		Next(run);
		Assert.Equal("5", Text(Second + "stageCost"));
		Assert.Equal("1", Text(Second + "items0"));

		Assert.Null(GameHost.Find(Second + "itemChecks0"));
		Assert.True(run.Tap(Second + "items0"));
		Assert.Equal("0", Text(Second + "items0"));
		Assert.NotNull(GameHost.Find(Second + "itemChecks0"));
		Assert.True(run.Tap(Second + "startButton"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Battle", 10));

		var gd = GlobalData.Get();
		Assert.Equal(25, gd.stage_cost_point);
		Assert.Equal(0, gd.use_item_have_number[1001]);
		Assert.Contains("team_id=2", run.Server.LastBody["sortie/main_flag"]);
		Assert.Contains("cost_stage_point=5", run.Server.LastBody["cost/stage_point"]);
		Assert.Contains("use_item=%5B1001%5D", run.Server.LastBody["cost/stage_point"]);
		Assert.Equal((0, 0), (gd.chapterId, gd.stageId));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TooLittleStaminaIsHealedWithStoreCoinOrSendsThePlayerToTheCoinShop()
	{
		using (var run = RunWith(Own, Stamina, "\"stage_cost_point\":2"))
		{
			OpenStage(run);
			Next(run);
			Assert.True(run.Tap(Second + "startButton"));
			Assert.Equal("スタミナ不足", Text("ModalCanvas/ModalSelectYesNo/titleText"));
			Assert.True(run.Tap("ModalCanvas/ModalSelectYesNo/yesButton"));
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalMessage", 10));
			Assert.Equal(30, GlobalData.Get().stage_cost_point);
			Assert.Equal(45, GlobalData.Get().getStoreCoin());
			Assert.Contains("store_coin=5", run.Server.LastBody["stage/cost_point_heal"]);
			Assert.DoesNotContain("sortie/main_flag", run.Server.Requests);
		}
		using (var run = RunWith(Own, Stamina, "\"stage_cost_point\":2", "user/coin.json", "\"store_coin_free\":50", "\"store_coin_free\":3"))
		{
			OpenStage(run);
			Next(run);
			run.Tap(Second + "startButton");
			run.Tap("ModalCanvas/ModalSelectYesNo/yesButton");
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalStoreCoinShop", 10));
			Assert.Equal(2, GlobalData.Get().stage_cost_point);
			Assert.DoesNotContain("stage/cost_point_heal", run.Server.Requests);
		}
	}

	[Fact]
	public void AnEventStageListsItsAllowedUnitsAndRefusesATeamOutsideThem()
	{
		using var run = new GameRun().ThroughTitle();
		GlobalData.Get().eventId = 1;
		OpenStage(run);
		Assert.Equal("イベント球場", Text(First + "text_stage_name_"));
		Assert.True(run.Tap(First + "image_favorite_unit_btn"));
		const string list = "ModalCanvas/ModalStrategyUnitList/mCharaListParent/UnitList(Clone)/mGridLayout/";
		Assert.NotNull(GameHost.Find(list + "Unit1"));
		Assert.Null(GameHost.Find(list + "Unit2"));
		run.Tap("ModalCanvas/ModalStrategyUnitList/close");
		run.Wait(0.5f);
		Next(run);
		Assert.True(run.Tap(Second + "startButton"));
		Assert.Equal("このイベントにはカラ松とチョロ松しか出撃できません", Text("ModalCanvas/ModalMessage/messageText"));
		Assert.DoesNotContain("sortie/main_flag", run.Server.Requests);
		Assert.Equal(30, GlobalData.Get().stage_cost_point);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLoseTipsShowTheStagesTipAndLeadToTheMapOrTheGacha()
	{
		using var run = new GameRun().ThroughTitle();
		GameHost.Call("LoseTips.Open", new string[0]);
		Assert.Equal("負けたらキャラを入れ替えてみよう", Text("ModalCanvas/LoseTipsPanel/loseTipsText"));
		Assert.True(run.Tap("ModalCanvas/LoseTipsPanel/gachaButton"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Gacha", 10));
		Assert.Contains("gacha/setting_userdata", run.Server.Requests);

		GameHost.Call("LoseTips.Open", new string[0]);
		Assert.True(run.Tap("ModalCanvas/LoseTipsPanel/button"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Map", 10));
	}
}
