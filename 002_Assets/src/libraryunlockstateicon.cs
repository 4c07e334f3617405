/*
 * Drives the library screen's voice button panel for the selected character. Awake caches the
 * cast-name label, the voice menu and up to seven voice buttons and "new" icons, tweens the menu
 * into place and hides them all. ChangeCharacter sets each button's sprite and icon from the
 * unit's voice unlock states and then refreshes the cast name, which it reads from the sibling
 * LibrarySceneManager. TouchVoiceMenuButton slides the menu between two x positions and shows or
 * hides the cast name. The mIsMenuOpen flag links these methods, since EnablePlayVoiceButton also
 * reads it to decide whether the name is visible.
 */
using UnityEngine;
using UnityEngine.UI;


public class LibraryUnlockStateIcon : MonoBehaviour
{
    /// <summary>
    /// Number of voice slots. Awake fills the button array up to this size, and ChangeCharacter and
    /// TouchVoiceMenuButton loop over the same seven slots.
    /// </summary>
    const int DataNum = 7;

	GameObject[]  mButtonVoice;
	GameObject[]  mIconVoice;
	GameObject mVoiceMenu;
    GameObject mCastName;
    int mVoiceCount;

	// Use this for initialization
	void Awake()
	{
		Debug.Log("aDatacount " + DataNum);
		mButtonVoice = new GameObject[DataNum];
		mIconVoice = new GameObject[DataNum];

		if (GameObject.Find("CastName") != null)
		{
			mCastName = GameObject.Find("CastName");
		}

		if (GameObject.Find("VoiceButtonMenu") != null ){
			mVoiceMenu = GameObject.Find("VoiceButtonMenu");
			// Bounces the menu to its resting position at x 840. TouchVoiceMenuButton uses the
			// same target.
			MyTween.Add( mVoiceMenu, 1f, 0f, MyTween.Loop.ONCE ).Move2D( new Vector2( 840f, 278f ) , new MyTween.Easing( MyTween.EaseBounceOut ) );
		}

		if (GameObject.Find("VoiceButtons") != null)
		{
            int count = 0;
			// Takes children in hierarchy order and stops after DataNum of them, so child index i
			// becomes voice slot i.
			foreach (Transform buf in GameObject.Find("VoiceButtons").transform)
			{
				Debug.Log("count " + count + "data" + buf);
				mButtonVoice[count] = buf.gameObject;
				count++;
				if (DataNum <= count)
				{
					break;
				}
			}
		}

		if (GameObject.Find("IconVoices") != null)
		{
			int count = 0;
			foreach (Transform buf in GameObject.Find("IconVoices").transform)
			{
				mIconVoice[count] = buf.gameObject;
				count ++;
			}
		}
		// Runs after both arrays are filled, so every button, icon and the menu start hidden.
		EnablePlayVoiceButton(false);
	}

	/**
	 * ボイスボタンたち有効化関数(Enable = 有効)
	 **/
	public void EnablePlayVoiceButton(bool iEnable)
	{
		//ボイスボタン出現
		for (int i = 0; i < mButtonVoice.Length; i++)
		{
			mButtonVoice[i].SetActive(iEnable);
		}

		//New!!アイコン出現
		for (int i = 0; i < mIconVoice.Length; i++)
		{
			mIconVoice[i].SetActive(iEnable);
		}

		mVoiceMenu.SetActive(iEnable);
        // Shows the name only while the menu is enabled and mIsMenuOpen is false, which is the
        // state TouchVoiceMenuButton leaves after it slides the menu out.
        mCastName.SetActive(!mIsMenuOpen && mVoiceMenu.activeSelf);
	}

    /**
     * CastNameを閉じる
     **/
    public void ClosemCastName()
    {
        mCastName.SetActive(false);
    }

    public void CloseNewIcon(int iType)
    {
        mIconVoice[iType].SetActive(false);
    }

