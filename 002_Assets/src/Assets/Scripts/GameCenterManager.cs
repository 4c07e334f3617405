/*
 * Keeps one object alive across scenes that signs the local user in through Unity's Social API. On
 * success it loads the fixed leaderboard's scores and logs them. SendScore reports a score to that
 * same leaderboard, and ShowLeaderbord opens the platform's leaderboard screen. Results of every
 * call are only logged.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterManager : SingletonMonoBehaviour<GameCenterManager> {

	private const string LEADER_BORD_ID = "com.solnero.pine.towerdefense.killcount";

	public void Awake() {
		// Any later copy destroys itself, so authentication runs once for the surviving Instance.
		if (this != SingletonMonoBehaviour<GameCenterManager>.Instance) {
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);

		Init();
	}

	void Init() {
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	void ProcessAuthentication(bool success) {
		if (success) {
			Debug.Log("認証完了、Achievementsをチェックしています");
			// Load leaderborde
			ILeaderboard lb = Social.CreateLeaderboard();
			lb.id = LEADER_BORD_ID;
			// The result flag is not checked; whatever scores arrived are logged.
			lb.LoadScores(result => {
				Debug.Log("スコアを " + lb.scores.Length + " 受信しました。");
				
				foreach (IScore score in lb.scores) {
					Debug.Log(score.ToString());
				}
			});
		}
		else {
			Debug.Log("認証失敗");
		}
	}
	
	/// <summary>
	/// Logs how many achievements were found, then reports "Achievement01" as 100 percent complete
	/// whatever that count is.
	/// </summary>
	void ProcessLoadedAchievements (IAchievement[] achievements) {
		if (achievements.Length == 0)
			Debug.Log("エラー：Achievementsは見つかりませんでした。");
		else
			Debug.Log("取得："+achievements.Length+" achievements");
		
		Social.ReportProgress("Achievement01", 100.0f, result => {
			if (result)
				Debug.Log("正常にをAchievementの進捗をレポート");
			else
				Debug.Log("認証失敗");
		});
	}

	public void SendScore(long score) {
		ReportScore(score, LEADER_BORD_ID);
	}

	public void ShowLeaderbord() {
		Social.ShowLeaderboardUI();
	}
	
	void ReportScore(long score, string leaderboardID) {
		Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);
		// Success or failure is only logged; the score is not retried or stored.
		Social.ReportScore(score, leaderboardID, success => {
			Debug.Log(success ? "Reported score successfully" : "Failed to report score");
		});
	}
}
