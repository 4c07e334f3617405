using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests
{
	/// <summary>The Library scene after the Title flow, its notice of released voices closed.</summary>
	static (GameRun, LibrarySceneManager) Library(string serverData = null)
	{
		var run = new GameRun(serverData: serverData).ThroughTitle();
		run.Host.Command("scene Library", Console.Out);
		Assert.NotNull(run.WaitFor("ModalMessage/okButton", 5));
		Assert.Contains("\"新しいボイスが開放されました\"", run.Screen());
		run.Tap("ModalCanvas/ModalMessage/okButton");
		run.Wait(1);
		var library = UnityEngine.Object.FindObjectOfType<LibrarySceneManager>();
		return (run, library);
	}

	static void Press(Transform cell) => cell.GetComponentInChildren<Button>().onClick.Invoke();

	static int VoicesPlayed() => SoundManager.Instance.voiceAudioSource.GetComponents<AudioSource>().Length - 1;

	[Fact]
	public void TheSeriesListOpensASeriesWithItsOwnedCharactersAndStoryAndACharacterPlaysItsVoice()
	{
		var (run, library) = Library();
		using var _ = run;
		Assert.False(library.mConditionViewWindow.activeSelf);
		Assert.True(run.Tap("LibrarySceneManager/Header/listChangeButton"));
		Assert.True(library.seriesList.activeSelf);
		Assert.DoesNotContain("CharaGroupCell", run.Screen());
		// three series in the master data; the one whose first character is not shown is left out
		Assert.Equal(2, library.seriesListParent.GetComponentsInChildren<SeriesPanel>().Length);
		Assert.True(run.Tap("LibrarySceneManager/seriesList/seriesListParent/SeriesPanel(Clone)/seriesImage"));
		run.Wait(1);
		var screen = run.Screen();
		Assert.Contains("seriesView/backImage [battle_bg_series_bg_03]", screen);
		Assert.Contains("seriesView/unitsParent/unit_1/", screen);
		Assert.Contains("seriesView/unitsParent/unit_2/", screen);
		Assert.DoesNotContain("seriesView/unitsParent/unit_3/", screen);
		Assert.Contains("StoryButtonMenu/StoryButtons/Story01/Text", screen);
		Assert.DoesNotContain("StoryButtons/Story02/Text", screen);

		Assert.True(run.Tap("LibrarySceneManager/StoryButtonMenu/StoryButtons/Story01"));
		run.Wait(1);
		Assert.Contains("ModalStory/textMessage \"イベント開幕だ！\"", run.Screen());
		run.Tap("ModalCanvas/ModalStory/buttonOk");
		Assert.Contains("ModalStory/textMessage \"みんな、準備はいいか？\"", run.Screen());
		run.Tap("ModalCanvas/ModalStory/buttonOk");
		run.Wait(1);
		Assert.Null(GameHost.Find("ModalCanvas/ModalStory"));
		// the series' background is the last of the battle backgrounds: the next is the first
		Assert.True(run.Tap("LibrarySceneManager/seriesView/ButtonBGImgChange"));
		run.Wait(1);
		Assert.Contains("seriesView/backImage [battle_bg_01]", run.Screen());

		Assert.True(run.Tap("LibrarySceneManager/seriesView/ButtonBack"));
		Assert.False(library.seriesView.gameObject.activeSelf);
		Assert.True(library.seriesList.activeSelf);
		Assert.DoesNotContain("StoryButtonMenu", run.Screen());

		run.Tap("LibrarySceneManager/Header/listChangeButton");
		Assert.DoesNotContain("SeriesPanel", run.Screen());
		Assert.True(run.Tap("LibrarySceneManager/charaGroupList/charaGroupListParent/CharaGroupCell(Clone)"));
		Assert.DoesNotContain("CharaGroupCell", run.Screen());
		Assert.True(run.Tap("LibrarySceneManager/charaList/charaListParent/CharaListCell(Clone)/charaListButton"));
		Assert.Contains("LibrarySceneManager/charaNameText \"おそ松\"", run.Screen());
		library.TouchVoiceButton(0);
		Assert.Equal(1, VoicesPlayed());
		Assert.True(run.Tap("LibrarySceneManager/charaView/ButtonBack"));
		Assert.True(library.charaList.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OwnedCharactersAndReleasedVoicesOpenWhileLockedVoicesShowTheirCondition()
	{
		var (run, library) = Library();
		using var _ = run;
		var groups = library.charaGroupListParent;
		// groups 1 and 2 hold an owned character; group 3 holds none and stays locked
		Assert.True(groups.GetChild(0).GetComponentInChildren<Button>().interactable);
		Assert.False(groups.GetChild(2).GetComponentInChildren<Button>().interactable);

		Press(groups.GetChild(0));
		Press(library.charaListParent.GetChild(0));
		Assert.True(library.charaView.activeSelf);
		// condition met, not yet heard: the first play is reported, the voice plays and is released from then on
		library.TouchVoiceButton(1);
		Assert.Equal(1, VoicesPlayed());
		Assert.Equal(3, UserUnitVoices.Get(0, 0).VoiceLocks[1]);
		Assert.True(run.Until(() => run.Server.LastBody.ContainsKey("voice/first_play"), 5));
		Assert.Equal("kind=1&unit_id=1&voice_lock=2", run.Server.LastBody["voice/first_play"]);
		// released from now on: it plays without a request; a voice the character does not have: nothing
		library.TouchVoiceButton(1);
		library.TouchVoiceButton(2);
		Assert.Equal(1, VoicesPlayed());
		Assert.Single(run.Server.Requests, "voice/first_play");

		run.Tap("LibrarySceneManager/charaView/ButtonBack");
		run.Tap("LibrarySceneManager/charaList/ButtonBack");
		Press(groups.GetChild(1));
		Press(library.charaListParent.GetChild(0));
		Assert.Contains("LibrarySceneManager/charaNameText \"カラ松\"", run.Screen());
		// condition not met: its condition is shown and nothing plays
		run.Wait(1.5f);
		library.TouchVoiceButton(1);
		Assert.Equal(0, VoicesPlayed());
		run.Wait(1);
		var screen = run.Screen();
		Assert.Contains("ModalCondition/titleText \"攻撃ボイスの開放条件\"", screen);
		Assert.Contains("ModalCondition/conditionText \"ステージ3をクリアする\"", screen);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALockedCharactersCellDoesNotOpenAndALockedStoryDoesNot()
	{
		// Choromatsu, not owned, listed first in Osomatsu's group
		var data = GameRun.CopyServerData();
		var master = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "master/Unit.json"))).AsArray();
		var choro = master.First(r => (int)r["kind"] == 1 && (int)r["unit_id"] == 3);
		master.Remove(choro);
		choro["group_id"] = 1;
		master.Insert(0, choro);
		File.WriteAllText(Path.Combine(data, "master/Unit.json"), master.ToJsonString());
		var (run, library) = Library(data);
		using var _ = run;
		Assert.True(run.Tap("LibrarySceneManager/charaGroupList/charaGroupListParent/CharaGroupCell(Clone)"));
		Assert.Contains("CharaListCell(Clone)/charaListButton (button, off)", run.Screen());
		// neither the cell nor its button opens it
		Assert.True(run.Tap("LibrarySceneManager/charaList/charaListParent/CharaListCell(Clone)"));
		Assert.True(run.Tap("LibrarySceneManager/charaList/charaListParent/CharaListCell(Clone)/charaListButton"));
		Assert.False(library.charaView.activeSelf);
		Assert.True(library.charaList.activeSelf);

		run.Tap("LibrarySceneManager/charaList/ButtonBack");
		run.Tap("LibrarySceneManager/Header/listChangeButton");
		Assert.DoesNotContain("CharaListCell", run.Screen());
		run.Tap("LibrarySceneManager/seriesList/seriesListParent/SeriesPanel(Clone)/seriesImage");
		run.Wait(1);
		Assert.True(run.Tap("LibrarySceneManager/StoryButtonMenu/StoryButtons/Story02"));
		run.Wait(1);
		Assert.Null(GameHost.Find("ModalCanvas/ModalStory"));
		Assert.Empty(Engine.Exceptions);
	}
}
