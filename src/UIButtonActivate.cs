/*
 * On click, sets the target object's active flag to state, which shows or hides it. Nothing
 * happens without a target.
 */
using UnityEngine;


/*----------------------------------------------------------------------------------------------------------------------*/
[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	//
	public GameObject target;
	/// <summary>
	/// Defaults to true, so a click activates the target unless this is changed.
	/// </summary>
	public bool       state 		= true;

	/*----------------------------------------------------------------------------*/
	void OnClick()
	{
		if(target != null)
		{
			NGUITools.SetActive(target, state);
		}
	}
}