    /// <summary>
    /// キャラクターを変更する
    /// </summary>
    /// <param name="iKind"></param>
    /// <param name="iUnitId"></param>
    /// <param name="iCloseMenu"></param>
    public void ChangeCharacter(int iKind , int iUnitId , bool iCloseMenu = true )
    {

        mVoiceCount = 0;
        //ユニットデータ取得用
        UnitData unit_data = transform.GetComponent<LibrarySceneManager>().GetNowUnitData();

        // Each slot gets a button sprite and an icon state. Enemy units show "voice_NN" or
        // "voice_none". Other units use the lock state: 3 shows the unlocked voice with no icon, 2
        // also shows the "voice_new" icon, and 1 shows the lock sprite with the icon hidden. A
        // rare voice adds "_r", so a rare voice in slot 0 gets "voice_01_r".
        for (int i = 0; i < 7; i++)
        {
            BattleVoices.Data aData = BattleVoices.Get(iKind, iUnitId);

            if (iKind == (int)GameConstants.BattleVoiceKind.ENEMY)
            {
                mIconVoice[i].SetActive(false);
                if (aData.VoiceId[i] > 0)
                {
                    mButtonVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, (string.Format("voice_{0:00}", i + 1)));
                }else{
                    mButtonVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, ("voice_none"));
                }
            }
            else
            {
                UserUnitVoices.Data aVoiceData = UserUnitVoices.Get(iUnitId, iKind);
                //ボイスロックがない場合は非表示にする
                if (aVoiceData.VoiceLocks == null || aData.VoiceId[i] <= 0)
                {
                    mIconVoice[i].SetActive(false);
                    mButtonVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, ("voice_none"));
                    ++mVoiceCount;
                }
                else
                {
                    string aRStr = string.Empty;
                    if (Voices.Get(aData.VoiceId[i]).Rare == 1)
                    {
                        aRStr = "_r";
                    }

                    //もったいないバージョン
                    if (aVoiceData.VoiceLocks[i] == 3)
                    {
                        mIconVoice[i].SetActive(false);
                        mButtonVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, (string.Format("voice_{0:00}{1}", i + 1, aRStr)));
                    }
                    //NEW!バージョン
                    else if (aVoiceData.VoiceLocks[i] == 2)
                    {
                        mIconVoice[i].SetActive(true);
                        mIconVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, ("voice_new"));
                        mButtonVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, (string.Format("voice_{0:00}{1}", i + 1, aRStr)));
                    }
                    //Lockバージョン
                    else if (aVoiceData.VoiceLocks[i] == 1)
                    {
                        mIconVoice[i].SetActive(false);
                        mIconVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, ("library_lock"));
                        mButtonVoice[i].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Librlary, ("voice_lock" + aRStr) );
                    }
                    ++mVoiceCount;
                }
            }

        }
        // Refreshes the name label for the unit that LibrarySceneManager currently reports.
        ChangeCastName(unit_data.group_id);
    }

    /**
     * ボイスメニュー開け閉めボタン
     **/
    public void TouchVoiceMenuButton()
    {
        mVoiceCount = 0;
               //ユニットデータ取得用
        UnitData unit_data = transform.GetComponent<LibrarySceneManager>().GetNowUnitData();

        // The loop always runs seven times, so MoveX is 7 and the open target is x = 840 - 90*7 =
        // 210.
        for (int i = 0; i < 7; i++)
        {
            ++mVoiceCount;
        }
        float MoveX = mVoiceCount;
        Debug.Log(mVoiceMenu);
        if (mIsMenuOpen)
        {
            MyTween.Add(mVoiceMenu, 1f, 0f, MyTween.Loop.ONCE).Move2D(new Vector2(840f - 90f * MoveX, 278f) , new MyTween.Easing(MyTween.EaseBounceOut));
            mCastName.SetActive(true);
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
            ChangeCastName(unit_data.group_id);
        }
        else
        {
            MyTween.Add(mVoiceMenu, 1f, 0f, MyTween.Loop.ONCE).Move2D(new Vector2(840f, 278f) , new MyTween.Easing(MyTween.EaseBounceOut));

            mCastName.SetActive(false);
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
        }
        // Flipped after the tween, so the next press takes the other branch.
        mIsMenuOpen = !mIsMenuOpen;
    }

    /// <summary>
    /// キャラクター名を変更する
    /// </summary>
    /// <param name="iGroupId"></param>
    private void ChangeCastName(int iGroupId)
    {
        string aCastName = string.Empty;

        // Group ids start at 1. For example, group 3 gives index 2, "CAST_CHOROMATSU". Group 17
        // gives index 16, which is not below the table length of 16, so the label is set to an
        // empty string.
        int aIndex = iGroupId - 1;
        if (aIndex < CastName.Length)
        {
            aCastName = GameStrings.GetInstance().GetString(CastName[aIndex]);
        }
        mCastName.GetComponent<Text>().text = aCastName;

    }

    /// <summary>
    /// Starts true, so the first TouchVoiceMenuButton press slides the menu out and shows the cast
    /// name.
    /// </summary>
    bool mIsMenuOpen = true;

    string[] CastName = { "CAST_OSOMATSU",      //   おそ松
							"CAST_KARAMATSU",    //   カラ松
							 "CAST_CHOROMATSU",  //   チョロ松
							 "CAST_ICHIMATSU",   //   一松
							"CAST_JUSHIMATSU",   //  十四松
							"CAST_TODOMATSU",      //   トド松
							"CAST_MATSUZOU",    //   松造
							"CAST_MATSUYO",    //   松代
							"CAST_HIJIRISAWA",
							"CAST_CHIBITA",
							"CAST_ESPERNYANKO",     //  エスパーニャンコ
							"CAST_HATABOU",     //   旗坊
							"CAST_DEKAPAN",     //   デカパン
							"CAST_DAYON",       //     ダヨーン
							"CAST_TOTOKO",      //    トト子
							"CAST_IYAMI"};    //   イヤミ

}
