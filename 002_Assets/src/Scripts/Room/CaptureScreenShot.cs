using System;
using System.Collections;
using System.IO;
using UnityEngine;

// 画面を撮って保存する (描画が終わってから撮る)。終わったら onFinish
public class CaptureScreenShot : MonoBehaviour
{
	private Action onFinish;

	public static void Create(Action onFinish)
	{
		CaptureScreenShot capture = new GameObject("CaptureScreenShot").AddComponent<CaptureScreenShot>();
		capture.onFinish = onFinish;
	}

	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "ScreenShot_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png"), texture.EncodeToPNG());
		Destroy(gameObject);
		onFinish();
	}
}
