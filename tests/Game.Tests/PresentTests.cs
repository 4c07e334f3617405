using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PresentTests
{
	const string Box = "ModalCanvas/ModalPresentBox/";
	const string Page2 = "{\"list\":[{\"id\":11,\"it\":2000,\"ui\":0,\"am\":1000,\"dc\":\"ランキングの報酬です\",\"dt\":\"2018-06-02 12:00:00\"},{\"id\":12,\"it\":1001,\"ui\":0,\"am\":3,\"dc\":\"ボム追加をもう一度\",\"dt\":\"2018-06-01 12:00:00\"}]}";

	/// <summary>The map's present button, as the missing Map scene would call it; then the box's first page.</summary>
	static (GameRun run, string data) OpenBox()
	{
		var data = GameRun.CopyServerData();
		var run = new GameRun(serverData: data).ThroughTitle();
		GameHost.Call("ModalPresentBox.Open", new[] { "0" });
		Assert.True(run.Until(() => Shown("present_list_view_").Length > 0, 10));
		return (run, data);
	}

	static void Serve(string data, string path, string answer) => File.WriteAllText(Path.Combine(data, path + ".json"), answer);

	static string[] Shown(string view) => GameHost.Find(Box + view).GetComponentsInChildren<PresentCell>()
		.OrderBy(c => c.Index).Select(c => c.NumLabel.text).ToArray();

	static void Receive(GameRun run, string label)
	{
		var cell = GameHost.Find(Box + "present_list_view_").GetComponentsInChildren<PresentCell>().First(c => c.NumLabel.text == label);
		cell.transform.Find("object_receive_button_").GetComponent<UnityEngine.UI.Button>().OnPointerClick(new PointerEventData(null));
		run.Wait(0.5f);
	}

	/// <summary>The limit message is up: its text, then OK.</summary>
	static void Refused(GameRun run, string word)
	{
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalMessage/okButton", 5));
		Assert.Contains("\"" + word + "が上限のため受け取れません\"", run.Screen());
		run.Tap("ModalCanvas/ModalMessage/okButton");
		run.Wait(1);
	}

	[Fact]
	public void TheBoxShowsTheServedPresentsAndOneReceivedGoesToThePlayerAndIntoTheHistory()
	{
		var (run, data) = OpenBox();
		using (run)
		{
			Assert.Contains("\"プレゼント数：12/200\"", run.Screen());
			Assert.Contains("\"1/2\"", run.Screen());
			Assert.Equal(new[] { "コイン×5000", "ボム追加×2", "ストアコイン×10", "おでん×3", "イベントポイント×100", "チョロ松×1",
				"APレベルMAX×1", "コイン×300", "コストなしスタート×1", "おそ松×1" }, Shown("present_list_view_"));
			uint money = GlobalData.Get().money;

			Receive(run, "コイン×5000");
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalPresentBoxGet/close", 10));
			Assert.Equal("ids=1", run.Server.LastBody["receive/present_box"]);
			Assert.Equal(money + 5000, GlobalData.Get().money);
			// the server's answers after the receipt
			Serve(data, "get/present_count", "{\"reserved\":11,\"reserved_max\":200,\"received\":1,\"received_max\":100}");
			Serve(data, "get/present_box_info", File.ReadAllText(Path.Combine(data, "get/present_box_info.json")).Replace("{\"id\":1,\"it\":2000,\"ui\":0,\"am\":5000,\"dc\":\"ログインボーナスです\",\"dt\":\"2018-06-12 12:00:00\"},", ""));
			Serve(data, "get/present_history", "{\"history\":[{\"id\":1,\"it\":2000,\"ui\":0,\"am\":5000,\"dc\":\"ログインボーナスです\",\"dt\":\"2018-06-13 09:00:00\"}]}");
			run.Tap("ModalCanvas/ModalPresentBoxGet/close");
			Assert.True(run.Until(() => run.Screen().Contains("\"プレゼント数：11/200\""), 10));
			run.Wait(1);
			Assert.DoesNotContain("コイン×5000", Shown("present_list_view_"));
			Assert.Equal(9, Shown("present_list_view_").Length);

			run.Tap(Box + "image_history_btn");
			Assert.True(run.Until(() => Shown("history_list_view_").Length == 1, 10));
			Assert.Contains("\"取得日：2018-06-13 09:00:00\"", run.Screen());
			Assert.Equal(money + 5000, GlobalData.Get().money);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void APresentOverItsLimitIsRefusedAndStaysAndReceivingAllTakesEveryPresentThatFits()
	{
		var (run, data) = OpenBox();
		using (run)
		{
			var g = GlobalData.Get();
			g.money = g.MONEY_MAX - 100;
			g.event_point[1] = g.EVENT_POINT_MAX;
			g.use_item_have_number[1001] = g.ITEM_HAVE_MAX;
			foreach (var label in new[] { "コイン×5000", "ボム追加×2", "イベントポイント×100" })
			{
				Receive(run, label);
				Refused(run, "アイテム");
			}
			Assert.DoesNotContain("receive/present_box", run.Server.Requests);
			Assert.Equal(10, Shown("present_list_view_").Length);
			long coin = g.getStoreCoin();
			int oden = g.getOden();

			run.Tap(Box + "button_receive_all_");
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalPresentBoxGet/close", 10));
			Assert.Equal("ids=3,4,6,7,9,10", System.Uri.UnescapeDataString(run.Server.LastBody["receive/present_box"]));
			Assert.Equal(g.MONEY_MAX - 100, g.money);
			Assert.Equal(g.ITEM_HAVE_MAX, g.use_item_have_number[1001]);
			Assert.Equal(g.EVENT_POINT_MAX, g.event_point[1]);
			Assert.Equal(coin + 10, g.getStoreCoin());
			Assert.Equal(oden + 3, g.getOden());
			Assert.Equal(1, g.use_item_have_number[1002]);
			Assert.True(g.UnitOpenFlag(2, 0));

			// nothing left that fits: the game's limit message names what is full
			Serve(data, "get/present_box_info", "{\"list\":[{\"id\":1,\"it\":2000,\"ui\":0,\"am\":5000,\"dc\":\"\",\"dt\":\"\"},{\"id\":2,\"it\":1001,\"ui\":0,\"am\":2,\"dc\":\"\",\"dt\":\"\"}]}");
			run.Tap("ModalCanvas/ModalPresentBoxGet/close");
			Assert.True(run.Until(() => Shown("present_list_view_").Length == 2, 10));
			run.Wait(1);
			run.Tap(Box + "button_receive_all_");
			Refused(run, "コイン");
			Assert.Equal("ids=3,4,6,7,9,10", System.Uri.UnescapeDataString(run.Server.LastBody["receive/present_box"]));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AnItemPresentGivenByKindCountsUnderItsItemCategory()
	{
		using var run = new GameRun("Empty");
		SentPresentList.GetInstance().SetSentPresentData(ItemData.Kind.BattleApLvMax, 0, 2, "", "", 0);
		SentPresentList.GetInstance().SentPresent(0, true);
		Assert.Equal(2, GlobalData.Get().use_item_have_number[1002]);
	}

	[Fact]
	public void ThePageButtonsFetchTheNextPageAndStopAtTheEnds()
	{
		var (run, data) = OpenBox();
		using (run)
		{
			Assert.Contains(Box + "button_page_left_ (button, off)", run.Screen());
			Serve(data, "get/present_box_info", Page2);
			run.Tap(Box + "button_page_right_");
			Assert.True(run.Until(() => Shown("present_list_view_").Length == 2, 10));
			Assert.Equal("page_no=2&limit=10", run.Server.LastBody["get/present_box_info"]);
			Assert.Equal(new[] { "コイン×1000", "ボム追加×3" }, Shown("present_list_view_"));
			Assert.Contains("\"2/2\"", run.Screen());
			Assert.Contains(Box + "button_page_right_ (button, off)", run.Screen());

			int asked = run.Server.Requests.Count;
			run.Tap(Box + "button_page_right_");
			run.Wait(1);
			Assert.Equal(asked, run.Server.Requests.Count);

			run.Tap(Box + "button_page_left_");
			run.Wait(1);
			Assert.Equal("page_no=1&limit=10", run.Server.LastBody["get/present_box_info"]);
			Assert.Contains("\"1/2\"", run.Screen());
			// the page selector's cell of page 2
			Assert.True(run.Tap(Box + "scroll_page_view_root_/Content/prefab_page_cell_(Clone)/text_number_#2"));
			Assert.True(run.Until(() => run.Screen().Contains("\"2/2\""), 10));
			Assert.Equal("page_no=2&limit=10", run.Server.LastBody["get/present_box_info"]);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
