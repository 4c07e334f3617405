/*
 * Displays story dialogue one message at a time with a speaker portrait and name, and advances
 * through StoryData on each OK press until no next entry exists. Open pauses the game and loads
 * the first entry, and then Init sets the speaker from that entry's group_id, so SetStoryData has
 * to run first. In memory-replay mode the skip button is shown and the back panel is darkened;
 * otherwise skip is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalStory : ModalBase {
    public Text textMessage;
    public Text naviName;
    public GameObject buttonOk;

    public GameObject naviSpriteObject;

    private StoryData.Data mStoryData;
    public GameObject mSkipButton;

    private void Init() {
        setId(mStoryData.group_id);
    }

    public static void Open(int iChapterId, int iStageId, int iEventId, GameObject iOther = null, bool iMemorie = false) {
        GlobalData.Get().pauseFlag = true;
        ModalStory modal = ModalBase.Open<ModalStory>("ModalStory", iOther);
        modal.SetStoryData(StoryData.GetData(iStageId, iChapterId, iEventId));
        modal.Init();
        if (iMemorie) {
            modal.setMemorie();
        } else {
            modal.mSkipButton.SetActive(false);
        }
    }

    public void SetStoryData(StoryData.Data aStoryData) {
        mStoryData = aStoryData;
        setMessage(mStoryData.text);
    }

    public void setMessage(string iMessage) {
        textMessage.text = iMessage;
    }

    public void setId(int iGroupId) {
        SetCharaImage(iGroupId);
    }

    /// <summary>
    /// キャラクター画像と名前を非表示にする
    /// </summary>
    private void HideCharaImage() {
        naviSpriteObject.SetActive(false);
        naviName.gameObject.SetActive(false);
    }
    private void setMemorie() {
        mSkipButton.SetActive(true);
        GameObject backpanel = gameObject.transform.FindChild("BackPanel").gameObject;
        Image backPanelImage = backpanel.GetComponent<Image>();
        backPanelImage.color = new Color(0.0f, 0.0f, 0.0f, 0.7f);
    }
    /// <summary>
    /// キャスト画像をセット
    /// </summary>
    /// <param name="chara_id">キャスト情報</param>
    private void SetCharaImage(int chara_id) {
        // Only ids 1 through 6 and 16 get a portrait; any other id hides the portrait and name and
        // returns. For id 3, the sprite name is sd_person_03 and the name key is
        // CHARACTER_NAME_03, both zero-padded to two digits.
        if (chara_id < 1 || 6 < chara_id) {
            // 16：妖精の泉観測班
            if (chara_id != 16) {
                 HideCharaImage();
                return;
            }
        }

        naviSpriteObject.SetActive(true);
        naviName.gameObject.SetActive(true);


        Image image = naviSpriteObject.GetComponent<Image>();
        image.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.SDPerson, "sd_person_" + chara_id.ToString("D2"));
        // SetNativeSize resizes the image to the new sprite, so portraits of different sizes keep
        // their own proportions.
        image.SetNativeSize();

        naviName.text = GameStrings.GetInstance().GetString(string.Format("CHARACTER_NAME_{0:00}", chara_id));
    }

    /// <summary>
    /// OKボタンアクション
    /// </summary>
    public void OnOkButton() {
        //次のデータを取得
        StoryData.Data storyData = StoryData.GetNextStory(mStoryData.stage_id, mStoryData.chapter_id, mStoryData.story_id, mStoryData.event_id);

        // 次のデータがなければ閉じる
        if (storyData.story_id > 0) {

			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

			//次のストーリーをセット
            mStoryData = storyData;

            //メッセージをセットする
            setMessage(mStoryData.text);
            setId(mStoryData.group_id);
            //ストーリー確認フラグ
            GlobalData.Get().story_open_flag[mStoryData.id] = 1;
        } else {
            closeSe = SoundManager.SE.BUTTON_OK;
            Close();
        }
    }
    public void TouchButtonSkip()
    {
        closeSe = SoundManager.SE.BUTTON_OK;
        Close();
    }
}
