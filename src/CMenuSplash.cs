/*
 * A splash screen driven by a three-state machine in ExplicitUpdate. It requests an interstitial
 * ad once, then waits until the Facebook manager reports it is initialized or 6 seconds pass.
 * After that it holds for 2 more seconds. Then it loads the game storage and resumes the saved
 * game if the storage is valid, otherwise it opens the main menu.
 */
using UnityEngine;


/*----------------------------------------------------------------------------------------------------------------------*/
[AddComponentMenu("Menu/Splash/Root")]
public class CMenuSplash : AMenu 
{
	//
	private const float FACEBOOK_INITIALIZE_TIMEOUT = 6.0f;
	/// <summary>
	/// Starts only after the Facebook wait ends, so the splash lasts about 2 to 8 seconds.
	/// </summary>
	private const float WAIT_DURATION				= 2.0f;

	//
	private enum EState
	{
		AD_LOAD,
		FACEBOOK_INITIALIZE,
		WAIT,
	}

	//----------------------------------------------------------------------------
	private EState		m_state;
	private CTimer		m_timer = new CTimer();

	/*----------------------------------------------------------------------------*/
	#region BUTTONS
	public override void OnButtonBack()
	{
		//
		CApplication.Quit();
	}
	#endregion

	/*----------------------------------------------------------------------------*/
	protected override void Awake()
	{
		base.Awake();

		// ANALYTICS
		CAnalytics.EventLog("Menu_Splash");

		//
		SpriteSplashLoad("Logo", "CalviVan");

		//
		m_state 		= EState.AD_LOAD;
	}

	/*----------------------------------------------------------------------------*/
	public override void ExplicitUpdate()
	{
		// The timer advances before the state is checked, so OverIs sees this frame's time.
		m_timer.Update();

		switch(m_state)
		{
			case EState.AD_LOAD:
				{
					CAdManager oAdManager = TSingleton<CAdManager>.Get();

					//
					oAdManager.InterstitialLoad();

					// START TIMER
					m_timer.Start(FACEBOOK_INITIALIZE_TIMEOUT);
					m_state = EState.FACEBOOK_INITIALIZE;
				}
				break;
			case EState.FACEBOOK_INITIALIZE:
				{
					CFacebookManager oFacebookManager = CFacebookManager.Get();

					// Either condition ends the wait. For example, if initialization finishes at
					// 1.5 s, WAIT starts then and the result is handled near 3.5 s.
					if(oFacebookManager.InitializedIs() || m_timer.OverIs())
					{
						// START TIMER
						m_timer.Start(WAIT_DURATION);
						m_state = EState.WAIT;
					}
				}
				break;
			case EState.WAIT:
				{
					if(m_timer.OverIs())
					{
						CGameStorage.Load();

						//
						CApplication oApplication = CApplication.Get();
						// Without an application object, the main menu opens even when the storage
						// is valid.
						if(oApplication != null && CGameStorage.ValidIs())
						{
							CAnalytics.EventLog("Ingame_Restored");
							oApplication.GameLoad();
						}
						else
						{
							// OPEN MAIN MENU
							MenuOpen(CMenuManager.EMenu.MAIN);
						}
					}
				}
				break;
		}
	}
}
