using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A stand-in for the Adfurikun movie-reward ad SDK: there is no ad network, so no movie is ever ready on its own.
// A test's own call makes one ready (SetPrepared) and finishes playing it (FinishPlaying); the game hears of it
// through MovieRewardCallback(ArrayList{status, appID}) sent to the object it registered, as from the real SDK.
public class AdfurikunMovieRewardUtility : MonoBehaviour
{
	public enum ADF_MovieStatus
	{
		NotPrepared, PrepareSuccess, StartPlaying, FinishedPlaying, FailedPlaying,
		NOT_PREPARED = 0, NOT_PLAYING = 0, PREPARE_SUCCESS = 1, START_PLAYING = 2, FINISHED_PLAYING = 3, FAILED_PLAYING = 4,
	}

	static AdfurikunMovieRewardUtility mInstance;
	HashSet<string> prepared = new HashSet<string>();
	HashSet<string> playing = new HashSet<string>();
	Dictionary<string, GameObject> srcObjects = new Dictionary<string, GameObject>();

	public static AdfurikunMovieRewardUtility instance {
		get {
			if (mInstance == null) {
				GameObject obj = new GameObject("AdfurikunMovieRewardUtility");
				DontDestroyOnLoad(obj);
				mInstance = obj.AddComponent<AdfurikunMovieRewardUtility>();
			}
			return mInstance;
		}
	}

	void Awake() { mInstance = this; }

	public void initializeMovieReward(string appID) { Debug.Log("[Adfurikun] initializeMovieReward " + appID + ": no ad network here"); }

	public bool isPreparedMovieReward(string appID) { return prepared.Contains(appID); }

	public void setMovieRewardSrcObject(GameObject movieRewardSrcObject, string appID) { srcObjects[appID] = movieRewardSrcObject; }

	public void playMovieReward(string appID)
	{
		if (!prepared.Remove(appID)) {
			Send(appID, ADF_MovieStatus.NotPrepared);
			return;
		}
		playing.Add(appID);
		Send(appID, ADF_MovieStatus.StartPlaying);
	}

	// for tests: the movie of appID has loaded
	public static void SetPrepared(string appID)
	{
		instance.prepared.Add(appID);
		instance.Send(appID, ADF_MovieStatus.PrepareSuccess);
	}

	// for tests: the movie being played for appID has been watched to the end
	public static void FinishPlaying(string appID)
	{
		if (instance.playing.Remove(appID)) instance.Send(appID, ADF_MovieStatus.FinishedPlaying);
	}

	void Send(string appID, ADF_MovieStatus status)
	{
		Debug.Log("[Adfurikun] " + appID + ": " + status);
		GameObject src;
		if (srcObjects.TryGetValue(appID, out src) && src != null) src.SendMessage("MovieRewardCallback", new ArrayList { (int)status, appID });
	}
}
