/*
 * Shows one received reward and, unless is_simulate is set, grants it while the modal is being
 * filled in. Both static openers set the item fields on a newly opened instance and then call
 * LoadData. LoadData takes the legacy path (kind and unit id) or the category path (itemCategory
 * above zero), sets the icon, the name×count label and the comment, and hands the reward to
 * GlobalData through ItemGet or CharaGet. When a character the player already owns is granted
 * again, CharaGet queues a follow-up overlap modal in modalAction, and Close shows that modal
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ValraLix;

/// <summary>
/// プレゼントボックスを開けた時のモーダル.
/// </summary>
public class ModalPresentGet : ModalBaseWithCallback
{
    /// <summary>
    /// アイコン
    /// </summary>
    public Image icon;

    /// <summary>
    /// 属性アイコン(カードのみ)
    /// </summary>
    public Image typeIcon;

    /// <summary>
    /// 説明文
    /// </summary>
    public Text description;

    /// <summary>
    /// 所持数表示
    /// </summary>
    public Text numLabel;

    /// <summary>
    /// リストで設定されているコメント
    /// </summary>
    // ReSharper disable once InconsistentNaming
    private string comment = string.Empty;
	/// <summary>
	/// どういったアイテムか
	/// </summary>
    private ItemData.Kind itemKind;
    /// <summary>
    /// キャラの場合のユニットid
    /// </summary>
    private int unitId;
    /// <summary>
    /// アイテムの個数
    /// </summary>
    private int num;
    /// <summary>
    /// アイテムのカテゴリ
    /// </summary>
    private int itemCategory;

    /// <summary>
    /// モーダルを開く行動
    /// </summary>
    private Action modalAction;

    private Action callback_opened_;
    private Action callback_closed_;

	/// <summary>
	/// Works like OpenWithCallback but takes no callbacks. The fields must be set before LoadData
	/// because it reads them, and the reward is granted right here, so each non-simulated call adds
	/// it again.
	/// </summary>
	public static ModalPresentGet Open(string comment, ItemData.Kind itemKind, int unit_id, int num, int category = 0, GameObject other = null, bool is_simulate = false)
    {
        var obj = ModalBase.Open<ModalPresentGet>("ModalPresentGet", other);

        obj.itemKind = itemKind;
        obj.unitId = unit_id;
        obj.num = num;
		obj.comment = comment;
        obj.itemCategory = category;

        obj.LoadData(is_simulate);

		return obj;
    }

    /// <summary>
    /// プレゼントボックスの受け取りモーダルを開く
    /// </summary>
    public static ModalPresentGet OpenWithCallback(string comment, ItemData.Kind itemKind, int unit_id, int num, GameObject other, bool is_simulate, Action callback_opened, Action callback_closed, int category = 0)
    {
        var obj = ModalBase.Open<ModalPresentGet>("ModalPresentGet", other);

        obj.itemKind = itemKind;
        obj.unitId = unit_id;
        obj.num = num;
        obj.comment = comment;
        obj.itemCategory = category;
        obj.callback_opened_ = callback_opened;
        obj.callback_closed_ = callback_closed;

        obj.LoadData(is_simulate);

        return obj;
    }
    #region ModalBaseWithCallback
    protected override void CallbackOpenedAnimation()
    {
        base.CallbackOpenedAnimation();
        if (null != callback_opened_)
        {
            callback_opened_();
        }
    }

    protected override void CallbackClosedAnimation()
    {
        base.CallbackClosedAnimation();
        if (null != callback_closed_)
        {
            callback_closed_();
        }
    }
    #endregion

    /// <summary>
    /// 表示情報をロード
    /// </summary>
    private void LoadData(bool is_simulate)
    {
        // The category path is used only when itemCategory is above zero; with the default
        // category of 0, the legacy kind and unit id decide the icon and name.
        int iKind = (int)itemKind;
        int iUnit_id = unitId;
        string iText = string.Empty;
        //新アイテム
        if (itemCategory > 0)
        {
            iText = LoadNewItemImage(is_simulate);
        }
        //旧アイテム
        else
        {
            Sprite texture = ItemData.GetDetailSprite(iKind,iUnit_id);
            icon.sprite = texture;
            iText = ItemData.GetName(iKind, iUnit_id);
            if (ItemData.IsChara(iKind))
            {
                // The character index passed to GetUnitData and CharaGet is the kind minus seven,
                // and the unit id is passed as one less than the stored value.
                int iKind2 = iKind - 7;
                //データベース変更
                UnitData iData = GlobalData.Get().GetUnitData(iUnit_id - 1, iKind2);
                typeIcon.gameObject.SetActive(true);
                typeIcon.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "AttackTypeIcon" + iData.attack_type.Get().ToString(), "common_icon");

                if (!is_simulate)
                {
                    // Each unit of num gets its own CharaGet call, so a count of 3 runs the
                    // owned-or-new check three times.
                    for (int i = 0; i < num; ++i)
                    {
                        CharaGet(iUnit_id - 1, iKind2);
                    }
                }             
            }
            else
            {
                if (!is_simulate)
                {
                    //---Item取得
                    ItemGet(itemKind, num);
                }
            }
        }


        numLabel.text = iText + "×" + num.ToString();

        description.text = comment;
    }

    /// <summary>
    ///新アイテム用＝カテゴリ管理ロード
    ///キャラの場合はカテゴリ管理で行わない
    /// </summary>
    /// <returns></returns>
    private string LoadNewItemImage(bool is_simulate)
    {
        int iCategory = itemCategory;
        int iUnit_id = unitId;
        // Name and sprite are looked up by category. For a character, the name is replaced by the
        // unit's own name only on the non-simulated branch, so a simulated open keeps the ItemData
        // name.
        string iText = ItemData.GetName(iCategory, iUnit_id);
        Sprite texture = ItemData.GetDetailSprite(iCategory, iUnit_id);

        //カテゴリが１０万２０万はキャラなのでこの処理は通らない
        bool itemFalg = true;
        icon.sprite = texture;

        if (ItemData.IsChara(iCategory))
        {
            itemFalg = false;
        }

        if (itemFalg && !is_simulate)
        {
            //---Item取得
            ItemGet(itemCategory, num);
        }
        else if ( !itemFalg && !is_simulate)
        {
            //---UnitAdd
            int iKind = (iCategory / 100000) - 1;   //10万と20万
            // For category 200005 this gives kind 200005/100000 - 1 = 1 and ID 5, so GetUnitData
            // receives index 4 and kind 1.
            int iID = iCategory % 100000;           //iD

            //データベース変更
            UnitData iData = GlobalData.Get().GetUnitData(iID - 1, iKind);
            iText = iData.name;

            for (int i = 0; i < num; i++)
            {
                CharaGet(iID - 1, iKind);
            }           
        }

        return iText;
    }

    /// <summary>
    /// アイテム取得
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="value"></param>
    private void ItemGet(ItemData.Kind kind, int value)
    {
        // Money and StoreCoin go to their own GlobalData counters; every other kind is added as an
        // item keyed by its integer value.
        if( kind == ItemData.Kind.Money )
        {
            GlobalData.Get().addMoney( value );
        }
        else if( kind == ItemData.Kind.StoreCoin )
        {
            GlobalData.Get().addStoreCoin_2( value );
        }
        else
        {
            GlobalData.Get().addItem( (int)kind , value );
        }
    }

    /// <summary>
    /// アイテム取得新ID用
    /// </summary>
    /// <param name="iCategory"></param>
    /// <param name="value"></param>
    private void ItemGet(int iCategory, int value)
    {
        // Category 2000 adds money, 3000 and 3002 both add store coins, and 4000 goes to addOden.
        // Any other category is stored as an item under the category number itself.
        if (iCategory == 2000)
        {
            GlobalData.Get().addMoney(value);
        }
        else if ((iCategory == 3000) || (iCategory == 3002))
        {
            GlobalData.Get().addStoreCoin_2(value);
        }
        else if (iCategory == 4000)
        {
            GlobalData.Get().addOden(value);
        }
        else
        {
            GlobalData.Get().addItem(iCategory, value);
        }
    }

    /// <summary>
    /// キャラクター取得
    /// </summary>
    /// <param name="unit_id"></param>
    /// <param name="kind"></param>
    private void CharaGet(int unit_id, int kind)
    {
        bool overlap = false;
        
        UnitData data = GlobalData.Get().GetUnitData(unit_id, kind);

        // A unit that is already opened goes through OverLevelUp, and the overlap modal is
        // scheduled with its result; a new unit is only opened. When num is above one, each repeat
        // overwrites modalAction, so only the last overlap modal is kept.
        if (GlobalData.Get().UnitOpenFlag(unit_id, kind))
        {
            overlap = GlobalData.Get().OverLevelUp(unit_id, kind ,true);
            modalAction = delegate
            {
                ModalCharaOverlap.Open(unit_id, kind, overlap, null, null);
            };
        }
        else
        {
            GlobalData.Get().UnitOpen(unit_id, kind, true);
        }
    }

    /// <summary>
    /// モーダルを閉じる
    /// </summary>
    public override void Close()
    {
        // A pending overlap modal is opened and cleared instead of closing. The first Close shows
        // it, and a later Close closes this modal through the base class.
        if (modalAction != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.playSe( SoundManager.SE.BUTTON_OK );
            modalAction();
            modalAction = null;
        }
        else
        {
            base.Close();
        }
    }
}
