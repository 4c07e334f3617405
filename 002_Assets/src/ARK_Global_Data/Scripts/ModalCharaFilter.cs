/*
 * Shows a modal where the player picks one sort order and ticks rarity, character-group and
 * attack-type filter boxes, using the shared settings held by GlobalData. Open creates the modal,
 * points every button's click at this instance, then copies the stored sort id and filter values
 * onto the buttons and works out the "all" checkbox from them. Clicks only change button state.
 * GlobalData is written only in TouchFilter, which stores the chosen sort and checked values,
 * clears the strategy event filter, runs the caller's callback and closes. Closing through Close
 * leaves GlobalData as it was and plays the cancel sound.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalCharaFilter : ModalBase
{
    public List<FilterButton> rareFilterButtons;
    public List<FilterButton> charaGroupFilterButtons;
    public List<FilterButton> attackTypeFilterButtons;
    public List<SortButton> sortButtons;
    public CheckButton allCheckButton;
    /// <summary>
    /// Callback set by Open and run by TouchFilter after GlobalData has been updated; it may be
    /// null, which TouchFilter checks for.
    /// </summary>
    private Action onSortButton;

    /// <summary>
    /// Each of these Image fields gets its sprite in SetupImages, so every array element and single
    /// field must be assigned in the prefab.
    /// </summary>
    [SerializeField]
    private Image[] image_list_articles;
    [SerializeField]
    private Image[] image_list_checkbox_bg;
    [SerializeField]
    private Image[] image_list_checkbox_check;
    [SerializeField]
    private Image[] image_list_star;
    [SerializeField]
    private Image[] image_list_linedot;
    [SerializeField]
    private Image image_all_check_bg;
    [SerializeField]
    private Image image_all_check;
    [SerializeField]
    private Image image_modal_inside;
    [SerializeField]
    private Image image_ok_btn;
    [SerializeField]
    private Image image_ok_txt;

    public static void Open(Action onSortButton, GameObject other = null)
    {
        // If OpenOnce returns null, none of the setup below runs and the callback is not kept.
        ModalCharaFilter modalCharaFilter = ModalBase.OpenOnce<ModalCharaFilter>("ModalCharaFilter", other);

        if (modalCharaFilter != null)
        {
            modalCharaFilter.onSortButton = onSortButton;

            modalCharaFilter.SetupImages();

            // ソートボタンの初期化
            foreach (SortButton sortButton in modalCharaFilter.sortButtons)
            {
                sortButton.onClicked = new Action<GameObject>(modalCharaFilter.OnClickSortButton);
            }

            // フィルターボタンの初期化
            foreach (FilterButton button in modalCharaFilter.rareFilterButtons)
            {
                button.onClicked = new Action<GameObject>(modalCharaFilter.OnClickFiliterButton);
            }
            foreach (FilterButton button in modalCharaFilter.charaGroupFilterButtons)
            {
                button.onClicked = new Action<GameObject>(modalCharaFilter.OnClickFiliterButton);
            }
            foreach (FilterButton button in modalCharaFilter.attackTypeFilterButtons)
            {
                button.onClicked = new Action<GameObject>(modalCharaFilter.OnClickFiliterButton);
            }
            // The buttons must hold their stored states before RedrawAllCheckButton counts them,
            // so these init calls come first. The all-check handler is attached last, so it cannot
            // run during setup.
            modalCharaFilter.SortButtonSelectOne(GlobalData.Get().sort_id);
            modalCharaFilter.InitRareFilterButtons();
            modalCharaFilter.InitCharaGroupFilterButtons();
            modalCharaFilter.InitAttackTypeFilterButtons();

            modalCharaFilter.RedrawAllCheckButton();

            modalCharaFilter.allCheckButton.onClicked = new Action<GameObject>(modalCharaFilter.OnClickAllCheck);
        }
    }

    /// <summary>
    /// Loads each sprite by name from a team sheet. Images in the same array all get the same
    /// sprite.
    /// </summary>
    private void SetupImages()
    {
        for (int i = 0; i < image_list_articles.Length; i++)
        {
            image_list_articles[i].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "Article1", "team/team_new");
        }
        for (int i = 0; i < image_list_checkbox_bg.Length; i++)
        {
            image_list_checkbox_bg[i].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "CheckBox1", "team/team_new");
        }
        for (int i = 0; i < image_list_checkbox_check.Length; i++)
        {
            image_list_checkbox_check[i].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "Check1", "team/team_new");
        }
        for (int i = 0; i < image_list_star.Length; i++)
        {
            image_list_star[i].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "raritystar_01", "team/team");
        }
        for (int i = 0; i < image_list_linedot.Length; i++)
        {
            image_list_linedot[i].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "LineDot1", "team/team_new");
        }
        image_all_check_bg.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "ModalInside1", "team/team_new");
        image_all_check.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "Check1", "team/team_new");
        image_modal_inside.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "ModalInside1", "team/team_new");
        image_ok_btn.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "BtnM1", "team/team_new");
        image_ok_txt.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "OkBtnTxt", "team/team_new");
    }

    /// <summary>
    /// Ticks a button exactly when its value is in the stored list. Stored values with no matching
    /// button are ignored, and a value listed twice has no extra effect.
    /// </summary>
    public void InitRareFilterButtons()
    {
        foreach (FilterButton b in this.rareFilterButtons)
        {
            if (GlobalData.Get().rare_filter_values.Contains(b.GetValue()))
            {
                b.SetIsChecked(true);
            }
            else
            {
                b.SetIsChecked(false);
            }
        }
    }
    public void InitCharaGroupFilterButtons()
    {
        foreach (FilterButton b in this.charaGroupFilterButtons)
        {
            if (GlobalData.Get().chara_group_filter_values.Contains(b.GetValue()))
            {
                b.SetIsChecked(true);
            }
            else
            {
                b.SetIsChecked(false);
            }
        }
    }
    public void InitAttackTypeFilterButtons()
    {
        foreach (FilterButton b in this.attackTypeFilterButtons)
        {
            if (GlobalData.Get().attack_type_filter_values.Contains(b.GetValue()))
            {
                b.SetIsChecked(true);
            }
            else
            {
                b.SetIsChecked(false);
            }
        }
    }

    /// <summary>
    /// The all checkbox is ticked only when every filter button in all three groups is ticked. For
    /// example, with 5 rarity, 4 group and 3 attack buttons, maxCount is 12, so 11 ticked leaves it
    /// unticked. With all three lists empty, 0 == 0 and it is ticked.
    /// </summary>
    private void RedrawAllCheckButton()
    {
        int count = 0;
        count += this.rareFilterButtons.Where(b => b.IsChecked()).Count();
        count += this.charaGroupFilterButtons.Where(b => b.IsChecked()).Count();
        count += this.attackTypeFilterButtons.Where(b => b.IsChecked()).Count();

        int maxCount = 0;
        maxCount += this.rareFilterButtons.Count;
        maxCount += this.charaGroupFilterButtons.Count;
        maxCount += this.attackTypeFilterButtons.Count;

        this.allCheckButton.SetIsChecked((count == maxCount) ? true : false);
    }
    
    /// <summary>
    /// Copies the all-check button's current state onto every filter button in all three groups.
    /// The clicked object must carry a CheckButton component.
    /// </summary>
    public void OnClickAllCheck(GameObject go)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

        CheckButton checkButton = go.GetComponent<CheckButton>();
        if (checkButton.IsChecked())
        {
            this.rareFilterButtons.ForEach(b => b.SetIsChecked(true));
            this.charaGroupFilterButtons.ForEach(b => b.SetIsChecked(true));
            this.attackTypeFilterButtons.ForEach(b => b.SetIsChecked(true));
        }
        else
        {
            this.rareFilterButtons.ForEach(b => b.SetIsChecked(false));
            this.charaGroupFilterButtons.ForEach(b => b.SetIsChecked(false));
            this.attackTypeFilterButtons.ForEach(b => b.SetIsChecked(false));
        }
    }

    /// <summary>
    /// A filter click only recomputes the all checkbox. The button's own ticked state is left to
    /// FilterButton itself.
    /// </summary>
    public void OnClickFiliterButton(GameObject go)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
        RedrawAllCheckButton();
    }

    public void TouchFilter()
    {
        // Takes the first ticked sort button in list order. If none is ticked, sort_id is stored
        // as 0.
        SortButton sortButton = this.sortButtons.Where(b => b.IsChecked()).FirstOrDefault();
        GlobalData.Get().sort_id = sortButton != null ? sortButton.sortId : 0;

        // Values are gathered in button order into new lists. These lists replace the stored ones
        // below rather than being merged with them.
        List<int> filtered_rare = new List<int>();
        foreach (FilterButton b in this.rareFilterButtons)
        {
            if (b.IsChecked())
            {
                filtered_rare.Add(b.GetValue());
            }
        }
        List<int> filtered_chara_group = new List<int>();
        foreach (FilterButton b in this.charaGroupFilterButtons)
        {
            if (b.IsChecked())
            {
                filtered_chara_group.Add(b.GetValue());
            }
        }
        List<int> filtered_attack_type = new List<int>();
        foreach (FilterButton b in this.attackTypeFilterButtons)
        {
            if (b.IsChecked())
            {
                filtered_attack_type.Add(b.GetValue());
            }
        }

        // Applying this filter always leaves the strategy event filter at 0.
        if (GlobalData.Get().strategy_evnet_id_filter_values != 0)
        {
            GlobalData.Get().strategy_evnet_id_filter_values = 0;
        }

        GlobalData.Get().rare_filter_values = filtered_rare;
        GlobalData.Get().chara_group_filter_values = filtered_chara_group;
        GlobalData.Get().attack_type_filter_values = filtered_attack_type;

        // The callback runs after all GlobalData fields are written, so it sees the new sort and
        // filters, and it runs before the modal closes.
        if (this.onSortButton != null)
        {
            this.onSortButton();
        }
        // Calls base.Close directly so the OK sound set here is used instead of the cancel sound
        // that this class's Close override would set.
        closeSe = SoundManager.SE.BUTTON_OK;
        base.Close();
    }

    private void OnClickSortButton(GameObject go)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

        // If the clicked object is not one of sortButtons, sortId stays 0. SelectOne(0) then ticks
        // only buttons whose sortId is 0 and unticks the rest.
        int sortId = 0;
        foreach (SortButton b in this.sortButtons)
        {
            if (go.GetInstanceID() == b.gameObject.GetInstanceID())
            {
                sortId = go.GetComponent<SortButton>().sortId;
            }
        }
        SortButtonSelectOne(sortId);
    }

    /// <summary>
    /// Works like radio buttons: buttons whose sortId matches are ticked and all others unticked.
    /// Two buttons sharing an id are both ticked. If no id matches, none is ticked, and TouchFilter
    /// would then store 0.
    /// </summary>
    private void SortButtonSelectOne(int sortId)
    {
        foreach (SortButton b in this.sortButtons)
        {
            if (b.sortId == sortId)
            {
                b.SetIsChecked(true);
            }
            else
            {
                b.SetIsChecked(false);
            }
        }
    }

    /// <summary>
    /// The cancel path: it closes with the cancel sound and writes nothing to GlobalData, so
    /// changes to the buttons are dropped.
    /// </summary>
    public override void Close()
	{
		closeSe = SoundManager.SE.BUTTON_CANCEL;
		base.Close();
	}
}
