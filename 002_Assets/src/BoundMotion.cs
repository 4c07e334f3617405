/*
 * Pulses an image's height. Start moves the pivot to bottom centre without moving the image, and
 * Update switches each second between the stored size and 97.5% of its height, so only the top
 * edge moves.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フォーカスされている際に画面下部へ跳ね返るアニメーションをします
/// </summary>
public class BoundMotion : MonoBehaviour
{
	public Image target;
	
	RectTransform targetR;		// iOS で GetComponent の処理負荷が高くインジケータが止まるので、ループ処理上書きでは GetComponent を呼ばない

	int state_id = 0;
	float timer = 0f;
	Vector2 defaultSize = Vector2.zero;
	
	// Use this for initialization
	void Start()
	{
		if (target == null)
			target = GetComponent<Image>();
		
		targetR = target.GetComponent<RectTransform>();

		// 拡大時にRectTransformに不具合が起きないように
		Vector2 defaultPivot = targetR.pivot;
		targetR.pivot = new Vector2(0.5f, 0f);

		defaultSize = targetR.sizeDelta;
		// Offsets the position so the image stays put after the pivot change; for an old pivot of
		// (0, 1) and a size of 100x40, x shifts by +50 and y by -40.
		targetR.anchoredPosition = new Vector2(targetR.anchoredPosition.x - defaultSize.x * (defaultPivot.x - 0.5f), targetR.anchoredPosition.y - defaultSize.y * (defaultPivot.y - 0f));
	}

	// リサイズ
	public void ResetSize()
	{
		// タイミングによって、OnEnableなどで呼ばれるとnullになっている可能性があるようなので。
		if (targetR == null)
		{
			if (target == null)
				target = GetComponent<Image>();
			targetR = target.GetComponent<RectTransform>();			
		}
		// Call after the image is resized, or the pulse snaps back to the old size.
		defaultSize = targetR.sizeDelta;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (target == null)
			return;
		
		timer += Time.deltaTime;

		if (timer > 1.0f)
		{
			timer = 0f;

			if (state_id == 0)
			{
				state_id = 1;
				targetR.sizeDelta = new Vector2(defaultSize.x, defaultSize.y * 0.975f);
			}
			else if (state_id == 1)
			{
				state_id = 0;
				targetR.sizeDelta = defaultSize;
			}
		}
	}
}
