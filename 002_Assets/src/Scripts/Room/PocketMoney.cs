using UnityEngine;
using UnityEngine.UI;

// お小遣いのレベルと次のレベルまでに要るおでんの表示
public class PocketMoney : MonoBehaviour
{
	public Text lvText;
	public Text needText;

	public void SetText(int lv)
	{
		lvText.text = lv.ToString();
	}

	public void SetTextNeedLvUp(int need)
	{
		needText.text = need.ToString();
	}
}
