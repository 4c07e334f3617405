using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面の下から6つ子がときどき顔をのぞかせる
/// </summary>
public class PeepOutCharaManager : MonoBehaviour
{
	private const float INTERVAL = 10f;		// のぞく間隔(秒)
	private const float HIDE_Y = -420f;		// 隠れている高さ
	private const float PEEP_Y = -300f;		// のぞいた高さ

	private Image chara;
	private float timer;

	public static void Init(Transform parent)
	{
		GameObject obj = new GameObject("PeepOutChara");
		obj.transform.SetParent(parent, false);
		PeepOutCharaManager manager = obj.AddComponent<PeepOutCharaManager>();
		manager.chara = obj.AddComponent<Image>();
		manager.chara.rectTransform.anchoredPosition = new Vector2(0f, HIDE_Y);
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer < INTERVAL) {
			return;
		}
		timer = 0f;
		chara.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.SDPerson, "sd_person_" + Random.Range(1, 7).ToString("D2"));
		chara.SetNativeSize();
		float x = Random.Range(-400f, 400f);
		chara.rectTransform.anchoredPosition = new Vector2(x, HIDE_Y);
		MyTween.Add(gameObject, 1f, 0f, MyTween.Loop.PING_PONG_ONCE).Move2D(new Vector2(x, PEEP_Y));
	}
}
