/*
 * Loads GameObjects by path, trying the asset bundle before Resources, caches each successful
 * result, and keeps one instance alive across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectManager : SingletonMonoBehaviour<GameObjectManager> {

	public Dictionary<string, GameObject> loadGOList = new Dictionary<string, GameObject>();

	void Awake() {
		// A second copy destroys its whole GameObject, so only the registered Instance stays.
		if (this != SingletonMonoBehaviour<GameObjectManager>.Instance) {
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
	}

	public GameObject GOLoad(string path) {
		if (loadGOList.ContainsKey(path)) {
			return loadGOList[path];
		}
		GameObject ret_go = AssetManager.instance.GetAssetFromBundle<GameObject>(path);
		if(ret_go == null)
			ret_go = Resources.Load(path) as GameObject;
		// Failed loads are not cached, so each later call retries both sources.
		if (ret_go != null)
			loadGOList.Add(path, ret_go);
		return ret_go;
	}

	public void Clear() {
		loadGOList.Clear ();
	}
}
