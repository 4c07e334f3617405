/*
 * Finds up to EVENT_STORY_MAX story buttons under "StoryButtons" in Awake, hides the story menu
 * and, in Start, loads event stage progress from the server into the shared EventStageProgress.
 * ShowPlayStoryButton shows the buttons up to and including the progress stage with the unlocked
 * sprite and their text, and the remaining buttons with the lock sprite and no text.
 * TouchStoryMenuButton slides the menu between two x positions with a bounce tween.
 * EnableStoryMenu(true) puts the menu back at the default position and removes any running tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiriesStory : MonoBehaviour
{
	private const int EVENT_STORY_MAX = 11;	//最大イベントストーリー数
	// ボタンサイズ
	private const float	PANEL_W				= 828.0f;
	private const float	PANEL_H				= 188.0f;

	private const float	DEFAULT_X			= 893.0f;
	private const float	DEFAULT_Y			= 226.0f;

	private const float	MOVE_TO_X			= 154.0f;

	/// <summary>
	/// Filled in child order; if there are fewer children than EVENT_STORY_MAX, the remaining slots
	/// stay null.
	/// </summary>
	private GameObject[]			mButtonStory;			// イベントのストーリーボタン
	private GameObject				mStoryMenu;				// イベントのストーリーメニュー

	/// <summary>
	/// True while the menu sits at DEFAULT_X, so the next touch moves it to MOVE_TO_X.
	/// </summary>
	private bool					mIsMenuOpen = true;
	
	int								mStoryCount;
	private EventStageProgress		mESProgress;

	void Awake()
	{
		//	ボタンゲット
		mButtonStory = new GameObject[EVENT_STORY_MAX];
		GameObject	objRoot				=	GameObject.Find("StoryButtons");
		if( objRoot != null )
		{
			int iCount = 0;
			// Children are taken in hierarchy order, and the loop stops once EVENT_STORY_MAX
			// buttons are stored.
			foreach( Transform child in objRoot.transform )
			{
				Debug.Log( "count " + iCount + "data" + child );
				mButtonStory[ iCount ]	=	child.gameObject;
				iCount++;
				if( iCount >= EVENT_STORY_MAX )
				{
					break;
				}
			}
		}
		//	メニュー表示フレームゲット
		mStoryMenu			=	GameObject.Find("StoryButtonMenu");
		if( mStoryMenu != null )
		{
			// Passing false only deactivates the menu, so mIsMenuOpen keeps its initial true.
			EnableStoryMenu(false);
		}
		mESProgress			=	EventStageProgress.GetInstance();
	}

	void Start()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW( 
			UrlDefine.Get( UrlDefine.Kind.EVENT_STAGE_PROGRESS ), 
			null , 
		(string sESProgress ) => {
			// Progress is filled in only when this callback runs, after the response arrives.
			mESProgress.LoadFromJSON( sESProgress );
		});
	}

	// 表示
	public void EnablePlayStoryButton( bool iEnable )
	{
		for( int i = 0; i < mButtonStory.Length; ++i )
		{
			mButtonStory[ i ].SetActive ( iEnable );
		}
	}

	// ストーリーイベントボタンの表示
	public	void	ShowPlayStoryButton( int event_id )
	{
		EventStageProgress.Data	data	=	EventStageProgress.Get( event_id );
		
		int	i;
		//	解除たち
		for ( i = 0; i <= data.stage_id; ++i)
		{
			mButtonStory[ i ].SetActive(true);
			mButtonStory[ i ].GetComponent<Image>().sprite = SpriteManager.GetSprite( SpriteManager.Atlas.Librlary, "recall_bt_under" );
			GameObject objStoryText = mButtonStory[ i ].transform.FindChild("Text").gameObject;
			objStoryText.SetActive(true);
		}
		//	ロックたち
		i = data.stage_id + 1;
		for( ; i < EVENT_STORY_MAX; ++i )
		{
			mButtonStory[ i ].SetActive(true);
			mButtonStory[ i ].GetComponent<Image>().sprite = SpriteManager.GetSprite( SpriteManager.Atlas.Librlary, "recall_bt_lock" );
			GameObject objStoryText = mButtonStory[ i ].transform.FindChild("Text").gameObject;
			objStoryText.SetActive(false);
		}
	}

	// new表示
	public void CloseNewIcon(int iType)
	{
	}

	// ストーリー用ボタンメニュー制御
	public void TouchStoryMenuButton()
	{
		mStoryCount = 0;
		//	Unitもらってきて.
		UnitData unitData = GetComponent<LibrarySceneManager>().GetNowUnitData();	// Unitデータ取得

		//	外から突っ込まれた分
		for( int i = 0; i < EVENT_STORY_MAX; ++i )
		{
			mStoryCount++;
		}
		//	全部足した分。
		float float_data = mStoryCount;
		
		//	表示、非表示
		Debug.Log( mStoryMenu );
		if( mIsMenuOpen )
		{
			// A one-second bounce tween to MOVE_TO_X with the OK sound. The other branch moves
			// back to DEFAULT_X with the cancel sound.
			MyTween.Add( mStoryMenu, 1.0f, 0.0f ).Move2D( new Vector2( MOVE_TO_X, DEFAULT_Y ), MyTween.EaseBounceOut);
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		}
		else
		{
			MyTween.Add( mStoryMenu, 1.0f, 0.0f ).Move2D( new Vector2( DEFAULT_X, DEFAULT_Y ), MyTween.EaseBounceOut);
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		}
		mIsMenuOpen = !mIsMenuOpen;
	}

	// メニューの表示ON/OFF
	public void EnableStoryMenu( bool iEnable )
	{
		if( iEnable )
		{
			mIsMenuOpen		=	true;
			( mStoryMenu.transform as RectTransform ).anchoredPosition = new Vector2( DEFAULT_X, DEFAULT_Y );
			
			var tweenRoot = mStoryMenu;
			var myTween = tweenRoot.GetComponent<MyTween>();
			if (myTween != null)
			{
				Destroy( myTween );
			}
		}
		mStoryMenu.SetActive ( iEnable );
	}
}
