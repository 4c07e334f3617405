using System.IO;
using UnityEngine.UI;
using Xunit;

public class TakeOverTests
{
	const string Modal = "ModalCanvas/ModalModelChengeSelect/";

	static string Text(string path) => GameHost.Find(path)?.GetComponent<Text>().text;

	// after the first start: back to the Title, its model change button, the confirm page's yes, then the given id and password decided
	static void TakeOver(GameRun run, string id, string password)
	{
		run.Host.Command("scene Title", System.Console.Out);
		Assert.True(run.Until(() => run.Screen().Contains("\"Ver. "), 20));
		Assert.True(run.Tap("TitleSceneManager/modelchangeObject"));
		Assert.NotNull(run.WaitFor("ModalWebViewYesNo/yesButton", 5));
		Assert.True(run.Tap("ModalCanvas/ModalWebViewYesNo/yesButton"));
		Assert.NotNull(run.WaitFor("ModalModelChengeSelect/decideButton", 5));
		Assert.True(GameHost.Type(Modal + "idInput", id));
		Assert.True(GameHost.Type(Modal + "passwordInput", password));
		Assert.True(run.Tap(Modal + "decideButton"));
	}

	[Fact]
	public void AModelChangeShowsThisIdAndPasswordAndTheNextStartLoadsTheTakenOverAccount()
	{
		// the server refuses the old id once it is handed over (the stand-in keeps no state: the answer is served for that)
		var data = GameRun.CopyServerData();
		File.WriteAllText(Path.Combine(data, "user", "own.User-id=100001.json"), "{\"Error\":10010,\"Comment\":\"このIDのデータは引き継ぎ済みです\"}");
		string dataDir;
		using (var run = new GameRun(serverData: data).ThroughTitle())
		{
			dataDir = run.DataDir;
			TakeOver(run, "200002", "p200002");
			Assert.Equal(("100001", "p100001"), (Text(Modal + "userIdText"), Text(Modal + "passwordText")));
			Assert.True(run.Until(() => GameHost.Find("ModalCanvas/ModalModelChengeSelect") == null, 5));
			Assert.Equal("user_id=200002&password=p200002", run.Server.LastBody["user/takeover"]);
			var g = GlobalData.Get();
			Assert.Equal(("200002", "100001"), (g.takeover_user_id, g.takeover_pre_user_id));
			// the Title again: its start asks for the old id (taken over: 10010), then for the new one
			run.ThroughTitle();
			Assert.Equal(("200002", "p200002", 5), (g.user_id, g.password, g.room_slot_num));
			Assert.False(g.IsTakeOver());
			Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Empty(UnityEngine.Engine.Exceptions);
		}
		using (var run = new GameRun(dataDir: dataDir, serverData: data))
		{
			Assert.True(run.Until(() => run.Screen().Contains("\"Ver. "), 20));
			Assert.Contains("\"ID : 200002\"", run.Screen());
		}
	}

	[Fact]
	public void AWrongPasswordShowsTheTakeOverErrorWithTheServersComment()
	{
		var data = GameRun.CopyServerData();
		File.WriteAllText(Path.Combine(data, "user", "takeover.json"), "{\"Error\":10015,\"Comment\":\"IDかパスワードが違います\"}");
		using var run = new GameRun(serverData: data).ThroughTitle();
		TakeOver(run, "200002", "wrong");
		Assert.NotNull(run.WaitFor("ModalMessage/messageText", 10));
		Assert.Equal("引き継ぎエラー", Text("ModalCanvas/ModalMessage/titleText"));
		Assert.Equal("IDかパスワードが違います", Text("ModalCanvas/ModalMessage/messageText"));
		Assert.False(GlobalData.Get().IsTakeOver());
		Assert.NotNull(GameHost.Find("ModalCanvas/ModalModelChengeSelect"));
		Assert.Empty(UnityEngine.Engine.Exceptions);
	}
}
