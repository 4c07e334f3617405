using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 編成用のキャラセル (キャラ一覧・チームの枠)。タップで onTouch(ユニットID, 種別)
public class FormationCell : MonoBehaviour, IPointerClickHandler
{
	public Image charaImage;
	public Image typeImage;
	public Text levelText;
	public Text numberText;		// 編成中の番号
	public Button lockButton;	// 未解放の枠

	public UnitData ud { get; private set; }
	private Action<int, int> onTouch;

	// キャラクター表示切替ボタンでレベル表示を切り替える
	public void InitPlayerSwitcher(DisplaySwitchicon switcher)
	{
		switcher.onSwitch += SetDetailsMode;
		SetDetailsMode(switcher.isOn);
	}

	public void SetDetailsMode(bool isDetails)
	{
		levelText.gameObject.SetActive(isDetails);
	}

	/// <param name="isDrag">ドラッグで編成できるか</param>
	public void SetData(int unit_id, int kind, Action<int, int> onTouch, bool isDrag)
	{
		ud = GlobalData.Get().GetUnitData(unit_id, kind);
		this.onTouch = onTouch;
		charaImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaList, "chara_" + (kind + 1) + (unit_id + 1).ToString("D3") + "_l", "_" + (kind + 1) + "_" + (unit_id / 100 + 1));
		typeImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "AttackTypeIcon" + (int)ud.attack_type, "common_icon");
		typeImage.gameObject.SetActive(true);
		levelText.text = "Lv" + ud.level;
		lockButton.gameObject.SetActive(false);
		SetFormationNumber(-1);
		GetComponent<DragTeamCell>().enabled = isDrag;
	}

	// 空き枠 (isLock: 未解放)
	public void Clear(bool isLock)
	{
		ud = null;
		onTouch = null;
		charaImage.sprite = null;
		typeImage.gameObject.SetActive(false);
		levelText.text = string.Empty;
		lockButton.gameObject.SetActive(isLock);
		SetFormationNumber(-1);
	}

	/// <param name="no">編成の位置 (0~)。-1で非表示</param>
	public void SetFormationNumber(int no)
	{
		numberText.gameObject.SetActive(no >= 0);
		numberText.text = (no + 1).ToString();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onTouch != null) {
			onTouch(ud.id, ud.kind);
		}
	}
}
