using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DispatchTests
{
	/// <summary>The Map's dispatch list cell for a dispatch of the master data.</summary>
	static DispatchCellInfo Cell(int no)
	{
		var info = new DispatchCellInfo();
		info.SetData(no, DispatchData.GetData(no));
		return info;
	}

	static string Scene() => SceneManager.GetActiveScene().name;

	static void Yes(GameRun run)
	{
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalSelectYesNo/yesButton", 5));
		run.Tap("ModalCanvas/ModalSelectYesNo/yesButton");
	}

	static string Message(GameRun run)
	{
		var go = run.WaitFor("ModalCanvas/ModalMessage/messageText", 10);
		return go?.GetComponent<UnityEngine.UI.Text>().text;
	}

	[Fact]
	public void ADispatchIsStartedWithUnitsRecordedAsUnderWayAndPlaysTheStartStagingBeforeTheMap()
	{
		using var run = new GameRun().ThroughTitle();
		ModalDispatchStart.Open(Cell(1));
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchStart"));
		var screen = run.Screen();
		Assert.Contains("ModalDispatchStart/mDispatchCellView/mName \"近所のコンビニ\"", screen);
		Assert.Contains("ModalDispatchStart/mDispatchCellView/mTime \"01:00:00\"", screen);
		Assert.Contains("ModalDispatchStart/mReward \"コイン ×500\"", screen);
		// two units are open and one is away on dispatch 2: one can go
		Assert.Contains("ModalDispatchStart/mRemaining \"1\"", screen);
		run.Tap("ModalCanvas/ModalDispatchStart/addButton");
		run.Tap("ModalCanvas/ModalDispatchStart/addButton");
		Assert.Contains("ModalDispatchStart/mIndication \"1\"", run.Screen());
		run.Tap("ModalCanvas/ModalDispatchStart/subButton");
		Assert.Contains("ModalDispatchStart/mIndication \"0\"", run.Screen());
		Assert.True(GameHost.Type("ModalCanvas/ModalDispatchStart/mSlider", "1"));
		Assert.Contains("ModalDispatchStart/mIndication \"1\"", run.Screen());
		run.Tap("ModalCanvas/ModalDispatchStart/startButton");
		Yes(run);
		Assert.True(run.Until(() => Scene() == "DispatchResult", 10));
		Assert.Equal("dispatch_list_no=1&unit_count=1", run.Server.LastBody["dispatch/start"]);
		var now = DispatchUserNowData.GetAll().Single(d => d.dispatch_list_no == 1);
		Assert.Equal((1, new DateTime(2030, 1, 1, 1, 0, 0)), (now.unit_cnt, now.end_date));
		Assert.True(run.Until(() => UnityEngine.Object.FindObjectsOfType<UnitDispatch>().Length > 0, 10));
		Assert.True(run.Until(() => Scene() == "Map", 60));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AStartWithNothingOnTheSliderOrAFourthDispatchIsRefused()
	{
		using (var run = new GameRun().ThroughTitle())
		{
			ModalDispatchStart.Open(Cell(1));
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchStart/startButton"));
			run.Tap("ModalCanvas/ModalDispatchStart/startButton");
			Assert.Equal("派遣する人数を選んでください", Message(run));
			Assert.DoesNotContain("dispatch/start", run.Server.Requests);
		}
		var data = GameRun.CopyServerData();
		File.WriteAllText(Path.Combine(data, "user/now_dispatch.json"), "[" + string.Join(",", Enumerable.Range(1, 3).Select(i =>
			"{\"id\":" + i + ",\"dispatch_list_no\":" + (i + 1) + ",\"unit_count\":0,\"end_date\":\"2030-01-01 00:00:00\"}")) + "]");
		using (var run = new GameRun(serverData: data).ThroughTitle())
		{
			Assert.Equal(3, DispatchUserNowData.Length);
			ModalDispatchStart.Open(Cell(1));
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchStart/startButton"));
			run.Tap("ModalCanvas/ModalDispatchStart/addButton");
			run.Tap("ModalCanvas/ModalDispatchStart/startButton");
			Assert.Equal("同時に派遣できるのは3件までです", Message(run));
			Assert.DoesNotContain("dispatch/start", run.Server.Requests);
		}
	}

	[Theory]
	[InlineData(DispatchResultData.SUCCESS, 20f, false, "成功")]
	[InlineData(DispatchResultData.GREAT, -76.5f, false, "大成功")]
	[InlineData(DispatchResultData.FAILURE, 20f, true, "失敗")]
	[InlineData(DispatchResultData.WORST, -76.5f, true, "大失敗")]
	public void EachOutcomePlaysItsStagingAndEndEffectThenTheResultAndTheMap(int result, float word1X, bool loseBack, string text)
	{
		using var run = new GameRun().ThroughTitle();
		// the Map's part: the finished dispatch's result from the server, then the result scene
		DispatchResultData.GetInstance().LoadFromJson("{\"result\":" + result + ",\"base_item_category\":4000,\"base_amount\":30,\"amount\":45}");
		GlobalData.Get().dispatchResultEndFlag = true;
		GlobalData.Get().dispatchResultId = 2;
		run.Host.Command("scene DispatchResult", Console.Out);
		Assert.Contains("DispatchResultSceneManager/mBackImage [battle_bg_01_05]", run.Screen());
		// the end effect, hidden until the staging ends: two words or three, the losing back only on a failure
		Assert.Null(GameHost.Find("DispatchResultSceneManager/mEndEffect"));
		var word1 = (RectTransform)run.WaitFor("DispatchResultSceneManager/mEndEffect/word1", 60).transform;
		Assert.True(run.Until(() => word1.anchoredPosition.x != 0, 60));
		Assert.Equal(word1X, word1.anchoredPosition.x);
		Assert.Equal(loseBack, GameHost.Find("DispatchResultSceneManager/mEndEffect/loseBack") != null);
		run.Wait(3);
		Assert.Equal("DispatchResult", Scene());
		run.Tap("DispatchResultSceneManager/mEndEffect/back");
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchResult/okButton", 5));
		Assert.Null(GameHost.Find("DispatchResultSceneManager/mEndEffect"));
		Assert.Contains("ModalDispatchResult/mResult \"派遣結果：" + text + "\"", run.Screen());
		run.Wait(5);
		Assert.Contains("ModalDispatchResult/mRewardTotal \"45 ", run.Screen());
		run.Tap("ModalCanvas/ModalDispatchResult/okButton");
		Assert.True(run.Until(() => Scene() == "Map", 10));
		Assert.False(GlobalData.Get().dispatchResultEndFlag);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ADispatchUnderWayIsGivenUpOrCompletedWithStoreCoins()
	{
		using var run = new GameRun().ThroughTitle();
		bool done = false;
		ModalDispatchContinue.Open(Cell(2), () => done = true);
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchContinue/giveupButton"));
		Assert.Contains("ModalDispatchContinue/mDispatchCellView/mUnitCount \"1/5\"", run.Screen());
		run.Tap("ModalCanvas/ModalDispatchContinue/giveupButton");
		Yes(run);
		Assert.Equal("派遣を中止しました", Message(run));
		Assert.Equal("dispatch_list_no=2", run.Server.LastBody["dispatch/giveup"]);
		Assert.Equal(0, DispatchUserNowData.Length);
		run.Tap("ModalCanvas/ModalMessage/okButton");
		Assert.True(run.Until(() => done && GameHost.Find("ModalCanvas/ModalDispatchContinue") == null, 5));

		// 80 store coins for dispatch 3, the player has 50: the coin shop instead
		ModalDispatchContinue.Open(Cell(3));
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchContinue/compButton"));
		run.Tap("ModalCanvas/ModalDispatchContinue/compButton");
		Yes(run);
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalStoreCoinShop", 5));
		Assert.DoesNotContain("dispatch/comp", run.Server.Requests);
		run.Tap("ModalCanvas/ModalStoreCoinShop/close");
		run.Tap("ModalCanvas/ModalDispatchContinue/close");
		Assert.True(run.Until(() => GameHost.Find("ModalCanvas/ModalDispatchContinue") == null, 5));

		done = false;
		ModalDispatchContinue.Open(Cell(2), () => done = true);
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalDispatchContinue/compButton"));
		Assert.Contains("ModalDispatchContinue/mUseStoreCoin \"30\"", run.Screen());
		run.Tap("ModalCanvas/ModalDispatchContinue/compButton");
		Yes(run);
		Assert.Equal("派遣をすぐに完了しました", Message(run));
		Assert.Equal("dispatch_list_no=2&lost_amount=30", run.Server.LastBody["dispatch/comp"]);
		Assert.Equal(TimeSpan.Zero, Cell(2).GetRemainingTime());
		run.Tap("ModalCanvas/ModalMessage/okButton");
		Assert.True(run.Until(() => done, 5));
		Assert.Empty(Engine.Exceptions);
	}
}
