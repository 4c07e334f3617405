using UnityEngine;

public class CoinEffect : MonoBehaviour {
	private Vector2 pos;
	SpriteReferenceSerializer mSprite;
	float speed = 600;

	// Use this for initialization
	void Start () {
		mSprite = GetComponent<SpriteReferenceSerializer> ();
		mSprite.BindeSprite();
		pos = GetComponent<RectTransform> ().anchoredPosition;
	}
	
	// Update is called once per frame
	void Update () {
		pos = new Vector2 (pos.x, pos.y - Time.deltaTime * speed);
		GetComponent<RectTransform> ().anchoredPosition = pos;
		//画面外に出たら消す
		if (pos.y < -Screen.height - 128) {
			Destroy (gameObject);
		}
	}
}
