/*
 * Fills an NGUI popup list with the names of the localization language assets. It selects the
 * current language and switches the localization whenever the list selection changes.
 */
using UnityEngine;


/*----------------------------------------------------------------------------------------------------------------------*/
[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	//----------------------------------------------------------------------------
	UIPopupList mList;

	/*----------------------------------------------------------------------------*/
	void Start()
	{
		// The change handler is registered even when the list is not filled. The existing items
		// are cleared only when at least one language exists.
		mList = GetComponent<UIPopupList>();

		// Add a list of the registered languages by their names
		if ( Localization.instance != null && Localization.instance.languages != null && Localization.instance.languages.Length > 0 )
		{
			// Clear list
			mList.items.Clear();

			//
			for ( int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i )
			{
				TextAsset ta = Localization.instance.languages[i];
				// Null assets are skipped, so list positions may not line up with language
				// positions.
				if ( ta != null ) mList.items.Add( ta.name );
			}

			// Use the current language name as the default selection
			mList.value = Localization.instance.currentLanguage;
		}

		// Register this instance
		EventDelegate.Add( mList.onChange, OnChange );
	}

	/*----------------------------------------------------------------------------*/
	void OnChange()
	{
		if ( Localization.instance != null )
		{
			// UIPopupList.current is the list that raised the change. Its value becomes the
			// current language name.
			Localization.instance.currentLanguage = UIPopupList.current.value;
		}
	}
}
