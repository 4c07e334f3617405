using UnityEngine;
using UnityEngine.UI;

public class DailyMiniGameBonusEffectNumber : MonoBehaviour
{
	[SerializeField]
	private Image image_;

	private string number_file_name_ = "BonusNumber";

	/// <summary>
	/// 数字画像の名前(この後ろに数字が付く).
	/// </summary>
	public string NumberFileName
	{
		set { number_file_name_ = value; }
	}

	public void SetNumber(int num)
	{
		image_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, number_file_name_ + num, "/daily_minigame_effect_number");
		image_.SetNativeSize();
	}
}
