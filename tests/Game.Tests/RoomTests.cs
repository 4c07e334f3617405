using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RoomTests
{
	const string Units = "RoomSceneManager/seriesView/unitsParent/", Slots = "RoomTeam/mSortieTeamParent/RoomDeckView(Clone)/sortieTeam0/";
	const string Story = "ModalCanvas/ModalRoomStory/", Resume = "ModalCanvas/ModalResumeCharaChange/";

	[Fact]
	public void TheRoomShowsItsTeamTakesRareOdenForWordsAndStoriesAndGivesPocketMoneyOnce()
	{
		using var run = new GameRun().ThroughTitle();
		var gd = GlobalData.Get();
		gd.rare_oden = 5;
		OpenRoom(run, 0);
		Assert.IsType<RoomUnit>(GameHost.Find(Units + "unit_1").GetComponent<SeriesUnit>());
		Assert.Null(GameHost.Find(Units + "unit_2"));
		Assert.Equal(("1", "2"), (Text("RoomSceneManager/mPocketMoney/lvText"), Text("RoomSceneManager/mPocketMoney/needText")));

		GiveOden(run);
		Assert.Equal((4, 29, 1), (gd.rare_oden, gd.pocket_money_exp, gd.pocket_money_lv));
		Assert.Contains(Text(Story + "wordText"), new[] { "今日もいい天気だね", "練習しようか" });
		Assert.Null(GameHost.Find(Story + "levelUpObj"));
		Assert.DoesNotContain("user/room_gift_oden", run.Server.Requests);
		run.Tap(Story + "nextButton");
		run.Wait(1);

		GiveOden(run);
		Assert.Equal((3, 2, 30), (gd.rare_oden, gd.pocket_money_lv, gd.pocket_money_exp));
		Assert.Equal("group_ids=[1,1]", WebUtility.UrlDecode(run.Server.LastBody["user/room_gift_oden"]));
		Assert.NotNull(GameHost.Find(Story + "levelUpObj"));
		Assert.Equal("部屋が少し広くなったね！", Text(Story + "wordText"));
		run.Tap(Story + "nextButton");
		Assert.Contains("一緒にがんばろう", Text(Story + "wordText"));
		run.Tap(Story + "nextButton");
		run.Wait(1);
		Assert.Null(GameHost.Find(Story + "wordText"));
		Assert.Equal(("2", "30"), (Text("RoomSceneManager/mPocketMoney/lvText"), Text("RoomSceneManager/mPocketMoney/needText")));

		Assert.True(run.Tap("RoomSceneManager/mUIMother"));
		Assert.NotNull(run.WaitFor("ModalItemGet/amountText", 10));
		Assert.Equal("×100", Text("ModalCanvas/ModalItemGet/amountText"));
		Assert.False(gd.is_receive_pocket_money);
		Assert.True(run.Tap("RoomSceneManager/mUIMother"));
		run.Wait(2);
		Assert.Single(run.Server.Requests, r => r == "user/room_pocket_money");
		Assert.Null(GameHost.Find("RoomSceneManager/mUIMother"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheRoomTeamKeepsOneToSlotNumMembersAndUnlocksASlotOnlyForEnoughStoreCoin()
	{
		using var run = new GameRun(serverData: SixOwned()).ThroughTitle();
		var gd = GlobalData.Get();
		var deck = SetTeam(0);
		var view = OpenTeam(run);
		Assert.Equal("Lv2", Text(Slots + "slot_0/levelText"));

		view.SortieUnitSwitch(0, 1, 0);
		Assert.Equal(new[] { 0, 1, -1, -1, -1 }, deck.sortie_unit_id);
		view.SortieUnitSwitch(0, 0, 0);
		Assert.Equal(new[] { 1, -1, -1, -1, -1 }, deck.sortie_unit_id);
		view.SortieUnitSwitch(0, 1, 0);
		Assert.Equal(new[] { 1, -1, -1, -1, -1 }, deck.sortie_unit_id);
		Assert.Equal("このメンバーは外せません", CloseMessage(run));
		foreach (int unit in new[] { 2, 3, 4 }) view.SortieUnitSwitch(0, unit, 0);
		Assert.Equal(new[] { 1, 2, 3, -1, -1 }, deck.sortie_unit_id);
		Assert.Equal("これ以上メンバーを追加できません", CloseMessage(run));

		Assert.Null(GameHost.Find(Slots + "slot_2/lockButton"));
		Assert.True(run.Tap(Slots + "slot_3/lockButton"));
		run.Tap("ModalCanvas/ModalSlotRelease/rightButton");
		Assert.Equal("ストアコインが足りません", CloseMessage(run));
		Assert.DoesNotContain("user/room_unlock_slot", run.Server.Requests);
		gd.store_coin_2 = 100;
		run.Tap("ModalCanvas/ModalSlotRelease/rightButton");
		Assert.NotNull(run.WaitFor("ModalItemRelease/afterText", 10));
		Assert.Equal((4, 5, 0L), (gd.room_slot_num, gd.room_slot_max, gd.getStoreCoin()));
		Assert.Null(GameHost.Find(Slots + "slot_3/lockButton"));
		Assert.NotNull(GameHost.Find(Slots + "slot_4/lockButton"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheResumeEditorListsOwnedCharactersInTheChosenOrderFiltersByRarityAndSavesTheChosenOne()
	{
		using var run = new GameRun(serverData: SixOwned()).ThroughTitle();
		var gd = GlobalData.Get();
		LoadResume(run);
		gd.sort_id = (int)TeamSceneManager.Sort.Level;
		Assert.Equal(new[] { "カラ松", "十四松", "一松", "おそ松", "トド松", "チョロ松" }, ResumeList(run));

		gd.rare_filter_values = new List<int> { (int)CharaRareFilterValue.THREE };
		bool saved = false;
		ModalResumeCharaChange.Open(() => saved = true);
		Assert.Equal(new[] { "チョロ松" }, Shown(Resume + "cellParent"));
		Assert.True(run.Tap(Resume + "cellParent/FormationCell(Clone)"));
		Assert.Equal("1003_202", gd.resumeData.chara_sprite_name);
		Assert.True(run.Tap(Resume + "backImageModeBtn"));
		var modal = GameHost.Find(Resume.TrimEnd('/')).GetComponent<ModalResumeCharaChange>();
		var patterns = GameHost.Find(Resume + "cellParent").GetComponentsInChildren<ResumeCellBackPattern>();
		Assert.Equal(8, patterns.Length);
		patterns[3].GetComponent<Button>().onClick.Invoke();
		Assert.Equal(3, modal.charaBackPattern.g_PatternId);
		Assert.True(run.Tap(Resume + "buttonSave"));
		run.Wait(1);
		Assert.True(saved);
		Assert.Equal(4, gd.resumeData.chara_back_id);
		Assert.Null(GameHost.Find(Resume + "cellParent"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheRoomListSortsAndFiltersOwnedCharactersInTheResumeEditorsOrder()
	{
		using var run = new GameRun(serverData: SixOwned()).ThroughTitle();
		var gd = GlobalData.Get();
		LoadResume(run);
		SetTeam(0);
		var view = OpenTeam(run);
		foreach (var rare in new[] { new List<int> { 0, 1, 2 }, new List<int> { 0, 2 } })
			foreach (TeamSceneManager.Sort sort in Enum.GetValues(typeof(TeamSceneManager.Sort)))
			{
				gd.sort_id = (int)sort;
				gd.rare_filter_values = rare;
				view.SortStart();
				Assert.Equal(ResumeList(run), Shown("RoomTeam/mListParent"));
			}
		gd.sort_id = (int)TeamSceneManager.Sort.Get;
		view.SortStart();
		Assert.Equal(new[] { "十四松", "トド松", "おそ松" }, Shown("RoomTeam/mListParent").Take(3));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AMovieWatchedToTheEndFromTheRoomsTelevisionGivesRareOden()
	{
		using var run = new GameRun().ThroughTitle();
		OpenRoom(run, 0);
		string id = AdfurikunAccessUtil.GetCoinGetID();
		AdfurikunMovieRewardUtility.SetPrepared(id);
		run.Wait(2);
		Assert.True(run.Tap("RoomSceneManager/mMovieButtonObj"));
		GameHost.Find("ModalCanvas/ModalSelectYesNo").GetComponent<ModalSelectYesNo>().TouchYes();
		run.Wait(1);
		Assert.False(RoomSceneManager.instance.ButtonEnable);
		AdfurikunMovieRewardUtility.FinishPlaying(id);
		Assert.NotNull(run.WaitFor("ModalMessage/messageText", 10));
		Assert.Equal("1日3回まで。本日はあと2回です", Text("ModalCanvas/ModalMessage/messageText"));
		Assert.Equal((1, 1), (GlobalData.Get().getOden(), GlobalData.Get().room_movie_data.user_count));
		Assert.Equal("1", Text("RoomSceneManager/mGiftRareOden/haveText"));
		Assert.Null(GameHost.Find("RoomSceneManager/mMovieButtonObj"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheRoomsCameraBackAndTeamButtonsAndTheResumeEditorsButtonsAndFilterWork()
	{
		using var run = new GameRun(serverData: SixOwned()).ThroughTitle();
		var gd = GlobalData.Get();
		OpenRoom(run, 0);
		Assert.Null(GameHost.Find("RoomSceneManager/CopyRightImage"));
		Assert.True(run.Tap("RoomSceneManager/mUICamera"));
		run.Wait(1);
		Assert.Single(Directory.GetFiles(run.DataDir, "ScreenShot_*.png"));
		Assert.True(run.Tap("RoomSceneManager/mUIParent/ButtonBack"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "Map", 5));
		SceneManager.LoadScene("Room");
		run.Wait(2);
		Assert.True(run.Tap("RoomSceneManager/mUIParent/ButtonRoomTeam"));
		Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "RoomTeam", 5));

		LoadResume(run);
		ModalResumeCharaChange.Open(null);
		Assert.True(run.Tap(Resume + "scalingBtn"));
		Assert.Equal(1, gd.resume_tutorial_flag);
		Assert.Null(GameHost.Find(Resume + "scalingBtn"));
		var name = gd.resumeData.chara_sprite_name;
		Assert.True(run.Tap(Resume + "motionChangeButton"));
		Assert.NotEqual(name, gd.resumeData.chara_sprite_name);
		run.Tap(Resume + "backImageModeBtn");
		Assert.Equal("1/2", Text(Resume + "pagingText"));
		Assert.True(run.Tap(Resume + "rightArrowObj"));
		Assert.Equal("2/2", Text(Resume + "pagingText"));
		Assert.True(run.Tap(Resume + "leftArrowObj"));
		Assert.Equal("1/2", Text(Resume + "pagingText"));
		Assert.True(run.Tap(Resume + "charaModeBtn"));
		Assert.Equal(6, Shown(Resume + "cellParent").Length);

		// the filter: one choice per value; rarity 3 only, by level
		Assert.True(run.Tap(Resume + "sortChangeBtn"));
		var screen = run.Screen();
		foreach (var (choices, n) in new[] { ("rareFilterButtons", 3), ("charaGroupFilterButtons", 7), ("attackTypeFilterButtons", 5), ("sortButtons", 11) })
			Assert.Equal(n, screen.Split('\n').Count(l => l.StartsWith("ModalCanvas/ModalCharaFilter/" + choices) && l.EndsWith("(button)")));
		const string Filter = "ModalCanvas/ModalCharaFilter/";
		Assert.True(run.Tap(Filter + "rareFilterButtons0"));
		Assert.Null(GameHost.Find(Filter + "rareFilterButtons0/CheckImage"));
		run.Tap(Filter + "rareFilterButtons2");
		run.Tap(Filter + "sortButtons3");
		Assert.True(run.Tap(Filter + "image_ok_btn"));
		run.Wait(1);
		Assert.Equal((int)TeamSceneManager.Sort.Level, gd.sort_id);
		Assert.Equal(new[] { (int)CharaRareFilterValue.THREE }, gd.rare_filter_values);
		Assert.Equal(new[] { "チョロ松" }, Shown(Resume + "cellParent"));
		// "all" checks every choice again
		run.Tap(Resume + "sortChangeBtn");
		Assert.True(run.Tap(Filter + "allCheckButton"));
		run.Tap(Filter + "image_ok_btn");
		run.Wait(1);
		Assert.Equal(6, Shown(Resume + "cellParent").Length);

		Assert.True(run.Tap(Resume + "buttonCancel"));
		run.Wait(1);
		Assert.True(run.Tap("ModalCanvas/ModalSelectYesNo/noButton"));
		run.Wait(1);
		Assert.Equal(name, gd.resumeData.chara_sprite_name);
		Assert.Null(GameHost.Find(Resume + "cellParent"));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The room team as the RoomTeam scene saved it, then the Room scene, the tutorial closed.</summary>
	static void OpenRoom(GameRun run, params int[] team)
	{
		SetTeam(team);
		SceneManager.LoadScene("Room");
		run.Wait(1);
		Assert.True(run.Tap("ModalCanvas/ModalCommonTutorial/nextButton"));
		run.Wait(1);
	}

	static SortieDeck SetTeam(params int[] team)
	{
		var deck = GlobalData.Get().GetRoomDeckData();
		for (int i = 0; i < team.Length; i++) (deck.sortie_unit_id[i], deck.sortie_unit_kind[i]) = (team[i], 0);
		return deck;
	}

	/// <summary>The RoomTeam scene is not in this code: its view as the scene holds it (with its display switch button), started as its manager would.</summary>
	static RoomFormationView OpenTeam(GameRun run)
	{
		var root = new GameObject("RoomTeam");
		new GameObject("DisplaySwitchButton").AddComponent<DisplaySwitchicon>().transform.SetParent(root.transform);
		var view = root.AddComponent<RoomFormationView>();
		view.Init();
		run.Wait(0.1f);
		return view;
	}

	/// <summary>Drags the rare oden onto a character and waits for it to be taken.</summary>
	static void GiveOden(GameRun run)
	{
		var gift = RoomSceneManager.instance.mGiftRareOden;
		var e = new PointerEventData(null) { position = GameHost.Find(Units + "unit_1").transform.position };
		gift.OnBeginDrag(e);
		gift.OnDrag(e);
		gift.OnEndDrag(e);
		run.Wait(2);
	}

	/// <summary>The resume (profile) as the resume menu reads it from the server.</summary>
	static void LoadResume(GameRun run)
	{
		bool done = false;
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.USER_RESUME), null, s => { GlobalData.Get().resumeData.SetData(new JSONObject(s)); done = true; });
		Assert.True(run.Until(() => done, 10));
	}

	/// <summary>The names the resume editor lists (opened and cancelled).</summary>
	static string[] ResumeList(GameRun run)
	{
		ModalResumeCharaChange.Open(null);
		var names = Shown(Resume + "cellParent");
		GameHost.Find(Resume.TrimEnd('/')).GetComponent<ModalResumeCharaChange>().TouchCancel();
		run.Wait(1);
		return names;
	}

	static string[] Shown(string parent) =>
		GameHost.Find(parent).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<FormationCell>()?.ud != null)
			.Select(t => t.GetComponent<FormationCell>().ud.name).ToArray();

	static string Text(string path) => GameHost.Find(path)?.GetComponent<Text>().text;

	static string CloseMessage(GameRun run)
	{
		var text = Text("ModalCanvas/ModalMessage/messageText");
		run.Tap("ModalCanvas/ModalMessage/close");
		run.Wait(1);
		return text;
	}

	/// <summary>Server answers where the player owns the six brothers (levels 2,5,1,3,4,1; got in the order 3,1,6,2,5,4), Choromatsu of rarity 3 and Jyushimatsu of 4.</summary>
	static string SixOwned()
	{
		var data = GameRun.CopyServerData();
		var units = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "user/unit.json")));
		int[] level = { 2, 5, 1, 3, 4, 1 }, got = { 3, 1, 6, 2, 5, 4 };
		units["unit_data"] = new JsonArray(Enumerable.Range(0, 6).Select(i => (JsonNode)new JsonObject { ["id"] = got[i], ["unit_id"] = i + 1, ["kind"] = 1, ["level"] = level[i], ["over_limit"] = 0 }).ToArray());
		File.WriteAllText(Path.Combine(data, "user/unit.json"), units.ToJsonString());
		var master = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "master/Unit.json"))).AsArray();
		foreach (var row in master.Where(r => (int)r["kind"] == 1 && (int)r["unit_id"] is 3 or 5)) row["rare"] = (int)row["unit_id"] == 3 ? 3 : 4;
		File.WriteAllText(Path.Combine(data, "master/Unit.json"), master.ToJsonString());
		return data;
	}
}
