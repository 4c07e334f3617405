using System.IO;
using Xunit;

public class TitleTests
{
	[Fact]
	public void ANewPlayerIsRegisteredAndReachesTheMapAndIsLoadedAgainOnTheNextStart()
	{
		string dataDir;
		using (var run = new GameRun())
		{
			dataDir = run.DataDir;
			run.ThroughTitle();
			Assert.Equal("100001", GlobalData.Get().user_id);
			Assert.Contains("user/own", run.Server.Requests);
			Assert.Contains("asset/bundle_list", run.Server.Requests);
			Assert.True(File.Exists(Path.Combine(dataDir, "prefabs___map_ab")));
			Assert.Equal("おそ松", UnitBaseData.Get(0, 0).name);
		}
		using (var run = new GameRun(dataDir: dataDir))
		{
			Assert.True(run.Until(() => run.Screen().Contains("\"Ver. "), 20));
			Assert.Null(GameHost.Find("ModalCanvas/ModalAgreement"));
			Assert.Contains("\"ID : 100001\"", run.Screen());
		}
	}

	[Fact]
	public void AReloadOfAllImagesDownloadsTheMasterDataAgainAndKeepsThePlayer()
	{
		string dataDir;
		using (var run = new GameRun().ThroughTitle()) dataDir = run.DataDir;
		using (var run = new GameRun(dataDir: dataDir))
		{
			Assert.True(run.Until(() => run.Screen().Contains("\"ID : 100001\""), 20));
			Assert.True(run.Tap("TitleSceneManager/optionObject"));
			Assert.True(run.Tap("ModalCanvas/ModalTitleOption/reloadCacheButton"));
			Assert.True(run.Tap("ModalCanvas/ModalSelectYesNo/yesButton"));
			Assert.False(File.Exists(Path.Combine(dataDir, "prefabs___map_ab")));
			run.ThroughTitle();
			Assert.Contains("master/Tips", run.Server.Requests);
			Assert.Equal("100001", GlobalData.Get().user_id);
			Assert.Empty(UnityEngine.Engine.Exceptions);
		}
		using (var run = new GameRun(dataDir: dataDir))
		{
			Assert.True(run.Until(() => run.Screen().Contains("\"ID : 100001\""), 20));
			Assert.Null(GameHost.Find("ModalCanvas/ModalAgreement"));
			// the movie switch of the options flips both ways
			GameHost.Call("ModalEveryPlay.Open", new string[0]);
			var sprite = GameHost.Find("ModalCanvas/ModalEveryPlay/movieOnOff").GetComponent<UnityEngine.UI.Image>();
			Assert.Equal("OnOffSprites0", sprite.sprite.name);
			run.Tap("ModalCanvas/ModalEveryPlay/movieOnOff");
			Assert.Equal("OnOffSprites1", sprite.sprite.name);
			run.Tap("ModalCanvas/ModalEveryPlay/movieOnOff");
			Assert.Equal("OnOffSprites0", sprite.sprite.name);
		}
	}

	static GameRun RunWith(string file, string answer)
	{
		var data = GameRun.CopyServerData();
		if (answer == null) File.Delete(Path.Combine(data, file));
		else File.WriteAllText(Path.Combine(data, file), answer);
		return new GameRun(serverData: data);
	}

	[Fact]
	public void MaintenanceOrANewerAppStopsAtTheGamesOwnModal()
	{
		using (var run = RunWith("maintenance/partial.json", "{\"Error\":503,\"Comment\":\"ただいまメンテナンス中です\",\"Comment_2\":\"メンテナンス\"}"))
		{
			run.TapStart();
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalMaintenance"));
			run.Wait(10);
			Assert.Contains("ただいまメンテナンス中です", run.Screen());
			Assert.DoesNotContain("master/version_list", run.Server.Requests);
		}
		using (var run = RunWith("get/app_version.json", "{\"app_version\":\"9.9.9\"}"))
		{
			run.TapStart();
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalShutDown"));
			run.Wait(10);
			Assert.DoesNotContain("master/version_list", run.Server.Requests);
		}
	}

	[Fact]
	public void AFailedMasterDataRequestSendsThePlayerBackToTheStartButton()
	{
		using var run = RunWith("master/Tips.json", null);
		run.TapStart();
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalMessage", 60));
		Assert.True(run.Until(() => run.Screen().Contains("\"ID : \""), 5));
		Assert.DoesNotContain("user/own", run.Server.Requests);
	}
}
