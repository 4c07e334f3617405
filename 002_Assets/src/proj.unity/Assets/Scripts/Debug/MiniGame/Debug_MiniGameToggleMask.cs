/*
 * Shows object_input_mask_ while the normal toggle is off and hides it while it is on. Start
 * applies the toggle's initial state, and OnToggleChange applies the state passed to it.
 */
using UnityEngine;
using UnityEngine.UI;


public class Debug_MiniGameToggleMask : MonoBehaviour
{
	[SerializeField]
	private Toggle toggle_normal_;

	[SerializeField]
	private GameObject object_input_mask_;

	public void OnToggleChange( bool state )
	{
		object_input_mask_.SetActive(false == state);
	}

	void Start()
	{
		if (null == toggle_normal_)
		{
			return;
		}
		if (null == object_input_mask_)
		{
			return;
		}
		object_input_mask_.SetActive(false == toggle_normal_.isOn);
	}
}
