using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	const string Coin = "ModalCanvas/ModalStoreCoinShop/cellParent/", Detail = "ModalCanvas/ModalCharaDetail/";

	static string Text(string path) => GameHost.Find(path).GetComponent<Text>().text;

	static void Command(GameRun run, string line)
	{
		var output = new StringWriter();
		run.Host.Command(line, output);
		Assert.Equal("", output.ToString());
	}

	// the player's rare oden, as the server answers it
	static GameRun RunWithOden(int oden)
	{
		var data = GameRun.CopyServerData();
		var path = Path.Combine(data, "user/coin.json");
		File.WriteAllText(path, File.ReadAllText(path).Replace("\"oden\":0", "\"oden\":" + oden));
		return new GameRun(serverData: data).ThroughTitle();
	}

	static OdenShopManager OdenShop(GameRun run)
	{
		Command(run, "scene Shop");
		run.Wait(0.5f);
		return Object.FindObjectOfType<OdenShopManager>();
	}

	// the list's cells in their order (clones share one path)
	static OdenItemInfoView[] Cells() =>
		GameObject.Find("OdenShopManager").GetComponentsInChildren<OdenItemInfoView>().OrderBy(c => c.transform.GetSiblingIndex()).ToArray();

	static string[] Titles() => Cells().Select(c => c.mTitle.text + " " + c.mPrice.text).ToArray();

	[Fact]
	public void TheCoinShopListsTheStoreItemsAndAPurchaseTheStoreDoesNotCompleteGrantsNoCoin()
	{
		using var run = new GameRun().ThroughTitle();
		var gd = GlobalData.Get();
		long coin = gd.getStoreCoin();
		Command(run, "call ModalStoreCoinShop.Open false");
		Assert.Equal("×10", Text(Coin + "coin_001/coinText"));
		Assert.Equal("¥600", Text(Coin + "coin_002/priceText"));
		Assert.Equal("×120", Text(Coin + "coin_003/coinText"));
		Assert.Null(GameHost.Find(Coin + "ios_coin_001"));

		Assert.True(run.Tap(Coin + "coin_002/buyButton"));
		Assert.True(run.Until(() => run.Server.Requests.Contains("payment/start"), 5));
		Assert.Contains("amount=600", run.Server.LastBody["payment/start"]);
		Assert.Contains("scene=5", run.Server.LastBody["payment/start"]);	// Map_Plus
		run.Wait(2);
		Assert.Equal(coin, gd.getStoreCoin());
		Assert.False(gd.NowNetWorkFlag);
		Assert.NotNull(GameHost.Find("ModalCanvas/ModalStoreCoinShop/close"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APurchaseTheStoreStandInCompletesGrantsItsPaidCoinsAndIsConsumed()
	{
		using var run = new GameRun();
		PurchasePlugin.Install();	// before the Title's purchase check
		run.ThroughTitle();
		var gd = GlobalData.Get();
		uint paid = gd.store_coin;
		Command(run, "call ModalStoreCoinShop.Open false");
		Assert.True(run.Tap(Coin + "coin_002/buyButton"));
		Assert.True(gd.NowNetWorkFlag);	// waits for the store
		Assert.Equal(gd.user_id, PurchasePlugin.Pending["coin_002"]);
		run.Wait(2);
		Assert.Equal(paid, gd.store_coin);

		Assert.True(PurchasePlugin.Complete("coin_002"));
		Assert.Equal(paid + 55, gd.store_coin);
		Assert.Contains("\"productId\":\"coin_002\"", Assert.Single(PurchasePlugin.Consumed));
		Assert.False(gd.NowNetWorkFlag);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ARunningCampaignAddsItsButtonWhichOpensTheCampaignBonuses()
	{
		using var run = new GameRun().ThroughTitle();
		GlobalData.Get().nowStoreItemCampaign = true;
		GlobalData.Get().campaignEndTime = new System.DateTime(2018, 6, 30, 23, 59, 0);
		Command(run, "call ModalStoreCoinShop.Open false");
		Assert.Equal("6/30(土) 23:59まで", Text(Coin + "CampaignBtn(Clone)"));
		Assert.True(run.Tap(Coin + "CampaignBtn(Clone)"));
		Assert.True(run.Until(() => run.Server.Requests.Contains("store/bonus_data"), 5));
		const string cell = "ModalCanvas/ModalIncentiveCampaign/cellParent/IncentiveCell(Clone)/";
		Assert.NotNull(run.WaitFor(cell + "countText", 5));
		Assert.Equal("1,000コイン", Text(cell + "iParent/Child0/TextName"));
		Assert.Equal("おまけはあと<size=38>3</size>回", Text(cell + "countText"));
		Assert.Equal("期間：2018/6/30(土) 23:59まで", Text("ModalCanvas/ModalIncentiveCampaign/periodText"));
		Assert.Null(GameHost.Find("ModalCanvas/ModalIncentiveCampaign/shopBtn"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheOdenShopListsItsGoodsByTabAndPageAndSellsACharacterAtItsDiscountPrice()
	{
		using var run = RunWithOden(100);
		OdenShop(run);
		Assert.Equal(new[] { "おそ松 50", "カラ松 100", "チョロ松 99,999" }, Titles());
		Assert.Equal("1/1", Text("OdenShopManager/mPageText"));
		Assert.True(run.Tap("OdenShopManager/mDekopin/mButton"));
		Assert.Equal("チョロ松 10", Titles()[0]);

		Assert.True(run.Tap("OdenShopManager/mNormalItemTab"));
		Assert.Equal(10, Cells().Length);
		Assert.Equal("1/2", Text("OdenShopManager/mPageText"));
		Assert.True(run.Tap("OdenShopManager/mPageNextButton"));
		Assert.Equal(new[] { "APレベルMAX3個 39" }, Titles());
		Assert.Equal("2/2", Text("OdenShopManager/mPageText"));

		Assert.True(run.Tap("OdenShopManager/mLimitedItemTab"));
		Cells()[1].TouchItem();
		run.Wait(0.5f);
		Assert.Equal("50", Text(Detail + "mNeedOden"));
		Assert.StartsWith("割引期間：2099/12/31", Text(Detail + "mLimitTime"));
		int exceed = GlobalData.Get().GetUnitData(0, 0).getExceedLevel();	// おそ松 is owned: the purchase breaks its limit
		Assert.True(run.Tap(Detail + "mBuyButton"));
		Assert.NotNull(run.WaitFor("ModalCanvas/ModalBonusGet", 5));
		run.Wait(1);
		Assert.Equal("おそ松", Text("ModalCanvas/ModalBonusGet/bonusLabel"));
		Assert.Equal("item_id=2", run.Server.LastBody["oden/dealings_purchase"]);
		Assert.Equal(50, GlobalData.Get().rare_oden);
		Assert.Equal(1u, OdenDealingsData.Instance.GetDataById(2).purchase_count);
		Assert.Equal(exceed + 1, GlobalData.Get().GetUnitData(0, 0).getExceedLevel());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheOdenShopRefusesTooLittleOdenAPastSalesPeriodAndASoldOutGoodWithoutSending()
	{
		using var run = RunWithOden(100);
		OdenShop(run);
		// the detail turns its buy button off; a press that still reaches the handler (the state changed while the detail showed) gets the game's error
		void Refused(string message)
		{
			run.Wait(0.5f);
			Assert.Contains(Detail + "mBuyButton (button, off)", run.Screen());
			Object.FindObjectOfType<ModalCharaDetail>().TouchBuy();
			Assert.NotNull(run.WaitFor("ModalCanvas/ModalMessage", 5));
			Assert.Contains(message, run.Screen());
			Assert.True(run.Tap("ModalCanvas/ModalMessage/okButton"));
			Assert.True(run.Tap(Detail + "close"));
			run.Wait(0.5f);
		}
		Cells()[2].TouchItem();
		Refused("おでんが足りません");
		Cells()[1].TouchItem();
		Assert.Equal("残り0個", Text(Detail + "mCountLimit"));
		Refused("購入できる数の上限です");
		// a good past its sales period: the list leaves it out; its detail as if kept open past the end
		var past = new OdenItemInfo();
		past.SetInfo(OdenDealingsData.Instance.GetDataById(16));
		ModalCharaDetail.Open(past);
		Refused("販売期間が終わりました");
		Assert.DoesNotContain("oden/dealings_purchase", run.Server.Requests);
		Assert.Equal(100, GlobalData.Get().rare_oden);
		Assert.Empty(Engine.Exceptions);
	}
}
