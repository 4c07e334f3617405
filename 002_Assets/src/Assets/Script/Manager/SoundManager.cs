/*
 * Plays background music, sound effects and character voices from one persistent singleton,
 * loading each clip once by resource path into a shared cache. Sound effects and voices each get
 * their own AudioSource component, added to a template source's GameObject and kept in a
 * dictionary by id, so replaying the same id restarts that source. Update destroys those
 * components once they stop. Voice paths come either from the fixed random tables here or from the
 * voice master data through FORMAT_FILE_NAME. The volume setters write to GlobalData and then to
 * every live source.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	/// <summary>
	/// Indexed by the int value of SE, so its order and its 17 entries must stay in step with that
	/// enum.
	/// </summary>
	private static string[] se_file_name = {
		"Sounds/se_damage",      
		"Sounds/se_attack",      
		"Sounds/se_button_ok",   
		"Sounds/se_button_cancel",
		"Sounds/se_shortbridge",
		"Sounds/se_magic",
		"Sounds/se_piiii",
		"Sounds/se_levelup",
		"Sounds/se_dramroll",		
		"Sounds/se_clear",
		"Sounds/se_gameover",	
		"Sounds/se_gacha_normal",
		"Sounds/se_gacha_rare",
		"Sounds/se_pipiiiii",
		"Sounds/se_coin03",
		"Sounds/se_camera",
		"Sounds/se_hearteffect",
	};

	/// <summary>
	/// Random voice tables. playVoice(VOICE) picks one entry uniformly and adds its offset to the
	/// enum base, so WAITING with offset 3 plays under key 203.
	/// </summary>
	private static string[] waiting_voice = {
		"Sounds/voice/01/052", 	//かこさと-やる気がみられない
		"Sounds/voice/02/052", 	//ひばり-やる気がみられない
		"Sounds/voice/03/052", 	//ミチル-やる気がみられない
		"Sounds/voice/04/052", 	//ほたか-やる気がみられない
		"Sounds/voice/05/052", 	//えりちゃん-やる気がみられない
		"Sounds/voice/06/052", 	//つばき-やる気がみられない
		"Sounds/voice/07/021", 	//茜-このままでいいんですか？
		"Sounds/voice/08/021", 	//あんず-このままでいいんですか？
		"Sounds/voice/10/021", 	//よみぃ-このままでいいんですか？
		"Sounds/voice/14/031", 	//わかば-このままでいいんですか？
		"Sounds/voice/15/031", 	//アリス-このままでいいんですか？
		"Sounds/voice/16/031", 	//のいる-このままでいいんですか？
	};

	private static string[] login_bonus_voice = {
		"Sounds/voice/01/049", 	//┗かこさと-誕生日を教えてくれたら
		"Sounds/voice/02/049", 	//┗ひばり-誕生日を教えてくれたら
		"Sounds/voice/03/049", 	//┗ミチル-誕生日を教えてくれたら
		"Sounds/voice/04/049", 	//┗ほたか-誕生日を教えてくれたら
		"Sounds/voice/05/049", 	//┗えりちゃん-誕生日を教えてくれたら
		"Sounds/voice/06/049", 	//┗つばき-誕生日を教えてくれたら
		"Sounds/voice/10/022", 	//よみぃ-ホワイトデー得だよ
	};

	private static string[] title_call_voice = {
		"Sounds/voice/01/057", 	//┗もし可久斗来れんの！？
		"Sounds/voice/02/057", 	//┗もし可久斗来れんの！？
		"Sounds/voice/03/057", 	//┗もし可久斗来れんの！？
		"Sounds/voice/04/057", 	//┗もし可久斗来れんの！？
		"Sounds/voice/05/057", 	//┗もし可久斗来れんの！？
		"Sounds/voice/06/057", 	//┗もし可久斗来れんの！？
		"Sounds/voice/16/036", 	//┗のいる-おのよし目覚めて
	};

	/// <summary>
	/// Weights read by PlayTitleCall, one per entry of title_call_voice in the same order. They
	/// total 125, so each of the first six gets roughly 20/125 of the draws and the last one about
	/// 5/125.
	/// </summary>
	private static float[] title_call_probabilities = {
		20.0f, 20.0f, 20.0f, 20.0f, 20.0f, 20.0f, 5.0f
	};

	private static string[] game_pause_voice = {
		"Sounds/voice/01/055", 	//かこさと-ポーズ画面
		"Sounds/voice/02/055", 	//ひばり-ポーズ画面
		"Sounds/voice/03/055", 	//ミチル-ポーズ画面
		"Sounds/voice/04/055", 	//ほたか-ポーズ画面
		"Sounds/voice/05/055", 	//えりちゃん-ポーズ画面
		"Sounds/voice/06/055", 	//つばき-ポーズ画面
	};

	private static string[] game_resume_voice = {
		"Sounds/voice/01/056", 	//かこさと-続けてくの？
		"Sounds/voice/02/056", 	//ひばり-続けてくの？
		"Sounds/voice/03/056", 	//ミチル-続けてくの？
		"Sounds/voice/04/056", 	//ほたか-続けてくの？
		"Sounds/voice/05/056", 	//えりちゃん-続けてくの？
		"Sounds/voice/06/056", 	//つばき-続けてくの？
	};

	private static string[] news_voice = {
		"Sounds/voice/01/051", 	//┗かこさと-おにーさん見てっ
		"Sounds/voice/02/051", 	//┗ひばり-おにーさん見てっ
		"Sounds/voice/03/051", 	//┗ミチル-おにーさん見てっ
		"Sounds/voice/04/051", 	//┗ほたか-おにーさん見てっ
		"Sounds/voice/05/051", 	//┗えりちゃん-おにーさん見てっ
		"Sounds/voice/06/051", 	//┗つばき-おにーさん見てっ
		"Sounds/voice/10/023", 	//よみぃ-いまからプレイするのかな？
	};
	
	/// <summary>
	/// Clip cache shared by BGM, SE and voice, keyed by resource path. A failed load is stored as
	/// null and stays cached until ClearPoolAudioClip.
	/// </summary>
	private Dictionary<string, AudioClip> poolAudioClip = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Values are file numbers, not indexes: GetBGMResource turns 14 into bgm_14, and NEET_ROOM
	/// follows as 15.
	/// </summary>
	public enum BGM {
		BATTLE_OLD = 1,
		MAIN       = 2,
		BATTLE_EVENT = 3,
		GACHA = 4,
		BATTLE = 14,
		NEET_ROOM,
	};
	
	public enum SE {
		DAMAGE_ALLY = 0,
		DAMAGE_ENEMY,
		BUTTON_OK,
		BUTTON_CANCEL,
		BATTLE_BOM_CUTIN,
		BATTLE_BOM_EFFECT,
		BATTLE_START,
		LEVELUP,
		DRAMROLL,
		BATTLE_WIN,
		BATTLE_LOSE,
		GACHA_NORMAL,
		GACHA_RARE,
		WHISTLE,		//ガチャ演出の時の笛
		COIN,		//コインの音
		CAMERA,		//シャッター
		HERAT_EFFECT,
	};
	
	/// <summary>
	/// Bases are spaced by 100 or more, so playVoice(VOICE) can add a random table offset and still
	/// stay clear of the other groups' keys in that method.
	/// </summary>
	public enum VOICE {
		TITLE_CALL	  = 0,			//起こしボイス
		LOGIN_BONUS	  = 100,		//ログインボーナスランダムボイス
		WAITING		  = 200,		//待機ボイスランダムボイス
		SHOP		  = 300,		//ショップボイスランダムボイス
		GAME_PAUSE	  = 400,		//ゲームポーズボイスランダムボイス
		GAME_RESUME	  = 500,		//ゲーム再開ボイスランダムボイス
		NEWS		  = 600,		//NEETニュースボイスランダムボイス
		SORTIE		  = 1000,		//バトル開始時ボイス
		ATACK		  = 2000,		//バトル攻撃時ボイス
		DAMAGE		  = 3000,		//バトルダメージ受けた時ボイス
		DEAD		  = 4000,		//バトルやられた時ボイス
		WIN			  = 5000,		//バトル勝利時ボイス
		LOSE		  = 6000,		//バトル敗北時ボイス
		TEAM_SORTIE	  = 7000		//チーム編成から出撃時ボイス
	};
		
	/// <summary>
	/// -1 means no BGM has been started yet; playBgm and stopBgm stop the source only once an id is
	/// set.
	/// </summary>
	private int						playingBgmId	  = -1;
	/// <summary>
	/// One added AudioSource per playing SE id or voice key; Update removes entries whose source
	/// has finished.
	/// </summary>
	private Dictionary<int, AudioSource>	seAudioSourceDict = new Dictionary<int, AudioSource>();
	private Dictionary<int, AudioSource>	voiceAudioSourceDict = new Dictionary<int, AudioSource>();
	/// <summary>
	/// Caps on live entries in the two dictionaries. playSe and playVoice(VOICE) drop a request
	/// over the cap instead of queueing it.
	/// </summary>
	private const int						SE_PLAY_MAX		  = 10;
	private const int						VOICE_PLAY_MAX	  = 3;
	/// <summary>
	/// Group number and voice number, zero-padded: group 2 with voice 52 gives Sounds/voice/02/052.
	/// </summary>
	private const string					FORMAT_FILE_NAME  = "Sounds/voice/{0:00}/{1:000}";
	public AudioSource bgmAudioSource;
	/// <summary>
	/// seAudioSource and voiceAudioSource act as templates: their GameObject hosts the added per-id
	/// sources, and their volume is copied into each one.
	/// </summary>
	public AudioSource seAudioSource;
	public AudioSource voiceAudioSource;

	/// <summary>
	/// Only the first instance survives. A later copy destroys its own GameObject, and the kept one
	/// persists across scene loads.
	/// </summary>
	void Awake ()
	{
		if (this != Instance) {
			Destroy (this.gameObject);
			return;
		}

		DontDestroyOnLoad (this.gameObject);
	}

	void Update ()
	{
		// Finished keys are gathered first and removed afterwards, because the dictionary cannot
		// be changed while it is enumerated; the list is then cleared and reused for voices.
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, AudioSource> kvp in seAudioSourceDict)
		{
			if(!kvp.Value.isPlaying) list.Add(kvp.Key);
		}
		for(int i=0; i<list.Count; i++)
		{
			// Destroy removes only the added AudioSource component, not the shared GameObject.
			if(seAudioSourceDict[list[i]] != null)Destroy(seAudioSourceDict[list[i]]);
			seAudioSourceDict.Remove(list[i]);
		}
		list.Clear();

		foreach (KeyValuePair<int, AudioSource> kvp in voiceAudioSourceDict)
		{
			if(!kvp.Value.isPlaying) list.Add(kvp.Key);
		}
		for(int i=0; i<list.Count; i++)
		{
			if(voiceAudioSourceDict[list[i]] != null)Destroy(voiceAudioSourceDict[list[i]]);
			voiceAudioSourceDict.Remove(list[i]);
		}
	}
	
	public void playBgm (SoundManager.BGM bgmId, float delay = 0.0f)
	{
		playBgm ((int)bgmId, delay);
	}

	/// <summary>
	/// Requesting the BGM that is already set either leaves it playing or, if it has stopped and
	/// still has a clip, restarts it after the delay. Any other id stops the current track, then
	/// loads or reuses the clip and loops it.
	/// </summary>
	public void playBgm (int bgmId, float delay = 0.0f)
	{
		int bgm_id = (int)bgmId;
		if (this.playingBgmId == bgm_id) {
			if (this.bgmAudioSource.isPlaying == true) {
				return;
			} else {
				if (this.bgmAudioSource.clip != null) {
					this.bgmAudioSource.PlayDelayed (delay);
					return;
				}
			}
		}
		if (0 <= this.playingBgmId)
			this.bgmAudioSource.Stop ();
		string fileName = GetBGMResource (bgm_id);

		if (!poolAudioClip.ContainsKey (fileName)) {
			poolAudioClip.Add (fileName, LoadAudioClip (fileName));
		}
		// On a missing clip the old track stays stopped, and playingBgmId keeps the previous id.
		if (poolAudioClip [fileName] == null) {
			Debug.Log ("------Null BGM : " + fileName);
			return;
		}
		this.bgmAudioSource.clip = poolAudioClip [fileName];
		this.bgmAudioSource.loop = true;
		this.playingBgmId = bgm_id;
		this.bgmAudioSource.PlayDelayed (delay);
	}

	private string GetBGMResource (int iBgmID)
	{
		// D2 pads the number to two digits, so 4 gives Sounds/bgm/bgm_04.
		return "Sounds/bgm/bgm_" + iBgmID.ToString ("D2"); ;
	}
	
	/// <summary>
	/// Each SE id owns at most one added source. Replaying the same id stops that source and plays
	/// again on it, while a new id adds a source with the template's volume.
	/// </summary>
	public void playSe (SoundManager.SE seId)
	{
		if(seAudioSourceDict.Count >= SE_PLAY_MAX)
			return;
		int seInt = (int)seId;
		string fileName = se_file_name[seInt];

		if (!poolAudioClip.ContainsKey (fileName)) {
			poolAudioClip.Add (fileName, LoadAudioClip (fileName));
		}
		if( seAudioSourceDict.ContainsKey(seInt) )
		{
			seAudioSourceDict[seInt].Stop();
		}
		else
		{
			AudioSource source = seAudioSource.gameObject.AddComponent<AudioSource>();
			source.volume = seAudioSource.volume;
			seAudioSourceDict.Add(seInt, source);				
		}
		seAudioSourceDict[seInt].PlayOneShot(poolAudioClip[fileName]);
	}

	/// <summary>
	/// Delayed variant. The clip is assigned only when the source is created here, because
	/// PlayDelayed plays the source's own clip rather than a passed one.
	/// </summary>
	public void playSe (SoundManager.SE seId, float duration)
	{
		if(seAudioSourceDict.Count >= SE_PLAY_MAX)
			return;
		int seInt = (int)seId;
		string fileName = se_file_name[seInt];

		if (!poolAudioClip.ContainsKey (fileName)) {
			poolAudioClip.Add (fileName, LoadAudioClip (fileName));
		}
		if( seAudioSourceDict.ContainsKey(seInt) )
		{
			seAudioSourceDict[seInt].Stop();
		}
		else
		{
			AudioSource source = seAudioSource.gameObject.AddComponent<AudioSource>();
			source.volume = seAudioSource.volume;
			source.clip = poolAudioClip[fileName];
			seAudioSourceDict.Add(seInt, source);
		}
		seAudioSourceDict[seInt].PlayDelayed(duration);
	}

	/// <summary>
	/// Plays the WAIT battle voice of the unit in sortie slot 0 through PlayBattleVoice, with the
	/// lock check applied.
	/// </summary>
	public void playRubbermecks()
	{
		//タイトル画面からチュートリアルへ遷移するとき
		//一番左のユニットで
		this.PlayBattleVoice(GlobalData.Get().sortie_unit_kind[0], GlobalData.Get().sortie_unit_id[0], BattleVoices.Pattern.WAIT, false);
	}
	
	public void playVoice (SoundManager.VOICE voiceId)
	{
		//配置順は音声ごとに必ず1ずれていないといけない
		//そうしないと正しい音声ファイルが選択されません
		if(voiceAudioSourceDict.Count >= VOICE_PLAY_MAX)
			return;
		// The key is the base plus a random offset, and the file is the table entry at that
		// offset. For example, WAITING (200) with offset 3 gives key 203 and waiting_voice[3].
		int voiceInt = (int)voiceId;
		string fileName = string.Empty;
		switch(voiceId)
		{
		case SoundManager.VOICE.LOGIN_BONUS:
			voiceInt += UnityEngine.Random.Range (0, login_bonus_voice.Length);
			fileName = login_bonus_voice [voiceInt - (int)voiceId];
			break;
		case SoundManager.VOICE.TITLE_CALL:
			voiceInt += UnityEngine.Random.Range (0, title_call_voice.Length);
			fileName = title_call_voice [voiceInt - (int)voiceId];
			break;
		case SoundManager.VOICE.WAITING:
			voiceInt += UnityEngine.Random.Range (0, waiting_voice.Length);
			fileName = waiting_voice [voiceInt - (int)voiceId];
			break;
		case SoundManager.VOICE.GAME_PAUSE:
			voiceInt += UnityEngine.Random.Range (0, game_pause_voice.Length);
			fileName = game_pause_voice [voiceInt - (int)voiceId];
			break;
		case SoundManager.VOICE.GAME_RESUME:
			voiceInt += UnityEngine.Random.Range (0, game_resume_voice.Length);
			fileName = game_resume_voice [voiceInt - (int)voiceId];
			break;
		case SoundManager.VOICE.NEWS:
			voiceInt += UnityEngine.Random.Range (0, news_voice.Length);
			fileName = news_voice [voiceInt - (int)voiceId];
			break;
		}
		
		Debug.Log ("=======Play voice : " + voiceInt + "   fileName : " + fileName);
		playVoice (voiceInt, fileName);
	}

	//ストーリー停止のタイミングでは使用しない
	//ストーリー停止時、第二引数で任意にボイスIDを設定しなければいけない
	//パターンではなく具体的にボイスの内容を指定する
	public void PlayBattleVoice(int iKind, int iUnitId, BattleVoices.Pattern iPattern, bool IsLibrary = false)
	{
		// iPattern indexes both the unit's VoiceId array and its VoiceLocks array.
		int iInt = (int)iPattern;
		
		BattleVoices.Data aData = BattleVoices.Get (iKind, iUnitId);
		//無効値か万一SEが割り当てられていなかった場合は、処理を中止する
		if (iKind < 0 || iUnitId < 0 || aData.VoiceId == null || aData.VoiceId [iInt] <= 0)
			return;
		//敵か敵隊長キャラの場合はなにもしない
		if (iKind == 3 || iKind == 4)
			return;
		// IsLibrary bypasses the lock check, and only kinds 0 and 1 are checked at all.
		if (!IsLibrary) {
			if (iKind == 0 || iKind == 1) {
				UserUnitVoices.Data aUserData = UserUnitVoices.Get (iUnitId, iKind);
				//ボイスロック情報がなければ処理を中止する
				if (aUserData.VoiceLocks == null)
					return;
				else {
					//ボイスがロックされている場合は、処理を中止する
					if (UserUnitVoices.Get (iUnitId, iKind).VoiceLocks [iInt] == 1)
						return;
				}
			}
		}

		Debug.Log ("Voices.Get(aData.VoiceId).GroupId" + Voices.Get(aData.VoiceId[iInt]).GroupId);
		Debug.Log ("Voices.Get(aData.VoiceId).VoiceId" + Voices.Get(aData.VoiceId[iInt]).VoiceId);
		// The path comes from the voice master's GroupId and VoiceId, while the playing key below
		// is that record's Id.
		string aFileName = string.Format (SoundManager.FORMAT_FILE_NAME, Voices.Get(aData.VoiceId[iInt]).GroupId, Voices.Get(aData.VoiceId[iInt]).VoiceId);
		Debug.Log ("再生したファイル：" + aFileName);
		//第一引数はボイスマスタ用のID
		//第二引数は音声ファイルのパス
		SoundManager.Instance.playVoice (Voices.Get(aData.VoiceId[iInt]).Id, aFileName);
	}

	//システムボイスを鳴らす
	public void PlaySystemVoice(SystemVoices.Pattern iPattern, bool iIsTeamDependence = false)
	{
		// The unit in sortie slot 0 decides the group when iIsTeamDependence is set.
		int iKind = GlobalData.Get ().sortie_unit_kind [0];
		int iUnitId = GlobalData.Get ().sortie_unit_id [0];
		
		//無効値が入っていた場合は処理を中止する
		if (iKind < 0 || iUnitId < 0)
			return;
		
		// aGroupId 0 means no group filter, so every voice of the pattern becomes a candidate.
		int aGroupId			= 0;
		List<int> aProbabilities = new List<int> ();
		List<int> aVoiceId		 = new List<int> (); 
		//チーム従属の場合はユニットのグループIDを取得する
		if (iIsTeamDependence) {
			aGroupId = GlobalData.Get ().GetUnitData (iUnitId, iKind).group_id;
			//グループ数外のキャラ(つまり、プレゼントキャラを使用していた)場合は、赤井ら姉妹のボイスを設定する
			if (aGroupId > 6)
				aGroupId = 1;
		}
		int aPattern = (int)iPattern;
		//ボイスマスタからデータを取得する
		foreach (SystemVoices.Data aData in SystemVoices.GetAll()) {
			Voices.Data aVoiceData = Voices.Get (aData.VoiceId);
			//チーム従属の場合は条件にあったボイスのみを抜き出す
			bool aFlag = (aVoiceData.GroupId == aGroupId) || aGroupId == 0;
			if (aFlag && aData.VoiceType == aPattern) {
				aProbabilities.Add (aData.ChoiceRate);
				aVoiceId.Add (aData.VoiceId);
			}
		}
		
		//ボイスが存在しなかったら処理をやめる
		if (aProbabilities.Count == 0)
			return;
		
		// Weighted pick. With rates 10, 30 and 60 the total is 100; a draw of 35 becomes 25 after
		// the first weight and -5 after the second, so index 1 is chosen.
		int aMatchIndex = 0;
		float aMaxNum = 0;
		
		//配列の合計値を算出する
		foreach (float aNum in aProbabilities) {
			aMaxNum += aNum;
		}
		
		//ランダムな値を0～合計値の間で選択する
		float aRandom = UnityEngine.Random.Range (0, aMaxNum);
		
		//ランダム値から選択したインデックスを加重平均の式に従って求める
		foreach (float aNum in aProbabilities) {
			//引く値が乱数を超えたらそのインデックスが返す値とする
			aRandom -= aNum;
			if (aRandom <= 0) {
				string aFileName = string.Format (SoundManager.FORMAT_FILE_NAME, Voices.Get(aVoiceId[aMatchIndex]).GroupId, Voices.Get(aVoiceId[aMatchIndex]).VoiceId);
				Debug.Log("sound file name " + aFileName);
				// Unlike PlayBattleVoice, the playing key here is the voice's VoiceId.
				SoundManager.Instance.playVoice (Voices.Get(aVoiceId[aMatchIndex]).VoiceId, aFileName);
				break;
			}
			aMatchIndex++;
		}
	}

	/// <summary>
	/// Only the VOICE overload checks VOICE_PLAY_MAX; this one always plays. It reuses the source
	/// of an equal key, or adds one with the template volume.
	/// </summary>
	public void playVoice (int _voiceId, string file_name)
	{
		if( !poolAudioClip.ContainsKey(file_name) )
		{
			poolAudioClip.Add(file_name, LoadAudioClip(file_name));
		}
		if( voiceAudioSourceDict.ContainsKey(_voiceId) )
		{
			voiceAudioSourceDict[_voiceId].Stop();
		}
		else
		{
			AudioSource source = voiceAudioSource.gameObject.AddComponent<AudioSource>();
			source.volume = voiceAudioSource.volume;
			voiceAudioSourceDict.Add(_voiceId, source);
		}
		voiceAudioSourceDict[_voiceId].PlayOneShot(poolAudioClip[file_name]);
	}
	
	/// <summary>
	/// Keeps playingBgmId, so a later playBgm with the same id restarts the stored clip instead of
	/// reloading it.
	/// </summary>
	public void stopBgm()
	{
		if (0 <= this.playingBgmId)
			this.bgmAudioSource.Stop ();
	}

	/// <summary>
	/// Reapplies the stored GlobalData levels through the setters, which also push them to the live
	/// sources.
	/// </summary>
	public void SetVolume ()
	{
		setBgmVolume (GlobalData.Get ().sound_bgm_val);
		setSeVolume (GlobalData.Get ().sound_se_val);
		setVoiceVolume (GlobalData.Get ().sound_voice_val);
	}
	
	public void setBgmVolume(float _vol)
	{
		GlobalData.Get ().sound_bgm_val = _vol;
		if (bgmAudioSource != null) {
			bgmAudioSource.volume = GlobalData.Get ().sound_bgm_val;
		}
	}
	
	public void setSeVolume(float _vol)
	{
		GlobalData.Get ().sound_se_val = _vol;
		if (seAudioSource != null) {
			seAudioSource.volume = GlobalData.Get ().sound_se_val;
		}
		// Live per-id sources copied the old volume when they were created, so each one is updated
		// as well.
		foreach (KeyValuePair<int, AudioSource> kvp in seAudioSourceDict) {
			kvp.Value.volume = _vol;
		}
	}
	
	public void setVoiceVolume(float _vol)
	{
		GlobalData.Get ().sound_voice_val = _vol;
		if (voiceAudioSource != null) {
			voiceAudioSource.volume = GlobalData.Get ().sound_voice_val;
		}
		foreach (KeyValuePair<int, AudioSource> kvp in voiceAudioSourceDict) {
			kvp.Value.volume = _vol;
		}
	}

	/// <summary>
	/// After this, the next play of any sound reloads its clip, including clips that failed to load
	/// before.
	/// </summary>
	public void ClearPoolAudioClip ()
	{
		poolAudioClip.Clear ();
	}

	/// <summary>
	/// Tries Resources first, then the asset bundle through AssetManager. The result is null when
	/// both miss.
	/// </summary>
	private AudioClip LoadAudioClip (string file_name)
	{
		AudioClip clip = Resources.Load(file_name) as AudioClip;

		if (clip == null) {
			clip = AssetManager.instance.GetAssetFromBundle<AudioClip> (file_name);
			if (clip == null) {
				Debug.Log ("====" + file_name + " is null Sound");
			}
		}
		return clip;
	}

	public void PlayTitleCall()
	{
		int aMatchIndex = 0;
		float aMaxNum = 0;
		foreach (float aNum in title_call_probabilities) {
			aMaxNum += aNum;
		}
		// The draw is truncated to int against a total of 125. A draw of 57 leaves 37, 17 and then
		// -3, so index 2 plays, and that index is also the playing key.
		int aRandom = (int)UnityEngine.Random.Range(0, aMaxNum);
		foreach (float aNum in title_call_probabilities) {
			int aInt = (int)aNum;
			aRandom -= aInt;
			if (aRandom <= 0) {
				SoundManager.Instance.playVoice (aMatchIndex, SoundManager.title_call_voice [aMatchIndex]);
				break;
			}
			aMatchIndex++;
		}
	}

	public void playCharaVoice(SoundManager.VOICE voiceId, int group_id)
	{}
}
