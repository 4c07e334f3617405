using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// ルームのキャラの話 (お小遣いのレベルが上がった時の話・ひとこと)。タップで次へ、最後で閉じる
public class ModalRoomStory : ModalBase
{
	public class Data
	{
		public int group_id;
		public string word;

		public Data(int group_id, string word)
		{
			this.group_id = group_id;
			this.word = word;
		}
	}

	public Text nameText;
	public Text wordText;
	public GameObject levelUpObj;
	[SerializeField]
	private Button nextButton;

	private List<Data> datas;
	private int page;

	public static ModalRoomStory Open(Data data, bool isLevelUp, GameObject other = null)
	{
		return Open(new List<Data> { data }, isLevelUp, other);
	}

	public static ModalRoomStory Open(List<Data> datas, bool isLevelUp, GameObject other = null)
	{
		ModalRoomStory modal = ModalBase.Open<ModalRoomStory>("ModalRoomStory", other);
		modal.datas = datas;
		modal.levelUpObj.SetActive(isLevelUp);
		modal.nextButton.onClick.AddListener(modal.TouchNext);
		modal.SetPage(0);
		return modal;
	}

	private void SetPage(int page)
	{
		this.page = page;
		nameText.text = UnitGroupData.GetByGroupId(datas[page].group_id).name;
		wordText.text = datas[page].word;
	}

	public void TouchNext()
	{
		if (page + 1 < datas.Count) {
			SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
			SetPage(page + 1);
			return;
		}
		closeSe = SoundManager.SE.BUTTON_OK;
		Close();
	}
}
