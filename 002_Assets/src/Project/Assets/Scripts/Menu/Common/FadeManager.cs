using UnityEngine;

/// <summary>
/// 画面の暗転(fadeImage)とズーム(zoomImage)による切り替え演出
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	public GameObject fadeImage;
	public GameObject zoomImage;

	void Awake()
	{
		if (this != Instance) {
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
		FadeOff();
		zoomImage.SetActive(false);
	}

	/// <summary>
	/// 画面を覆う。zoomならズーム画像を拡大して覆う
	/// </summary>
	public void FadeIn(float time, bool zoom)
	{
		GameObject image = zoom ? zoomImage : fadeImage;
		image.SetActive(true);
		if (zoom) {
			image.transform.localScale = Vector3.zero;
			MyTween.Add(image, time).Scale(Vector3.one, MyTween.EaseExpoIn);
		} else {
			MyTween.Add(image, time).FadeIn();
			image.GetComponent<CanvasRenderer>().SetAlpha(0f);
		}
	}

	/// <summary>
	/// 覆いを消して画面を見せる
	/// </summary>
	public void FadeOut(float time)
	{
		fadeImage.SetActive(true);
		MyTween.Add(fadeImage, time).FadeOut().OnFinish = FadeOff;
	}

	public void FadeOff()
	{
		fadeImage.SetActive(false);
	}

	public void ZoomOut(float time)
	{
		MyTween.Add(zoomImage, time).Scale(Vector3.zero).OnFinish = () => zoomImage.SetActive(false);
	}
}
