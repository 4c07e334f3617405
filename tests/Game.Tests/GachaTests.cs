using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GachaTests
{
	const string Scene = "GachaSceneManager/";
	const string Page = Scene + "uiList/scroll/Content/BeforPlayUI(Clone)/";

	/// <summary>The way into the Gacha scene that this code holds: the gacha button of the battle's loss tips, which loads the gacha settings.</summary>
	static void EnterGacha(GameRun run)
	{
		LoseTips.Open();
		Assert.True(run.Tap("ModalCanvas/LoseTipsPanel/gachaButton"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Gacha", 5));
		run.Wait(2);
	}

	static void Category(GameRun run, string category)
	{
		Assert.True(run.Tap(Scene + "buttonListParent/" + category + "/button"));
		run.Wait(2);
	}

	/// <summary>Taps the stage through the reveals (closing each overlap modal) until the result; the number of overlap modals.</summary>
	static int TapThrough(GameRun run)
	{
		int overlaps = 0;
		while (GameHost.Find(Scene + "gachaEndButton") != null)
		{
			Assert.True(Time.time < 600);
			run.Tap(Scene + "gachaEndButton");
			run.Wait(0.5f);
			if (run.Tap("ModalCanvas/ModalCharaOverlap/closeButton")) { overlaps++; run.Wait(0.5f); }
		}
		return overlaps;
	}

	static string Text(string path) => GameHost.Find(path)?.GetComponent<UnityEngine.UI.Text>().text;

	[Fact]
	public void TheOpenGachasAreListedWithTheirPricesAndOneNormalPlayOpensTheUnitTheServerGave()
	{
		using var run = new GameRun().ThroughTitle();
		EnterGacha(run);
		var screen = run.Screen();
		foreach (var category in new[] { "Rare", "Event", "Normal", "Ticket" }) Assert.Contains(Scene + "buttonListParent/" + category + "/button (button)", screen);
		Assert.Contains(Page + "singleButton \"50\" (button)", screen);
		Assert.Contains(Page + "multiButton \"500\" (button)", screen);
		Category(run, "Normal");
		Assert.Equal("1,000", Text(Page + "singleButton"));
		Assert.Equal("10,000", Text(Page + "multiButton"));
		Assert.False(GlobalData.Get().UnitOpenFlag(2, 0));
		// what a play shows stays hidden before it
		Assert.Null(GameHost.Find(Scene + "gachaEndButton") ?? GameHost.Find(Scene + "replayButton") ?? GameHost.Find(Scene + "afterMultiPlayUI") ?? GameHost.Find(Scene + "statusWindow/newIcon") ?? GameHost.Find(Scene + "CopyRightImage"));

		run.Tap(Page + "singleButton");
		Assert.True(run.Until(() => Text(Scene + "statusWindow/charaName") == "チョロ松", 10));
		Assert.Equal("exec=1&gacha_id=1&coin=1000", run.Server.LastBody["gacha/play_normal"]);
		Assert.Contains(Scene + "chara [chara_1003_g]", run.Screen());
		Assert.NotNull(GameHost.Find(Scene + "statusWindow/newIcon"));
		Assert.True(GlobalData.Get().UnitOpenFlag(2, 0));
		Assert.Equal(0, TapThrough(run));
		Assert.NotNull(GameHost.Find(Scene + "afterPlayUI"));

		run.Tap(Scene + "afterPlayUI/twitterButton");
		Assert.True(run.Until(() => run.Server.Requests.Contains("sns/check"), 5));
		Assert.True(File.Exists(Path.Combine(run.DataDir, "ScreenShot.png")));

		// a single rare play spends the 50 store coin the player has: one result
		run.Tap(Scene + "topButton");
		Category(run, "Rare");
		run.Tap(Page + "singleButton");
		Assert.True(run.Until(() => Text(Scene + "statusWindow/charaName") == "一松", 10));
		Assert.Equal("exec=1&gacha_id=1&store_coin=50", run.Server.LastBody["gacha/play_rare"]);
		// the answers' funds after each play: a replay is refused
		Assert.Equal((0u, 0L), (GlobalData.Get().money, GlobalData.Get().getStoreCoin()));
		TapThrough(run);
		run.Tap(Scene + "replayButton");
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalStoreCoinShop", 5));
		Assert.Single(run.Server.Requests, "gacha/play_rare");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TooLittleMoneyStoreCoinPointsOrTicketsOpensTheGamesOwnMessageAndNothingIsSpent()
	{
		using var run = new GameRun().ThroughTitle();
		EnterGacha(run);
		// 1,000 money, 50 store coin, no event points, one ticket
		Category(run, "Normal");
		run.Tap(Page + "multiButton");
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalShopMessage", 5));
		Assert.NotNull(GameHost.Find(Scene + "beforePlayUI"));
		run.Tap("ModalCanvas/ModalShopMessage/okButton");
		run.Wait(1);

		Category(run, "Rare");
		run.Tap(Page + "multiButton");
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalStoreCoinShop", 5));

		Category(run, "Event");
		run.Tap(Page + "singleButton");
		Assert.True(run.Until(() => Text("ModalCanvas/ModalMessage/messageText") == GameStrings.GetInstance().GetString("CANT_LOTTERY_GACHA_MESSAGE"), 5));

		Category(run, "Ticket");
		run.Tap(Page + "multiButton");
		Assert.True(run.Until(() => run.Screen().Contains(GameStrings.GetInstance().GetString("CANT_LOTTERY_TICKET_GACHA_MESSAGE")), 5));

		run.Wait(3);
		Assert.DoesNotContain(run.Server.Requests, r => r.StartsWith("gacha/play"));
		Assert.Equal((1000u, 50L), (GlobalData.Get().money, GlobalData.Get().getStoreCoin()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AUnitThePlayerHasLevelsUpInsteadOfOpeningAndATenPlayShowsTenResults()
	{
		var data = GameRun.CopyServerData();
		var coin = Path.Combine(data, "user", "coin.json");
		File.WriteAllText(coin, File.ReadAllText(coin).Replace("\"store_coin_free\":50", "\"store_coin_free\":500"));
		File.WriteAllText(Path.Combine(data, "gacha", "play_normal.json"), "{\"item_category\":100001,\"over_limit\":1}");
		using var run = new GameRun(serverData: data).ThroughTitle();
		EnterGacha(run);
		var g = GlobalData.Get();
		// units 0 and 1 are the player's
		Assert.Equal((true, true, false, false), (g.UnitOpenFlag(0, 0), g.UnitOpenFlag(1, 0), g.UnitOpenFlag(2, 0), g.UnitOpenFlag(3, 0)));

		Category(run, "Normal");
		run.Tap(Page + "singleButton");
		Assert.True(run.Until(() => Text(Scene + "statusWindow/charaName") == "おそ松", 10));
		Assert.Null(GameHost.Find(Scene + "statusWindow/newIcon"));
		Assert.Equal(1, g.GetUnitData(0, 0).getExceedLevel());
		Assert.Equal(1, TapThrough(run));
		Assert.NotNull(GameHost.Find(Scene + "afterPlayUI"));
		run.Tap(Scene + "topButton");

		Category(run, "Rare");
		run.Tap(Page + "multiButton");
		Assert.True(run.Until(() => GameHost.Find(Scene + "gachaEndButton") != null && run.Server.Requests.Contains("gacha/play_rare"), 10));
		Assert.Equal("exec=10&gacha_id=1&store_coin=500", run.Server.LastBody["gacha/play_rare"]);
		// 3 and 4 are new at their first draw; every later draw of a unit the player has is an overlap
		Assert.Equal(8, TapThrough(run));
		Assert.Equal((true, true), (g.UnitOpenFlag(2, 0), g.UnitOpenFlag(3, 0)));
		Assert.Equal((4, 2, 2, 1), (g.GetUnitData(0, 0).getExceedLevel(), g.GetUnitData(1, 0).getExceedLevel(), g.GetUnitData(2, 0).getExceedLevel(), g.GetUnitData(3, 0).getExceedLevel()));

		run.Tap(Scene + "afterMultiPlayUI/resultButton");
		var screen = run.Screen();
		Assert.Equal(10, Enumerable.Range(0, 10).Count(i => screen.Contains(Scene + "MultiGachaResult/cell" + i + "/button (button)")));
		Assert.Equal(new[] { 0, 2 }, Enumerable.Range(0, 10).Where(i => screen.Contains(Scene + "MultiGachaResult/cell" + i + "/NewIcon")));
		run.Tap(Scene + "MultiGachaResult/cell1/button");
		Assert.Equal("おそ松", Text("ModalCanvas/ModalCharaLevelUp/nameText"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ATenPlayWithAnItemFirstStillRevealsEveryUnitAfterIt()
	{
		var data = GameRun.CopyServerData();
		var coin = Path.Combine(data, "user", "coin.json");
		File.WriteAllText(coin, File.ReadAllText(coin).Replace("\"store_coin_free\":50", "\"store_coin_free\":500"));
		File.WriteAllText(Path.Combine(data, "gacha", "play_rare.json"), "[{\"item_category\":1001,\"amount\":1}" + string.Concat(Enumerable.Repeat(",{\"item_category\":100001,\"over_limit\":1}", 9)) + "]");
		using var run = new GameRun(serverData: data).ThroughTitle();
		EnterGacha(run);
		Category(run, "Rare");
		run.Tap(Page + "multiButton");
		Assert.True(run.Until(() => GameHost.Find(Scene + "gachaEndButton") != null, 10));
		// the item is no unit; each of the nine draws of unit 0 after it is an overlap
		Assert.Equal(9, TapThrough(run));
		run.Tap(Scene + "afterMultiPlayUI/resultButton");
		var screen = run.Screen();
		Assert.Equal(10, Enumerable.Range(0, 10).Count(i => screen.Contains(Scene + "MultiGachaResult/cell" + i + "/button (button)")));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDetailModalListsTheGachasUnitsFromTheServer()
	{
		using var run = new GameRun().ThroughTitle();
		EnterGacha(run);
		run.Tap(Page + "contentButton");
		Assert.True(run.Until(() => Object.FindObjectsOfType<GachaUnitCell>().Length == 6, 10));
		Assert.Equal("gacha_id=1&gacha_type=2", run.Server.LastBody["gacha/unit_list"]);
		Assert.Equal(2, Object.FindObjectsOfType<GachaRareListView>().Length);
		run.Tap(GameHost.PathOf(Object.FindObjectsOfType<GachaUnitCell>()[0].gameObject) + "/button");
		Assert.Contains(Text("ModalCanvas/ModalCharaLevelUp/nameText"), Enumerable.Range(0, 6).Select(i => GlobalData.Get().GetUnitData(i, 0).name));
		Assert.Empty(Engine.Exceptions);
	}
}
