/*
 * Shows one unit in a gacha result. SetData sets the portrait, rarity and attack-type sprites and
 * the new marker, and it remembers the unit so that a later tap opens the level-up modal for it in
 * gacha result mode.
 */
using UnityEngine;
using JsonParser;

public class GachaUnitCell : MonoBehaviour 
{
    
    [SerializeField]
    public UnityEngine.UI.Image UnitImage;

    [SerializeField]
    public UnityEngine.UI.Image RareImage;

    [SerializeField]
    public UnityEngine.UI.Image TypeImage;

    [SerializeField]
    public GameObject NewIcon;
        
    private int UnitId;
    private int Kind;


    public void SetData(int unit_id, int kind, int RareStar, bool iIsNew, int attack_type) {
        
        UnitId = unit_id;
        Kind = kind;

        
        // Uses the same naming as the list portrait but with a "_c" suffix, so kind 1 and unit_id
        // 0 give "chara_2001_c".
        var resource_name =  "chara_" + (kind + 1).ToString() + (unit_id + 1).ToString("D3") + "_c" ;
     
        UnitImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaCircle, resource_name, "_" + (kind + 1) + "_" + (unit_id / 100 + 1));

        // RareStar is zero-padded to two digits, so 3 becomes "raritystar_03".
        RareImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Team, "raritystar_" + RareStar.ToString("D2") ,null);

        TypeImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "AttackTypeIcon" + attack_type, "common_icon");

        NewIcon.SetActive( iIsNew );
    }



    public void OnTap_Button()
    {
        ModalCharaLevelUp.OpenGachaResultMode(UnitId, Kind);
    }
}
