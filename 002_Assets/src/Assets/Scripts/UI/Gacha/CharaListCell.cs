/*
 * Fills one character-list button with its portrait and locks the button when the unit is not yet
 * open; SetData returns that open state.
 */
using UnityEngine;
using JsonParser;

public class CharaListCell : MonoBehaviour 
{


    [SerializeField]
    public UnityEngine.UI.Button charaListButton;

    [SerializeField]
    public GameObject lockImage;

    public bool SetData(int unit_id, int kind) {
        
        bool ret = true;

        UnityEngine.UI.Image unitImage = charaListButton.GetComponent<UnityEngine.UI.Image>();
        // Kind 0 and unit_id 4 give "chara_1005_l". The last argument groups units by hundreds, so
        // unit_id 150 with kind 0 gives "_1_2".
        var  resource_name = "chara_" + (kind + 1) + (unit_id + 1).ToString("D3") + "_l";

        unitImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaList, resource_name, "_" + (kind + 1) + "_" + (unit_id / 100 + 1));


        if(GlobalData.Get().UnitOpenFlag( unit_id,kind) == true ){
       
            lockImage.gameObject.SetActive(false);
            charaListButton.interactable = true;
            ret = true;

        }else{
            

            lockImage.gameObject.SetActive(true);
            charaListButton.interactable = false;
            ret = false;

        }
        return ret;

    }

}
