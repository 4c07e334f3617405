using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests
{
	static readonly string Id = AdfurikunAccessUtil.GetCoinGetID();

	[Fact]
	public void AMovieWatchedToTheEndOnTheMapGivesTheStoreCoinsTheServerGrants()
	{
		using var run = new GameRun().ThroughTitle();
		var button = OpenMap(run);
		Assert.False(button.activeSelf);
		AdfurikunMovieRewardUtility.SetPrepared(Id);
		Assert.True(run.Until(() => button.activeSelf, 40));
		Assert.True(run.Tap("Map/MovieButton"));
		Assert.Equal("動画を見てストアコインをもらいますか？", Text("ModalCanvas/ModalSelectYesNo/messageText"));
		Assert.True(run.Tap("ModalCanvas/ModalSelectYesNo/yesButton"));
		Assert.False(button.activeSelf);
		AdfurikunMovieRewardUtility.FinishPlaying(Id);
		Assert.NotNull(run.WaitFor("ModalMessage/messageText", 10));
		Assert.Equal("ストアコインを5個獲得！", Text("ModalCanvas/ModalMessage/titleText"));
		Assert.Equal("1日3回まで。本日はあと2回です", Text("ModalCanvas/ModalMessage/messageText"));
		Assert.Equal((55u, 1), (GlobalData.Get().store_coin_2, GlobalData.Get().movie_reward_user_count));
		Assert.Contains("movie/reward", run.Server.Requests);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AtTheDaysLimitTheMovieButtonStaysHiddenAndItsManagerIsRemoved()
	{
		var data = GameRun.CopyServerData();
		File.WriteAllText(Path.Combine(data, "movie/reward_data.json"), "{\"api_result\":{},\"udata_update\":{\"movie_reward_user_count\":3,\"movie_reward_day_limit\":3}}");
		using var run = new GameRun(serverData: data).ThroughTitle();
		var button = OpenMap(run);
		AdfurikunMovieRewardUtility.SetPrepared(Id);
		run.Wait(40);
		Assert.Null(GameHost.Find("MapMovieButtonManager"));
		Assert.False(button.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WithNoMovieReadyTheButtonStaysHiddenAndAFailedMovieShowsTheErrorAndGivesNothing()
	{
		using var run = new GameRun().ThroughTitle();
		var button = OpenMap(run);
		run.Wait(40);
		Assert.False(button.activeSelf);

		AdfurikunMovieRewardUtility.SetPrepared(Id);
		Assert.True(run.Until(() => button.activeSelf, 40));
		run.Tap("Map/MovieButton");
		run.Tap("ModalCanvas/ModalSelectYesNo/yesButton");
		// the ad network reports the movie failed, as the SDK calls back
		GameHost.Find("MapMovieButtonManager").SendMessage("MovieRewardCallback", new ArrayList { (int)AdfurikunMovieRewardUtility.ADF_MovieStatus.FAILED_PLAYING, Id });
		Assert.NotNull(run.WaitFor("ModalMessage/messageText", 10));
		Assert.Equal("エラー", Text("ModalCanvas/ModalMessage/titleText"));
		Assert.Equal("動画を再生できませんでした", Text("ModalCanvas/ModalMessage/messageText"));
		// the music stopped for the movie plays again
		Assert.True(SingletonMonoBehaviour<SoundManager>.Instance.bgmAudioSource.isPlaying);
		run.Wait(2);
		Assert.DoesNotContain("movie/reward", run.Server.Requests);
		Assert.Equal((50u, 0), (GlobalData.Get().store_coin_2, GlobalData.Get().movie_reward_user_count));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LeftUntouchedForAMinuteTheButtonIsPickedUpWithoutAnException()
	{
		using var run = new GameRun().ThroughTitle();
		var button = OpenMap(run);
		AdfurikunMovieRewardUtility.SetPrepared(Id);
		Assert.True(run.Until(() => button.activeSelf, 40));
		run.Wait(60);
		Assert.False(button.activeSelf);
		Assert.False(button.GetComponent<Button>().interactable);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnsweringNoHidesTheButtonAndPlaysNoMovie()
	{
		using var run = new GameRun().ThroughTitle();
		var button = OpenMap(run);
		AdfurikunMovieRewardUtility.SetPrepared(Id);
		Assert.True(run.Until(() => button.activeSelf, 40));
		run.Tap("Map/MovieButton");
		Assert.True(run.Tap("ModalCanvas/ModalSelectYesNo/noButton"));
		Assert.False(button.activeSelf);
		Assert.True(AdfurikunMovieRewardUtility.instance.isPreparedMovieReward(Id));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GameCenterWithAnUnauthenticatedUserReportsNothingAndDoesNotFail()
	{
		var log = new StringWriter();
		var err = Console.Error;
		Console.SetError(log);
		try
		{
			using var run = new GameRun();
			run.Wait(1);
			var gc = SingletonMonoBehaviour<GameCenterManager>.Instance;
			gc.SendScore(120);
			gc.ShowLeaderbord();
			run.Wait(1);
			Assert.Empty(Engine.Exceptions);
		}
		finally { Console.SetError(err); }
		Assert.Contains("認証失敗", log.ToString());
		Assert.DoesNotContain("スコアを", log.ToString());
		Assert.Contains("Failed to report score", log.ToString());
	}

	/// <summary>The Map scene is not in this code: its hidden movie button (with its diamond image), and the manager it makes, wired as the map does.</summary>
	static GameObject OpenMap(GameRun run)
	{
		var map = new GameObject("Map");
		var button = new GameObject("MovieButton");
		button.transform.SetParent(map.transform);
		new GameObject("diamond").transform.SetParent(button.transform);
		button.SetActive(false);
		var manager = MapMovieButtonManager.Create(map.transform, button);
		button.AddComponent<Button>().onClick.AddListener(manager.OpenSelectModal);
		run.Wait(1);
		return button;
	}

	static string Text(string path) => GameHost.Find(path).GetComponent<Text>().text;
}
