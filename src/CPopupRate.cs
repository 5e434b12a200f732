/*
 * Content of the rating popup. It asks the player to rate the app, records that the question was
 * asked for either answer button, and closes the popup. Start logs the play count and hides the
 * popup's close button, so the player leaves through Rate, No or Back.
 */
using UnityEngine;

/**
* @description Like popup menu
**/
#region CLASS

[AddComponentMenu("Menu/Rate/Content")]
public class CPopupRate : AMenu
{
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CPopupRate() : base()
    {
    }


    public override void OnButtonBack()
    {
        // Back closes without calling RatingAsked, unlike the Rate and No buttons.
        PopupClose();
    }


    public void OnButtonRate()
    {
		CAnalytics.EventLog("Like_Rate");

        // The answer is recorded before the store page opens and the popup closes.
        CApplication.RatingAsked();
        CApplication.UrlOpen("market://details?id=com.calvivan");
        PopupClose();
    }
    

    public void OnButtonNo()
    {
		CApplication.RatingAsked();
        PopupClose();
    }


	//---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();

		CAnalytics.EventLog("Menu_Rate", "Play_Count", string.Empty + CApplication.RatingPlayCountGet());
        // The close button is hidden so the popup can only be left through the buttons or Back.
        PopupCloseActiveSet(false);
	}


	//---------------------------------------------------------------------
    public override void Localize()
    {
        base.Localize();
        
        Localize("Title/Label", DTextKey.RATE_TITLE);
        Localize("Background/Label", DTextKey.RATE_DESC);
        Localize("Yes/Label", DTextKey.RATE_YES_UC);
        Localize("No/Label", DTextKey.NO_THANKS);
    }
    #endregion
}

#endregion
