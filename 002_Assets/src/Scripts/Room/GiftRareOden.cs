using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 希少なおでん: ドラッグしてキャラに落とすとあげる (RoomSceneManager の Gaze)
public class GiftRareOden : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Image odenImage;
	public Text haveText;	// 所持数
	public Text needText;	// あげるのに要る数

	void Start()
	{
		EndNeedRareOden();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		RoomSceneManager.instance.StartGaze(eventData.position);
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector3 pos;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(odenImage.rectTransform, eventData.position, eventData.pressEventCamera, out pos);
		odenImage.transform.position = pos;
		RoomSceneManager.instance.UpdateGaze(eventData.position);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		odenImage.transform.localPosition = Vector3.zero;
		RoomSceneManager.instance.EndGaze();
	}

	public void StartNeedRareOden(int need)
	{
		needText.text = need.ToString();
		needText.gameObject.SetActive(true);
	}

	public void EndNeedRareOden()
	{
		needText.gameObject.SetActive(false);
		haveText.text = GlobalData.Get().getOden().ToString();
	}

	public void SetRaycastTarget(bool isTarget)
	{
		odenImage.raycastTarget = isTarget;
	}
}
