/*
 * A please-wait popup that logs when it opens and sets its single label to the localized wait
 * text.
 */
using UnityEngine;


/*----------------------------------------------------------------------------------------------------------------------*/
[AddComponentMenu( "Menu/Wait/Content" )]
public class CPopupWait : AMenu
{
	/*----------------------------------------------------------------------------*/
	protected override void Start()
	{	
		// BASE
		base.Start();

		// ANALYTICS
		CAnalytics.EventLog("Menu_Wait");
	}

	/*----------------------------------------------------------------------------*/
	#region LOCALIZE
	public override void Localize()
	{
		// The base localization runs first, then the label is set.
		base.Localize();

		//
		Localize("Label", DTextKey.PLEASE_WAIT);
	}
	#endregion
}
