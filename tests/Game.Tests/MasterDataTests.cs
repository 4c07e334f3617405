using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MasterDataTests
{
	/// <summary>Fetches the version list and runs the master data check, as the Title scene does.</summary>
	static void LoadMasterData(GameRun run)
	{
		var api = SingletonMonoBehaviour<APIConnector>.Instance;
		string list = null;
		api.WWW(UrlDefine.Get(UrlDefine.Kind.MASTER_VERSION_LIST), null, s => list = s);
		Assert.True(run.Until(() => list != null));
		bool? ok = null;
		api.StartCoroutine(MasterData.CheckMasterDataVersion(api, list, 0, r => ok = r));
		Assert.True(run.Until(() => ok != null));
		Assert.True(ok);
	}

	[Fact]
	public void TablesDownloadOnceAndOnlyAChangedTableAgain()
	{
		string dataDir;
		using (var run = new GameRun("Empty"))
		{
			dataDir = run.DataDir;
			LoadMasterData(run);
			Assert.Contains("master/Unit", run.Server.Requests);
			Assert.Contains("master/Tips", run.Server.Requests);
			Assert.Equal("おそ松", UnitBaseData.Get(0, 0).name);
			Assert.Equal("本塁打で敵をまとめて倒そう", TipsData.Get(0, 1));
			Assert.Null(ItemData.Get(99).name);
			Assert.Null(UnitBaseData.Get(0, 99).name);
		}

		var changed = GameRun.CopyServerData();
		var list = Path.Combine(changed, "master", "version_list.json");
		File.WriteAllText(list, File.ReadAllText(list).Replace("\"Tips\":1", "\"Tips\":2"));
		File.WriteAllText(Path.Combine(changed, "master", "Tips.json"), "[{\"id\":1,\"tips\":\"新しいヒント\",\"chapter_id\":0,\"stage_id\":1,\"event_id\":0}]");
		using (var run = new GameRun("Empty", dataDir, changed))
		{
			LoadMasterData(run);
			var tables = run.Server.Requests.Where(r => r.StartsWith("master/") && r != "master/version_list").ToList();
			Assert.Equal(new[] { "master/Tips" }, tables);
			Assert.Equal("新しいヒント", TipsData.Get(0, 1));
			Assert.Equal("おそ松", UnitBaseData.Get(0, 0).name);
		}
	}
}
