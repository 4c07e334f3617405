/*
 * Shows one facility in a list and passes taps and long presses to optional callbacks with unit_id
 * and kind. SetImage needs unit_id set first, and Update then reads base_lv each frame, rewriting
 * the label only when the level changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListCellButton : MonoBehaviour
{
    public Image icon;
    public Text lvText;
    int drawLv;
    public System.Action<int, int> touchButton;
    public System.Action<int, int> longPress;
    public int kind;
    public int unit_id;

    public void TouchListCell()
    {
        if (touchButton != null) touchButton(unit_id, kind);
    }

    public void LongPressCell()
    {
        if (longPress != null) longPress(unit_id, kind);
    }

    public void SetImage()
    {
        // unit_id counts from zero, so unit_id 0 loads the sprite "facility_001_s".
        icon.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaSqueare, "facility_" + (unit_id+1).ToString("D3") + "_s", null);
        drawLv = GlobalData.Get().base_lv[unit_id];
        lvText.text = "Lv." + drawLv + "/10";
    }

    void Update()
    {
        if (drawLv != GlobalData.Get().base_lv[unit_id])
        {
            drawLv = GlobalData.Get().base_lv[unit_id];
            lvText.text = "Lv." + drawLv + "/10";
        }
    }

}
