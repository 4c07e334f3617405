using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アトラス(複数スプライトのテクスチャ)をResourcesかアセットバンドルから読み込み、名前でスプライトを引く
/// </summary>
public class SpriteLoader
{
	// アトラス名 -> (スプライト名 -> スプライト)
	private static Dictionary<string, Dictionary<string, Sprite>> atlasDict = new Dictionary<string, Dictionary<string, Sprite>>();

	/// <summary>
	/// Resourcesからアトラスを読み込む。無ければfalse
	/// </summary>
	public static bool loadSprite(string atlasName)
	{
		if (atlasDict.ContainsKey(atlasName)) {
			return true;
		}
		return AddAtlas(atlasName, Resources.LoadAll<Sprite>(atlasName));
	}

	public static Sprite getSprite(string atlasName, string spriteName)
	{
		return loadSprite(atlasName) ? FindSprite(atlasName, spriteName) : null;
	}

	/// <summary>
	/// アセットバンドルのアトラスから引く(atlasNameの最後がバンドル内のファイル名)
	/// </summary>
	public static Sprite getSpriteFromAB(string atlasName, string spriteName)
	{
		if (!atlasDict.ContainsKey(atlasName)) {
			string fileName = atlasName.Substring(atlasName.LastIndexOf('/') + 1);
			if (!AddAtlas(atlasName, AssetManager.instance.GetAssetAllFromBundleAndPackingFile<Sprite>(atlasName, fileName))) {
				return null;
			}
		}
		return FindSprite(atlasName, spriteName);
	}

	public static void ClearSprite()
	{
		atlasDict.Clear();
	}

	public static void ClearCharaSprite()
	{
		var removeKeys = new List<string>();
		foreach (var key in atlasDict.Keys) {
			if (key.ToLower().StartsWith("sprites/chara")) {
				removeKeys.Add(key);
			}
		}
		foreach (var key in removeKeys) {
			atlasDict.Remove(key);
		}
	}

	private static bool AddAtlas(string atlasName, Sprite[] sprites)
	{
		if (sprites == null || sprites.Length == 0) {
			return false;
		}
		var dict = new Dictionary<string, Sprite>();
		foreach (var sprite in sprites) {
			dict[sprite.name] = sprite;
		}
		atlasDict[atlasName] = dict;
		return true;
	}

	private static Sprite FindSprite(string atlasName, string spriteName)
	{
		Sprite sprite;
		return atlasDict[atlasName].TryGetValue(spriteName, out sprite) ? sprite : null;
	}
}
