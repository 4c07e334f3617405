/*
 * Confirms a dispatch entry with two actions: finishing it at once for store coins, or giving it
 * up. Open and SetData bind sprites, fill the cell view and texts, and choose the item or
 * character icon. Each touch handler opens a yes/no dialog, with mbTouch allowing one dialog at a
 * time and mbConnect blocking a second Yes. Both requests reload DispatchUserNowData from the
 * response and show a message. Closing that message closes this modal and runs the success or
 * failed callback. Finishing first checks the coin balance and opens the coin shop instead when it
 * is short.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

/*
  継続確認画面
*/
public class ModalDispatchContinue : ModalBase {

    public DispatchCellInfoView mDispatchCellView;

    public Text mReward;
    public Text mDescription;
    public Text mUseStoreCoin;

    public Image mItemIcon;
    public Image mCharaIcon;
    public Image mTypeIcon;

    private DispatchCellInfo mInfo;
    private Action mSuccessAction;
    private Action mFailedAction;
    /// <summary>
    /// Cached by SetData; shown in mUseStoreCoin, placed in the confirm message and sent as
    /// lost_amount.
    /// </summary>
    private int     mNeedStoreCoin;

    private bool    mbTouch;        //!< タッチしたかのフラグ
    private bool    mbConnect;      //!< 通信中かのフラグ


    public static void Open(DispatchCellInfo info, Action success = null, Action failed = null, GameObject other = null) {

        // OpenOnce can return null, and in that case no data is set.
        var modal = ModalBase.OpenOnce<ModalDispatchContinue>("ModalDispatchContinue",other);
        if(modal != null) {
            modal.SetData(info, success, failed);
        }
    }

    //! 指定のデータを設定する
    public void SetData(DispatchCellInfo info, Action success = null, Action failed = null) {
        //画像などinactiveな物も設定
        var comps = this.GetComponentsInChildren<SpriteReferenceSerializer>();
        foreach(var comp in comps) {
            comp.BindeSprite();
        }

        mInfo = info;
        // Cached before SetViewText, which formats it.
        mNeedStoreCoin = info.GetNeedStoreCoin();

        mSuccessAction = success;
        mFailedAction = failed;

        //!< セルの表示
        mDispatchCellView.SetData(info);

        //!< テキストの表示
        this.SetViewText();
    }

    //! テキストの内容設定
    private void SetViewText() {
        // Texts are optional and null-checked one by one, but the icon images used by SetItemIcon
        // are not.
        if (mInfo == null) {
            return;
        }

        if (mReward != null) {
            mReward.text = mInfo.GetItemText();
        }
        if (mDescription != null) {
            mDescription.text = mInfo.GetDescriptionText();
        }

        if (mUseStoreCoin != null) {
            // "#,0" adds thousands separators, so 1500 becomes "1,500".
            mUseStoreCoin.text = mNeedStoreCoin.ToString("#,0");
        }

        this.SetItemIcon();
    }

    //! アイテムアイコンの設定
    private void SetItemIcon() {

        Sprite icon_item = mInfo.GetItemIcon();
        // A character entry shows the type and character icons and hides the item icon; otherwise
        // only the item icon shows, and the type icon keeps its current state.
        if(mInfo.IsKindChara()) {
            mTypeIcon.gameObject.SetActive(true);
            mTypeIcon.sprite = mInfo.GetTypeIcon();
            mCharaIcon.sprite = icon_item;

            mItemIcon.gameObject.SetActive(false);
            mCharaIcon.gameObject.SetActive(true);
        }
        else {
            mItemIcon.sprite = icon_item;
            mItemIcon.gameObject.SetActive(true);
            mCharaIcon.gameObject.SetActive(false);
        }
    }

    #region タッチ

    //! 完了ボタンタッチ時
    public void TouchDispatchComp() {
        if (mbTouch) {
            return;
        }
        
        mbTouch = true;
        GameStrings game_strings = GameStrings.GetInstance();
        // The cached coin cost fills {0} of the confirm message.
        var modal = ModalSelectYesNo.Open(string.Empty, string.Format(game_strings.GetString("DISPATCH_COMP_SELECT_MESSAGE"), mNeedStoreCoin), null, null, false);
        modal.yesAct = () => {
            if (mbConnect) {
                return;
            }
            mbConnect = true;
            modal.CloseAnimation();

            // The balance is checked on the client before any request. When it is short, both
            // flags reset so the player can try again after the shop.
            if (GlobalData.Get().getStoreCoin() >= mNeedStoreCoin)
            {
                this.DispatchComp();
            }
            else
            {
                mbConnect = false;
                mbTouch = false;
                ModalStoreCoinShop.Open();
            }
        };
        // No clears only mbTouch; mbConnect cannot be set yet, because it is set only after Yes.
        modal.noAct = () => {
            mbTouch = false;
            modal.Close();
        };
    }

