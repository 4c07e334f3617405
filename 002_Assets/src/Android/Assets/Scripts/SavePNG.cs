using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 画面を撮ってPNGで保存する
/// </summary>
public static class SavePNG
{
	/// <summary>
	/// 今の画面を保存して、そのパスを返す(描画の終わったフレームで呼ぶ)
	/// </summary>
	public static string SaveScreenShot(string fileName)
	{
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
		File.WriteAllBytes(path, texture.EncodeToPNG());
		return path;
	}

	/// <summary>
	/// ファイルができるまで待つ
	/// </summary>
	public static IEnumerator FileSaveCheck(string path)
	{
		while (!File.Exists(path)) {
			yield return null;
		}
	}
}
