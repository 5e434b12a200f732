/*
 * A settings popup that saves sound and music choices to the application settings, applies them to
 * the audio managers and recolors the on/off icons so the active choice shows violet. Start finds
 * the icon widgets and the logout button by child path, then replays the stored settings through
 * the same toggle methods so the icons match on open. The language button moves to the next
 * language and relocalizes the menus. Restore shows a wait popup that PurchasesRestored closes
 * when the store answers. Settings are saved when the popup is destroyed, and the logout button is
 * shown only while logged in.
 */
using UnityEngine;


/*----------------------------------------------------------------------------------------------------------------------*/
[AddComponentMenu( "Menu/Settings/Content" )]
public class CPopupSettings : AMenu
{
	//----------------------------------------------------------------------------
	private UIWidget				m_soundIconOff;
	private UIWidget				m_soundIconOn;
	private UIWidget				m_musicIconOff;
	private UIWidget				m_musicIconOn;
	/// <summary>
	/// Shown or hidden every frame in LateUpdate, depending on the Facebook login state.
	/// </summary>
	private CMenuButton				m_logout;

	/*----------------------------------------------------------------------------*/
	#region BUTTONS
	public override void OnButtonBack()
	{
		PopupClose();
	}

	public void OnButtonSoundOff()
	{
		// Sound is already off here, so no click sound follows.
		ItemSoundToggle(0);
	}

	public void OnButtonSoundOn()
	{
		// Sound is enabled before the click sound plays, so the click is heard.
		ItemSoundToggle(1);

		SoundPlayItem();
	}

	public void OnButtonMusicOff()
	{
		ItemMusicToggle(0);

		SoundPlayItem();
	}

	public void OnButtonMusicOn()
	{
		ItemMusicToggle(1);

		SoundPlayItem();
	}

	public void OnButtonLanguage()
	{
		SoundPlayItem();

		CLanguageManager oLanguageManager	= CLanguageManager.Get();
		if(oLanguageManager != null)
		{
			// The language changes before the menus relocalize, so their captions use the new
			// language.
			oLanguageManager.LanguageNext();

			// RECAPTION
			CMenuManager oMenuManager 		= CMenuManager.Get();
			if(oMenuManager != null)
			{
				oMenuManager.Relocalize();
			}
		}
	}

	public void OnButtonRestore()
	{
		// ANALYTICS
		CAnalytics.EventLog("Purchase_Restore");

		//
		PopupWaitOpen(true);

		// The wait popup opened above stays up until this callback runs PurchasesRestored.
		CStoreManager oStoreManager = CStoreManager.Get();
		oStoreManager.PurchasesRestore(PurchasesRestored);
	}

	public void OnButtonCredits()
	{
		// AUDIO
		SoundPlayOk();

		//
		PopupContentChange(CMenuManager.EPopupContent.CREDITS);
	}

	public void OnButtonLogout()
	{
		// ANALYTICS
		CAnalytics.EventLog("Facebook_Logout");

		// AUDIO
		SoundPlayOk();

		//
		CFacebookManager oFacebookManager 	= CFacebookManager.Get();
		if(oFacebookManager != null)
		{
			oFacebookManager.Logout();
		}
	}
	#endregion

	/*----------------------------------------------------------------------------*/
	#region ITEM
	private void ItemSoundToggle(int a_enabled)
	{
		// Value 1 means enabled and 0 disabled, as the buttons pass it and as Start reads it back.
		// The value is stored first, then applied to the manager, then shown on the icons.
		CApplication.SettingsSoundSet(a_enabled);

		//
		CSoundManager oSoundManager = CSoundManager.Get();
		if(oSoundManager != null)
		{
			oSoundManager.Enable(a_enabled);
		}

		//
		ItemAudioToggle(m_soundIconOff, m_soundIconOn, a_enabled);
	}

