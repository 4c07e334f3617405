/*
 * Plays a timed result cutscene for a dispatch, either at departure or at return, and then hands
 * off to a result dialog and the map scene. A comma-separated text asset is parsed into per-target
 * timelines (home, sun, cannon, one per character, and an end timer), each a StagingBase whose
 * entries are sorted by time and fired as the accumulated frame time passes them.
 * DispatchResultSceneManager builds these lists in Start, calls Init on each, and ticks them all
 * every frame until every one reports IsEnd. After that, a small phase counter drives the ending
 * effect, waits for a tap, opens the result dialog and finally loads the map. A skip button forces
 * every timeline to its end at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shared contract for one timeline: callers build entries first, call Init once, then call Update
/// each frame until IsEnd returns true; ForceEnd jumps straight to the ended state.
/// </summary>
public abstract class StagingBase
{
	/// <summary>
	/// Index of the next entry to fire; entries below it have already fired, and a value at or past
	/// the entry count means the timeline has ended.
	/// </summary>
	protected int mState;
	/// <summary>
	/// Seconds accumulated from the deltaTime values passed to Update; each entry fires once this
	/// reaches its time.
	/// </summary>
	protected float mTimer;
	public abstract void Init();
	public abstract void Update(float deltaTime);
	public abstract void ForceEnd();
	public abstract bool IsEnd();
}

// 終了
public class StagingEnd : StagingBase
{
	struct Data
	{
		public float mSecond;
	}

	List<Data> mDataList = new List<Data>();

	public StagingEnd SetData(float second)
	{
		Data tData = new Data();
		tData.mSecond = second;
		mDataList.Add(tData);
		return this;
	}
	
	/// <summary>
	/// Sorting by time lets Update walk the entries with a single index; List.Sort is not stable,
	/// so entries that share a time may fire in either order.
	/// </summary>
	public override void Init()
	{
		mTimer = 0;
		
		// ソートする
		mDataList.Sort((Data x, Data y) =>
		{
			if (x.mSecond < y.mSecond)
			{
				return -1;
			}
			else if (x.mSecond > y.mSecond)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		});
	}

	public override void Update(float deltaTime)
	{
		mTimer += deltaTime;

		// Fires every entry whose time has been reached, so a long frame can pass several at once:
		// with entries at 0.5, 1.0 and 1.2 and the timer going from 0.9 to 1.3, the index moves
		// past both 1.0 and 1.2 in one call.
		while (!IsEnd() && mTimer >= mDataList[mState].mSecond)
		{
			mState++;
		}
	}

	public override void ForceEnd()
	{
		mState = mDataList.Count;
	}

	/// <summary>
	/// This timeline performs no action; the scene waits for every timeline to end, so its latest
	/// END time holds the cutscene open that long, and with no END lines it counts as ended at
	/// once.
	/// </summary>
	public override bool IsEnd()
	{
		return mState >= mDataList.Count;
	}
}


// キャラクター
public class StagingChara : StagingBase
{
	/// <summary>
	/// Each value picks one Action method in Update; every one except Reverse needs at least one
	/// argument in mArgs.
	/// </summary>
	public enum eActionType
	{
		Animation,
		Emotion,
		Disp,
		Voice,
		Reverse,
	}

	struct Data
	{
		public float mSecond;
		public eActionType mActionType;
		/// <summary>
		/// Values come from the text data; only the first element is used by the actions.
		/// </summary>
		public int[] mArgs;
		/// <summary>
		/// Animation speed handed to the unit; entries added through SetData leave it at 0, and
		/// that 0 is passed on as is.
		/// </summary>
		public float mSpeed;
	}

	UnitDispatch mUnit;

	List<Data> mDataList = new List<Data>();

	public StagingChara SetUnit(UnitDispatch unit)
	{
		mUnit = unit;
		return this;
	}

	public StagingChara SetData(float second, eActionType type, params int[] args)
	{
		Data tData = new Data();
		tData.mSecond = second;
		tData.mActionType = type;
		tData.mArgs = args;
		mDataList.Add(tData);
		return this;
	}

	public StagingChara SetData2(float second, eActionType type, float changeSpeed, params int[] args)
	{
		Data tData = new Data();
		tData.mSecond = second;
		tData.mActionType = type;
		tData.mArgs = args;
		tData.mSpeed = changeSpeed;
		mDataList.Add(tData);
		return this;
	}

	public int GetDataCount()
	{
		return mDataList.Count;
	}
	
	/// <summary>
	/// Besides resetting the index and the timer, this hides the unit until a Disp entry shows it
	/// again, so SetUnit must have been called before Init.
	/// </summary>
	public override void Init()
	{
		mState = 0;
		mTimer = 0;
		mUnit.gameObject.SetActive(false);
		
		// ソートする
		mDataList.Sort((Data x, Data y) =>
		{
			if (x.mSecond < y.mSecond)
			{
				return -1;
			}
			else if (x.mSecond > y.mSecond)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		});
	}

	public override void Update(float deltaTime)
	{
		// When the unit is missing or its GameObject has been destroyed, the timeline is ended
		// rather than acting on it.
		if (mUnit == null || mUnit.gameObject == null)
		{
			ForceEnd();
			return;
		}
		
		mTimer += deltaTime;

		// The Action methods read mDataList[mState], so mState must only be incremented after the
		// switch has run.
		while (!IsEnd() && mTimer >= mDataList[mState].mSecond)
		{
			Data tData = mDataList[mState];
			
			switch (tData.mActionType)
			{
				case eActionType.Disp: ActionDisp(); break;
				case eActionType.Emotion: ActionEmotion(); break;
				case eActionType.Animation: ActionAnimation(); break;
				case eActionType.Voice: ActionVoice(); break;
				case eActionType.Reverse: ActionReverse(); break;
			}

			mState++;
		}
	}

	public override void ForceEnd()
	{
		mUnit.isPause = true;
		mState = mDataList.Count;
	}

	public override bool IsEnd()
	{
		return mState >= mDataList.Count;
	}


	/// <summary>
	/// A first argument of 0 hides the unit; any other value shows it.
	/// </summary>
	void ActionDisp()
	{
		Data tData = mDataList[mState];
		if (tData.mArgs.Length >= 1)
		{
			mUnit.gameObject.SetActive(tData.mArgs[0] != 0);
		}
	}

	void ActionEmotion()
	{
		Data tData = mDataList[mState];
		if (tData.mArgs.Length >= 1)
		{
			mUnit.SetEmotion((Emotion.eType)tData.mArgs[0]);
		}
	}

	/// <summary>
	/// Speed is set before the state change so that the new state starts at that speed.
	/// </summary>
	void ActionAnimation()
	{
		Data tData = mDataList[mState];
		if (tData.mArgs.Length >= 1)
		{
			mUnit.iSpeed = tData.mSpeed;
			mUnit.SetState(tData.mArgs[0]);
		}
	}

	void ActionVoice()
	{
		Data tData = mDataList[mState];
		if (tData.mArgs.Length >= 1)
		{
			mUnit.PlayVoice(tData.mArgs[0]);
		}
	}

	void ActionReverse()
	{
		Data tData = mDataList[mState];
		mUnit.Reverse();
	}
}


// ホーム
public class StagingHome : StagingBase
{
	public enum eActionType
	{
		Bound,
		Shake,
		Emotion,
	}

	struct Data
	{
		public float mSecond;
		public eActionType mType;
		public float mAnimeTime;
		public int mEmotion;
	}

	HomeDispatch mHome;
	List<Data> mDataList = new List<Data>();
	
	public StagingHome SetHome(HomeDispatch home)
	{
		mHome = home;
		return this;
	}
	
	/// <summary>
	/// With only a time given, the entry is a Bound entry, and its animation time of 0 is never
	/// read for that type.
	/// </summary>
	public StagingHome SetData(float second, eActionType type = eActionType.Bound, float animeTime = 0)
	{
		Data tData = new Data();
		tData.mSecond = second;
		tData.mType = type;
		tData.mAnimeTime = animeTime;
		mDataList.Add(tData);
		return this;
	}

	public StagingHome SetDataEmotion(float second, int emotion)
	{
		Data tData = new Data();
		tData.mSecond = second;
		tData.mType = eActionType.Emotion;
		tData.mEmotion = emotion;
		mDataList.Add(tData);
		return this;
	}

	public override void Init()
	{
		mTimer = 0;

		// ソートする
		mDataList.Sort((Data x, Data y) =>
		{
			if (x.mSecond < y.mSecond)
			{
				return -1;
			}
			else if (x.mSecond > y.mSecond)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		});
	}
	
	public override void Update(float deltaTime)
	{
		mTimer += deltaTime;

		while (!IsEnd() && mTimer >= mDataList[mState].mSecond)
		{
			Data tData =  mDataList[mState];
			switch (tData.mType)
			{
				case eActionType.Bound:
					ActionAnimation();
					break;
				case eActionType.Shake:
					// If the home has an update function, a Shake entry calls it instead of
					// AnimationShake, and mAnimeTime is used only in the AnimationShake path.
					if (mHome.update_function_ != null)
					{
						mHome.update_function_();
					}
					else
					{
						mHome.AnimationShake(mDataList[mState].mAnimeTime);
					}
					break;
				case eActionType.Emotion:
					tData = mDataList[mState];
					mHome.SetEmotion((Emotion.eType)tData.mEmotion);
					break;
			}

			mState++;
		}

		//　拠点のアップデート関数を毎フレーム呼ぶ
		if (mHome.update_function_ != null)
		{
			// Runs every frame in which the manager calls Update, including frames after all
			// entries have fired.
			mHome.update_function_();
		}
	}

	public override void ForceEnd()
	{
		mState = mDataList.Count;
	}

	public override bool IsEnd()
	{
		return mState >= mDataList.Count;
	}


	void ActionAnimation()
	{
		mHome.Animation();
	}
}

// サン
public class StagingSun : StagingBase
{
	/// <summary>
	/// CommandSun casts a raw integer from the data to this enum, so 0, 1 and 2 select Wait, Fall
	/// and Roll.
	/// </summary>
	public enum eActionType
	{
		Wait,
		Fall,
		Roll,
	}

	struct Data
	{
		public float mSecond;
		public eActionType mActionType;
	}

	SunDispatch mSun;
	List<Data> mDataList = new List<Data>();

	public StagingSun SetSun(SunDispatch sun)
	{
		mSun = sun;
		return this;
	}

	public StagingSun SetData(float second, eActionType type)
	{
		Data tData = new Data();
		tData.mSecond = second;
		tData.mActionType = type;
		mDataList.Add(tData);
		return this;
	}

	public override void Init()
	{
		mTimer = 0;
		
		// ソートする
		mDataList.Sort((Data x, Data y) =>
		{
			if (x.mSecond < y.mSecond)
			{
				return -1;
			}
			else if (x.mSecond > y.mSecond)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		});
	}
	
	public override void Update(float deltaTime)
	{
		mTimer += deltaTime;

		while (!IsEnd() && mTimer >= mDataList[mState].mSecond)
		{
			Data tData = mDataList[mState];
			switch (tData.mActionType)
			{
				case eActionType.Wait: ActionFall(); break;
				case eActionType.Fall: ActionFall(); break;
				case eActionType.Roll: ActionRoll(); break;
			}
			
			mState++;
		}
	}

	public override void ForceEnd()
	{
		mState = mDataList.Count;
	}

	public override bool IsEnd()
	{
		return mState >= mDataList.Count;
	}


	void ActionWait()
	{
		mSun.SetState(1);
	}

	void ActionFall()
	{
		mSun.SetState(2);
	}

	void ActionRoll()
	{
		mSun.SetState(3);
	}
}

// 大砲
public class StagingCannon : StagingBase
{
	struct Data
	{
		public float mSecond;
	}

	Animator mAnimator;
	List<Data> mDataList = new List<Data>();
	
	public StagingCannon SetAnimator(Animator animator)
	{
		mAnimator = animator;
		return this;
	}
	
	public StagingCannon SetData(float second)
	{
		Data tData = new Data();
		tData.mSecond = second;
		mDataList.Add(tData);
		return this;
	}
	
	public override void Init()
	{
		mTimer = 0;
		
		// ソートする
		mDataList.Sort((Data x, Data y) =>
		{
			if (x.mSecond < y.mSecond)
			{
				return -1;
			}
			else if (x.mSecond > y.mSecond)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		});
	}
	
	public override void Update(float deltaTime)
	{
		mTimer += deltaTime;
		
		while (!IsEnd() && mTimer >= mDataList[mState].mSecond)
		{
			ActionAnimation();
			
			mState++;
		}
	}

	public override void ForceEnd()
	{
		mState = mDataList.Count;
	}
	
	public override bool IsEnd()
	{
		return mState >= mDataList.Count;
	}

	
	/// <summary>
	/// Each CANNON entry plays two sound effects and restarts the "ParentsBom" state on the
	/// animator.
	/// </summary>
	void ActionAnimation()
	{
		SoundManager.Instance.playSe(SoundManager.SE.BATTLE_BOM_CUTIN);
		
		SoundManager.Instance.playSe(SoundManager.SE.BATTLE_BOM_EFFECT, 2);

		mAnimator.Play("ParentsBom");
	}
}


public class DispatchResultSceneManager : MonoBehaviour
{
	/// <summary>
	/// CHARA_SPEED becomes each created unit's walk speed and CHARA_SCALE its scale rate;
	/// HOME_SCALE is passed to the home's Init when the lists are built.
	/// </summary>
	public const float CHARA_SPEED = 100;
	public const float CHARA_SCALE = 0.5f;
	public const float CHARA_KNOCKBACK = 50f;
	public const float HOME_SCALE = 1f;

	public Image mBackImage;

	public Transform mEffectPanel;
	public Transform[] mUnitParents;
	public DispatchResultEndEffect mEndEffect;
	public HomeDispatch mHome;
	public SunDispatch mSun;

	public Animator mParentsCannon;

	/// <summary>
	/// Replaced in SetData by the list that the chosen builder returns; Update, TouchSkip and
	/// SetData all iterate it.
	/// </summary>
	List<StagingBase> mStagingList = new List<StagingBase>();
	
	/// <summary>
	/// Phase counter: 0 runs the timelines, 1 starts the ending, 2 waits for a tap, 3 opens the
	/// dialog, and 4 or more does nothing.
	/// </summary>
	int mbStagingEndState;

	/// <summary>
	/// The effect panel is published to GlobalData before SetData runs, and the background and
	/// timelines are picked from the dispatchResultEndFlag value already stored there.
	/// </summary>
	public void Start()
	{
		GlobalData.Get().dispatchResultFlag = true;
		GlobalData.Get().effectPanel = mEffectPanel;
		
		mbStagingEndState = 0;
		
		SetBackImage();
		SetData();
	}

	public void Update()
	{
		// While the fade's zoom image is visible the whole update is skipped, and because the
		// timers only grow from deltaTime passed here, the timelines pause too.
		if (FadeManager.Instance.zoomImage.activeSelf)
		{
			return;
		}
		
		// Every timeline is updated on each frame of this phase, even ones that have already
		// ended; the phase advances only on a frame where all of them report IsEnd.
		if(mbStagingEndState == 0)
		{
			bool tbFeedStaging = true;
			float tDeltaTime = Time.deltaTime;

			for (int i = 0; i < mStagingList.Count; i++)
			{
				StagingBase tStaging = mStagingList[i];
				tStaging.Update(tDeltaTime);

				if (!tStaging.IsEnd())
				{
					tbFeedStaging = false;
				}
			}

			if (tbFeedStaging)
			{
				mbStagingEndState++;
			}
		}
		else if (mbStagingEndState == 1)
		{
			// On return, success and great success both play the win sound and anything else plays
			// the lose sound, then the end effect starts; at departure the scene goes straight to
			// the map instead.
			if (GlobalData.Get().dispatchResultEndFlag)
			{
				SoundManager.Instance.stopBgm();

				DispatchResultData.Data tScoreData = DispatchResultData.Get();
				if (tScoreData.IsSuccess() || tScoreData.IsGreat())
				{
					SoundManager.Instance.playSe(SoundManager.SE.BATTLE_WIN);
				}
				else
				{
					SoundManager.Instance.playSe(SoundManager.SE.BATTLE_LOSE);
				}
				SoundManager.Instance.playBgm(SoundManager.BGM.MAIN, 7);

				mEndEffect.gameObject.SetActive(true);
				mEndEffect.EffectStart();
				mbStagingEndState++;
			}
			else
			{
				GlobalData.Get().dispatchResultEndFlag = false;
				SceneTransition.Instance.LoadLevel("Map");
			}
		}
		else if (mbStagingEndState == 2)
		{
			// Waits for the "Fire1" input before hiding the end effect's words.
			if (Input.GetButtonDown("Fire1"))
			{
				mEndEffect.HideWords();
				mbStagingEndState++;
			}
		}
		else if (mbStagingEndState == 3)
		{
			// Builds a cell for the dispatch whose id is stored in GlobalData, and the dialog's
			// close callback clears the end flag and loads the map; the counter moves to 4 so the
			// dialog opens only once.
			mEndEffect.gameObject.SetActive(false);
			DispatchData.Data tDispatch = DispatchData.GetData(GlobalData.Get().dispatchResultId);
			DispatchCellInfo cell = new DispatchCellInfo();
			cell.SetData(0, tDispatch);
			ModalDispatchResult.Open(cell, () => {
				GlobalData.Get().dispatchResultEndFlag = false;
				SceneTransition.Instance.LoadLevel("Map");
			});
			mbStagingEndState++;
		}
	}

	void SetBackImage()
	{
		// The end flag picks one of two background sprites, so the departure and return scenes
		// differ; the adjuster is then called with a zero offset.
		string tSuffix = GlobalData.Get().dispatchResultEndFlag ? "01_05" : "01_04";
		mBackImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.BattleBG, "battle_bg_" + tSuffix, tSuffix);
		mBackImage.GetComponent<BattleBgAdjuster>().Adjust(Vector2.zero);
	}

	void SetData()
	{
		// Departure uses the start builder; on return the result is checked in order success,
		// great, failure, and anything else falls to the last branch, with only the failure
		// builder also receiving the cannon animator.
		if (!GlobalData.Get().dispatchResultEndFlag) // 開始側の生成なら
		{
			DispatchResultDataStart tScore = new DispatchResultDataStart();
			mStagingList = tScore.GetList(mHome, mUnitParents, mSun);
		}
		else
		{
			DispatchResultData.Data tScore = DispatchResultData.Get();
		
			if (tScore.IsSuccess()) // 成功帰還レンダーを生成
			{
				DispatchResultDataSuccess tScore1 = new DispatchResultDataSuccess();
				mStagingList = tScore1.GetList(mHome, mUnitParents, mSun);
			}
			else if (tScore.IsGreat()) // 大成功帰還レンダーを生成
			{
				DispatchResultDataGreat tScore1 = new DispatchResultDataGreat();
				mStagingList = tScore1.GetList(mHome, mUnitParents, mSun);
			}
			else if (tScore.IsFailure()) // 失敗帰還レンダーを生成
			{
				DispatchResultDataFailure tScore1 = new DispatchResultDataFailure();
				mStagingList = tScore1.GetList(mHome, mUnitParents, mSun, mParentsCannon);
			}
			else // 大失敗帰還レンダーを生成
			{
				DispatchResultDataWorst tScore1 = new DispatchResultDataWorst();
				mStagingList = tScore1.GetList(mHome, mUnitParents, mSun);
			}
		}

		// Init runs only after the full list is built, and it sorts each timeline's entries and
		// hides the character units.
		for (int i = 0; i < mStagingList.Count; i++)
		{
			StagingBase tStaging = mStagingList[i];
			tStaging.Init();
		}
	}

	/// <summary>
	/// Forcing every timeline to end lets phase 0 advance on the next frame; after phase 0 it only
	/// plays the button sound.
	/// </summary>
	public void TouchSkip()
	{
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		for (int i = 0; i < mStagingList.Count; i++)
		{
			StagingBase tStaging = mStagingList[i];
			tStaging.ForceEnd();
		}
	}




	/// <summary>
	/// Same as the overload below but without a cannon animator.
	/// </summary>
	public static List<StagingBase> GetList(HomeDispatch home, Transform[] unitParents, SunDispatch sun, string suffix)
	{
		return GetList(home, unitParents, sun, null, suffix);
	}

	/// <summary>
	/// Builds the lists in a fixed order: home, sun, cannon, characters by id starting at 1, then
	/// the end timer. The home and sun are initialised before parsing because some lines (SUN POS)
	/// act on the sun at once rather than on a timeline.
	/// </summary>
	public static List<StagingBase> GetList(HomeDispatch home, Transform[] unitParents, SunDispatch sun, Animator animator, string suffix)
	{
		List<StagingBase> tList = new List<StagingBase>();


		home.Init(HOME_SCALE); //大事
		RectTransform homeRectTrans = home.transform as RectTransform;
		sun.Init();

		// テキストを行ごとの配列で取得する
		TextAsset tTextAsset = Resources.Load<TextAsset> ("Data/DispatchResultStagingData/DispatchResultStagingTextData_" + suffix);
		// Lines are split on the platform newline; each line is then split on commas, with field 0
		// naming the target, field 1 the command and field 2 the time in seconds.
		string[] tLines = tTextAsset.text.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

		// 拠点
		tList.Add(CommandHome(tLines, home));
		// サン
		tList.Add(CommandSun(tLines, sun));
		// 大砲
		tList.Add(CommandCannon(tLines, animator));

		// ユニット
		int tTempId = 1;
		// Character ids are scanned upward from 1 and the first id with no actions stops the scan,
		// so the ids must run without gaps: with ids 1, 2 and 4 present, id 4 is never read.
		while (true)
		{
			StagingBase tStaging = CommandChara(tLines, tTempId, homeRectTrans, unitParents);
			if (tStaging != null)
			{
				tList.Add(tStaging);
			}
			else
			{
				break;
			}
			tTempId++;
		}

		// 終了
		tList.Add(CommandEnd(tLines));

		return tList;
	}


	/// <summary>
	/// Scans every line for HOME entries; a field that fails to parse logs an error and drops only
	/// that line.
	/// </summary>
	static StagingBase CommandHome(string[] lines, HomeDispatch home)
	{
		StagingHome tStaging = new StagingHome();
		tStaging.SetHome(home);

		int tLineCount = 0;
		while (tLineCount < lines.Length)
		{
			string[] tData = lines[tLineCount].Split(',');
			if (tData.Length >= 3 && tData[0] == "HOME")
			{
				float tSecond = 0;
				switch (tData[1])
				{
					// Field 3 is optional; when it is absent or does not parse, the shake time is
					// 0.
					case "SHAKE":
					{
						if (!float.TryParse(tData[2], out tSecond))
						{
							Debug.LogError("parse error float second");
						}
						else
						{
							float time;
							if (tData.Length < 4 || !float.TryParse(tData[3], out time))
							{
								time = 0;
							}
							tStaging.SetData(tSecond, StagingHome.eActionType.Shake, time);
						}
					} break;
					// Field 2 holds "min;max" seconds and field 3 a ";"-separated list of emotion
					// ids. For "HOME,EMOTION,1.0;2.0,3;5", one emotion is picked at random from 3
					// and 5, and the time is random between 1.0 and 2.0.
					case "EMOTION":
					{
						if (tData.Length >= 4)
						{
							float tSecond2 = 0;
							int tRandom = 0;
							string[] tDataTimes = tData[2].Split(';');
							string[] tDataEmotions = tData[3].Split(';');
							int tPosition = Random.Range(0, tDataEmotions.Length);
							if (!float.TryParse(tDataTimes[0], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else if (!float.TryParse(tDataTimes[1], out tSecond2))
							{
								Debug.LogError("parse error float second2");
							}
							else if (!int.TryParse(tDataEmotions[tPosition], out tRandom))
							{
								Debug.LogError("parse error int emotion");
							}
							else
							{
								tStaging.SetDataEmotion(Random.Range(tSecond, tSecond2), tRandom);
							}
						}
					} break;
					// Any other command, such as a bounce, adds a Bound entry at the time in field
					// 2.
					default:
					{
						if (!float.TryParse(tData[2], out tSecond))
						{
							Debug.LogError("parse error float second");
						}
						else
						{
							tStaging.SetData(tSecond);
						}
					} break;
				}
			}
			tLineCount++;
		}

		return tStaging;
	}

	/// <summary>
	/// POS lines are applied right away and use field 3 only, where 0 puts the sun on the left and
	/// any other value on the right; ANIM lines add a timed entry from fields 2 and 3.
	/// </summary>
	static StagingBase CommandSun(string[] lines, SunDispatch sun)
	{
		StagingSun tStaging = new StagingSun();
		tStaging.SetSun(sun);
		
		int tLineCount = 0;
		while (tLineCount < lines.Length)
		{
			string[] tData = lines[tLineCount].Split(',');
			if (tData.Length >= 2 && tData[0] == "SUN")
			{
				switch (tData[1])
				{
					case "POS":
					{
						if (tData.Length >= 4)
						{
							int tType = 0;
							if (!int.TryParse(tData[3], out tType))
							{
								Debug.LogError("parse error int posType");
							}
							else
							{
								if (tType == 0) // 左
								{
									sun.SetPos(new Vector2(388, 452));//左側
								}
								else // 右
								{
									sun.SetPos(new Vector2(890, 462));//右側
								}
							}
						}
					} break;
					case "ANIM":
					{
						if (tData.Length >= 4)
						{
							float tSecond = 0;
							int tType = 0;
							if (!float.TryParse(tData[2], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else if (!int.TryParse(tData[3], out tType))
							{
								Debug.LogError("parse error int type");
							}
							else
							{
								tStaging.SetData(tSecond, (StagingSun.eActionType)tType);
							}
						}
					} break;
				}
			}
			
			tLineCount++;
		}

		return tStaging;
	}

	/// <summary>
	/// Each CANNON line adds one trigger at the time in field 2, and field 1 is not read.
	/// </summary>
	static StagingBase CommandCannon(string[] lines, Animator animator)
	{
		StagingCannon tStaging = new StagingCannon();
		tStaging.SetAnimator(animator);
		
		int tLineCount = 0;
		while (tLineCount < lines.Length)
		{
			string[] tData = lines[tLineCount].Split(',');
			if (tData.Length >= 3 && tData[0] == "CANNON")
			{
				float tSecond = 0;
				if (!float.TryParse(tData[2], out tSecond))
				{
					Debug.LogError("parse error float second");
				}
				else
				{
					tStaging.SetData(tSecond);
				}
			}
			
			tLineCount++;
		}
		
		return tStaging;
	}

	/// <summary>
	/// Each END line adds one time; only the largest of them decides how long this timeline runs.
	/// </summary>
	static StagingBase CommandEnd(string[] lines)
	{
		StagingEnd tStaging = new StagingEnd();
		
		int tLineCount = 0;
		while (tLineCount < lines.Length)
		{
			string[] tData = lines[tLineCount].Split(',');
			if (tData.Length >= 3 && tData[0] == "END")
			{
				float tSecond = 0;
				if (!float.TryParse(tData[2], out tSecond))
				{
					Debug.LogError("parse error float second");
				}
				else
				{
					tStaging.SetData(tSecond);
				}
			}
			
			tLineCount++;
		}
		
		return tStaging;
	}

	/// <summary>
	/// Collects only the CHARA lines whose field 3 equals id, and field 4 onward are command
	/// arguments. Returns null when no timed action was added, which also ends the id scan in
	/// GetList.
	/// </summary>
	static StagingBase CommandChara(string[] lines, int id, RectTransform homeRectTrans, Transform[] unitParents)
	{
		StagingChara tStaging = new StagingChara();
		
		UnitDispatch tUnit = null;
		
		for (int tLineCount = 0; tLineCount < lines.Length; tLineCount++)
		{
			string[] tData = lines[tLineCount].Split(',');
			if (tData.Length >= 4 && tData[0] == "CHARA")
			{
				int tTempId = 0;
				if (!int.TryParse(tData[3], out tTempId))
				{
					Debug.LogError("parse error int tempId");
					continue;
				}

				// Lines for other characters are skipped, so all lines are rescanned once per id.
				if (tTempId != id)
				{
					continue;
				}

				switch (tData[1])
				{
					// Needs at least 10 fields; if any of fields 4 to 9 fails to parse, the whole
					// line is dropped. Each CREATE line creates an object, and only the last one
					// becomes this timeline's unit.
					case "CREATE":
					{
						if (tData.Length >= 10)
						{
							int tChangeId = 0;
							int tAppearanceId = 0;
							int tTypeId = 0;
							int tReverse = 0;
							float tKnockBack = 0f;
							float tAttack = 0f;
							
							if (!int.TryParse(tData[4], out tChangeId))
							{
								Debug.LogError("parse error int unitId");
								continue;
							}
							
							if (!int.TryParse(tData[5], out tAppearanceId))
							{
								Debug.LogError("parse error int kind");
								continue;
							}
							
							if (!int.TryParse(tData[6], out tTypeId))
							{
								Debug.LogError("parse error int posType");
								continue;
							}
							
							if (!int.TryParse(tData[7], out tReverse))
							{
								Debug.LogError("parse error int reverse");
								continue;
							}

							if (!float.TryParse(tData[8], out tKnockBack))
							{
								Debug.LogError("parse error int knockback");
								continue;
							}

							if (!float.TryParse(tData[9], out tAttack))
							{
								Debug.LogError("parse error int attack");
								continue;
							}
							
							// The unit keeps the home's y position. Position type 0 places it one
							// home width to the right of the home's anchored x, type 1 places it
							// at x 0, and any other value places it at x 1150.
							Vector2 tPosition = homeRectTrans.anchoredPosition;
							if (tTypeId == 0) // 左
							{
								tPosition.x += homeRectTrans.sizeDelta.x;//左側
							}
							else if (tTypeId == 1) // ホーム
							{
								tPosition.x = 0;//ホーム
							}
							else // 右
							{
								tPosition.x = 1150;//右側
							}
							
							// The ids in the data are 1-based, so both are reduced by 1 for the
							// lookup; the changed values go into a new UnitData built from the
							// entry that the lookup returns.
							UnitData tData2 = GlobalData.Get().GetUnitData(tChangeId - 1, tAppearanceId - 1);
							UnitData tPlayerData = new UnitData(tData2);
							tPlayerData.walk_speed.Set(CHARA_SPEED, true);
							tPlayerData.weight.Set(tKnockBack, true);
							tPlayerData.attack_speed.Set(tAttack, true);
							tPlayerData.attack_anime_speed = tAttack;
							
							// The parent is chosen at random from unitParents, and a reverse field
							// of 1 flips the unit while any other value does not.
							tUnit = UnitDispatch.CreateObjectInit(tPosition, unitParents[Random.Range(0,unitParents.Length)], tPlayerData, tReverse == 1);
							tUnit.SetScaleRate(CHARA_SCALE);

							tStaging.SetUnit(tUnit);
						}
					} break;
					// Field 4 is the show or hide flag used by ActionDisp.
					case "DISP":
					{
						if (tData.Length >= 5)
						{
							float tSecond = 0;
							int tAnime = 0;
							if (!float.TryParse(tData[2], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else if (!int.TryParse(tData[4], out tAnime))
							{
								Debug.LogError("parse error int disp");
							}
							else
							{
								tStaging.SetData(tSecond, StagingChara.eActionType.Disp, tAnime);
							}
						}
					} break;
					// Field 4 is the state, and field 5 is an optional speed; when field 5 is
					// missing or does not parse, the entry is added without a speed, which leaves
					// it at 0.
					case "ANIM":
					{
						if (tData.Length >= 5)
						{
							float tSecond = 0;
							int tAnime = 0;
							float tSpeed = 0;//速度指定

							if (!float.TryParse(tData[2], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else if (!int.TryParse(tData[4], out tAnime))
							{
								Debug.LogError("parse error int state");
							}
							else
							{
								if (tData.Length >= 6 && float.TryParse(tData[5], out tSpeed))
								{//速度追加
									tStaging.SetData2(tSecond, StagingChara.eActionType.Animation, tSpeed, tAnime);
								}
								else
								{
									tStaging.SetData(tSecond, StagingChara.eActionType.Animation, tAnime);
								}
							}
						}
					} break;
					// Works like the home EMOTION entry: a "min;max" time in field 2 and a random
					// pick from the ";"-separated ids, here taken from field 4 instead of field 3.
					case "EMOTION":
					{
						if (tData.Length >= 5)
						{
							float tSecond = 0;
							float tSecond2 = 0;
							int tAnime = 0;
							string[] tDataTimes = tData[2].Split(';');
							string[] tDataEmotions = tData[4].Split(';');
							int tPosition = Random.Range(0, tDataEmotions.Length);
							if (!float.TryParse(tDataTimes[0], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else if (!float.TryParse(tDataTimes[1], out tSecond2))
							{
								Debug.LogError("parse error float second2");
							}
							else if (!int.TryParse(tDataEmotions[tPosition], out tAnime))
							{
								Debug.LogError("parse error int emotion");
							}
							else
							{
								tStaging.SetData(Random.Range(tSecond, tSecond2), StagingChara.eActionType.Emotion, tAnime);
							}
						}
					} break;
					// The voice id is picked at random from the ";"-separated list in field 4, but
					// the time in field 2 is fixed.
					case "VOICE":
					{
						if (tData.Length >= 5)
						{
							float tSecond = 0;
							int tAnime = 0;
							string[] tDataVoices = tData[4].Split(';');
							int tPosition = Random.Range(0, tDataVoices.Length);
							if (!float.TryParse(tData[2], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else if (!int.TryParse(tDataVoices[tPosition], out tAnime))
							{
								Debug.LogError("parse error int voice");
							}
							else
							{
								tStaging.SetData(tSecond, StagingChara.eActionType.Voice, tAnime);
							}
						}
					} break;
					// Needs only the time; the character id in field 3 is already checked above.
					case "REVERSE":
					{
						if (tData.Length >= 4)
						{
							float tSecond = 0;
							if (!float.TryParse(tData[2], out tSecond))
							{
								Debug.LogError("parse error float second");
							}
							else
							{
								tStaging.SetData(tSecond, StagingChara.eActionType.Reverse);
							}							
						}
					} break;
				}
			}
		}

		// A CREATE line adds no entry, so a character with only a CREATE line counts as having no
		// actions here.
		if (tStaging.GetDataCount() == 0)
		{
			return null;
		}

		return tStaging;
	}
}