    //! 完了の通信
    private void DispatchComp() {
        Dictionary<string, string> getParams = new Dictionary<string, string>();
        getParams.Add("dispatch_list_no", mInfo.GetNo().ToString());
        getParams.Add("lost_amount", mNeedStoreCoin.ToString());
        // The first lambda handles a successful response and the second handles an error response.
        SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.DISPATCH_COMP), getParams, (string txt) => {
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.LEVELUP);

            //!< データ更新
            DispatchUserNowData.GetInstance().LoadFromJson(txt);

            //!< メッセージモーダル
            GameStrings game_strings = GameStrings.GetInstance();
            ModalMessage.Open(string.Empty, game_strings.GetString("DISPATCH_COMP_END_MESSAGE"), 
                () => {
                    this.CloseAnimation();
                    if (mSuccessAction != null) {
                        mSuccessAction();
                    }
                }
            );
        }, (string txt) => {
            GameStrings game_strings = GameStrings.GetInstance();
            JSONObject obj = new JSONObject(txt);
            JSONObject comment = obj.GetField("Comment");

            // The server's Comment field is shown with quotes and backslashes stripped, so
            // "\"Busy\"" becomes Busy; without it the generic retry message appears.
            string message = (comment == null) ? game_strings.GetString("ERROR_SUGGEST_RETRY_MESSAGE") : comment.ToString().Replace("\"", string.Empty).Replace("\\", string.Empty);
            ModalMessage.Open(game_strings.GetString("ERROR_CONNECTION_TITLE"), message, () => {
                this.CloseAnimation();
                if (mFailedAction != null) {
                    mFailedAction();
                }
            });
        });
    }


    //! 断念ボタンタッチ時
    public void TouchDispatchGiveup() {
        if (mbTouch) {
            return;
        }

        mbTouch = true;
        GameStrings game_strings = GameStrings.GetInstance();
        var modal = ModalSelectYesNo.Open(string.Empty, game_strings.GetString("DISPATCH_GIVEUP_SELECT_MESSAGE"));
        modal.yesAct = () => {
            if (mbConnect) {
                return;
            }
            mbConnect = true;

            // Unlike finishing, giving up needs no coin check, and the request starts before the
            // dialog closes.
            this.DispatchGiveup();
            modal.CloseAnimation();
        };
        modal.noAct = () => {
            mbTouch = false;
            modal.Close();
        };
    }

    //! 断念の通信
    private void DispatchGiveup() {
        Dictionary<string, string> getParams = new Dictionary<string, string>();
        getParams.Add("dispatch_list_no", mInfo.GetNo().ToString());
        SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.DISPATCH_GIVEUP), getParams, (string txt) => 
        {
            //!< データ更新
            DispatchUserNowData.GetInstance().LoadFromJson(txt);

            //!< メッセージモーダル
            GameStrings game_strings = GameStrings.GetInstance();
            ModalMessage.Open(string.Empty, game_strings.GetString("DISPATCH_GIVEUP_END_MESSAGE"), 
                () => {
                    this.CloseAnimation();
                    if (mSuccessAction != null) {
                        mSuccessAction();
                    }
                }
            );
        }, (string txt) => {
            // Both outcomes end by closing this modal; only the callback that runs differs.
            GameStrings game_strings = GameStrings.GetInstance();
            JSONObject obj = new JSONObject(txt);
            JSONObject comment = obj.GetField("Comment");
            string message = (comment == null) ? game_strings.GetString("ERROR_SUGGEST_RETRY_MESSAGE") : comment.ToString().Replace("\"", string.Empty).Replace("\\", string.Empty);

            ModalMessage.Open(game_strings.GetString("ERROR_CONNECTION_TITLE"), message, () => {
                this.CloseAnimation();
                if (mFailedAction != null) {
                    mFailedAction();
                }
            });
        });
    }

    #endregion タッチ
}