	private void ItemMusicToggle(int a_enabled)
	{
		CApplication.SettingsMusicSet(a_enabled);

		//
		CMusicManager oMusicManager = CMusicManager.Get();
		if(oMusicManager != null)
		{
			// MusicPlay runs for both 0 and 1 whenever a music manager exists. The sequencer is
			// switched separately, even if there is no music manager.
			oMusicManager.Enable(a_enabled);

			// AUDIO
			MusicPlay();
		}
		//
		CMusicSequencer oMusicSequencer = CMusicSequencer.Get();
		if(oMusicSequencer != null)
		{
			oMusicSequencer.Enable(a_enabled);
		}

		//
		ItemAudioToggle(m_musicIconOff, m_musicIconOn, a_enabled);
	}

	private void ItemAudioToggle(UIWidget a_off, UIWidget a_on, int a_enabled)
	{
		if(a_off != null && a_on != null)
		{
			// With a_enabled 1, Off is gray and On is violet. Any other value, including 0, gives
			// Off violet and On gray. Nothing is recolored if either widget is missing.
			a_off.color = (a_enabled == 1) ? DColor.GRAY : DColor.VIOLET;
			a_on.color 	= (a_enabled == 1) ? DColor.VIOLET : DColor.GRAY;
		}
	}
	#endregion

	//----------------------------------------------------------------------------
	public void PurchasesRestored(CStoreManager.EResult a_result)
	{
		PopupClose(false);

		// Only ERROR shows a message. Any other result just closes the wait popup.
		if(a_result == CStoreManager.EResult.ERROR)
		{
			PopupErrorOpen(DTextKey.PURCHASES_RESTORE_ERROR, DTextKey.PURCHASES_RESTORE_ERROR_DESC);
		}
	}
		
	/*----------------------------------------------------------------------------*/
	protected override void Start()
	{	
		base.Start();

		// ANALYTICS
		CAnalytics.EventLog("Menu_Settings");

		//
		m_soundIconOff 	= ChildFind<UIWidget>("Items/Sound/Off/Icon");
		m_soundIconOn 	= ChildFind<UIWidget>("Items/Sound/On/Icon");
		m_musicIconOff 	= ChildFind<UIWidget>("Items/Music/Off/Icon");
		m_musicIconOn 	= ChildFind<UIWidget>("Items/Music/On/Icon");
		m_logout		= ChildFind<CMenuButton>("Buttons/Logout");

		//
		PopupCloseColorSet(DColor.VIOLET);

		//
		ItemSoundToggle(CApplication.SettingsSoundGet());
		// Replaying the stored values syncs the icons and managers on open. It also writes the
		// same values back and triggers MusicPlay.
		ItemMusicToggle(CApplication.SettingsMusicGet());
	}
	
	/*----------------------------------------------------------------------------*/
	protected override void OnDestroy()
	{
		// Saving here keeps every toggle made while the popup was open.
		base.OnDestroy();

		//
		CApplication.Save();
	}

	/*----------------------------------------------------------------------------*/
	public override void LateUpdate()
	{
		base.LateUpdate();

		//
		CFacebookManager oFacebookManager = CFacebookManager.Get();
		if(oFacebookManager != null)
		{
			// Read every frame, so the button hides soon after Logout takes effect. It is left
			// unchanged when no Facebook manager exists.
			NGUITools.SetActive(m_logout.gameObject, oFacebookManager.LoggedIs());
		}
	}

	/*----------------------------------------------------------------------------*/
	#region LOCALIZE
	public override void Localize()
	{
		base.Localize();

		//
		Localize("Title/Label", 				DTextKey.SETTINGS);

		//
		Localize("Items/Sound/Title", 			DTextKey.SOUND_UC);
		Localize("Items/Music/Title", 			DTextKey.MUSIC_UC);
		Localize("Items/Language/Title", 		DTextKey.LANGUAGE_UC);
		Localize("Items/Language/Button/Label",DTextKey.LANGUAGE_NAME);

		//
		Localize("Buttons/Credits/Label", 		DTextKey.CREDITS);
		Localize("Buttons/Restore/Label", 		DTextKey.PURCHASES_RESTORE);
		Localize("Buttons/Logout/Label", 		DTextKey.FACEBOOK_LOGOUT);
	}
	#endregion
}
