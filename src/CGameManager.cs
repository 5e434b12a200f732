/*
 * Runs the game scene. Awake loads sounds, music, the atlas and the font, restores whether a
 * continue is still allowed, and creates the move mode, the grid and the HUD pieces. Start then
 * opens the tutorial, an interstitial ad, or the level music. Each ExplicitUpdate, unless paused,
 * checks the mode for game over, records the score and schedules the end popup, then updates grid,
 * mode and HUD in that order. Continue lets an ended game resume once, Save writes or wipes the
 * resumable state, and MenuLoad unloads the game audio before leaving.
 */
using UnityEngine;
using System.Collections;

public class CGameManager : TManagerSingleton<CGameManager> {
	
	public enum EState {
		PLAYING, OVER
	}
	
	private const int MUSIC_INTRO_COUNT = 3;
	private const int MUSIC_LOOP_COUNT = 3;
	
	private const float KINDLY_COLORS_HEIGHT = 0.45f;
	
	private const string KEY_CONTINUE_ALLOWED = "Continue_Allowed";
	
	//--------------------------------------------------
	
	public Transform m_objectPrefab; //Object
	public Transform m_spritePrefab; //Sprite
	private Transform m_textPrefab; // Text
	
	// Logic
	private bool m_paused;
	private bool m_tutorial;
	private EState m_state;
	private CAtlas m_atlas;
	private AMode m_mode;
	/// <summary>
	/// This is cleared by the single allowed Continue and saved with the game, so a reloaded game
	/// knows its continue is already spent.
	/// </summary>
	private bool m_continueAllowed = true;
	
	private CGrid m_grid;
	private CHudQuit m_hudQuit;
	private CHudPalette m_hudPalette;
	private CHudLevels m_hudLevels;
	private CHudHelp m_hudHelp;
	
	public CAtlas AtlasGet() {
		return m_atlas;
	}
	
	public Transform TextPrefabGet() {
		return m_textPrefab;
	}
	
	public void Pause() {
		// The flag makes Pause and Resume idempotent, so repeated calls do not pause the HUDs
		// again or restart the music.
		if (!m_paused) {
			m_paused = true;
			m_hudQuit.Pause();
			m_hudPalette.Pause();
			m_hudHelp.Pause();
			SequenceStop();
		}
	}
	
	public void Resume() {
		if (m_paused) {
			m_paused = false;
			TManagerSingleton<CMusicManager>.Get().Stop(1f);
			m_hudQuit.Resume();
			m_hudPalette.Resume();
			m_hudHelp.Resume();
			SequencePlayLevel();
		}
	}
	
	public void Continue() {
		// Only one continue is allowed per game. The flag is cleared here and persisted by
		// StorageSerialize, so Continue does nothing once used or before the game has ended.
		if (m_state == EState.OVER && m_continueAllowed) {
			// No more continues
			m_continueAllowed = false;
			// Settings
			m_mode.Continue();
			// Forward GridRefresh.Orders
			m_grid.Continue();
			CAnalytics.EventTimedLog("Ingame_Continue", "Level_Start", string.Empty + (m_mode.LevelGet() + 1));
			// Run..
			m_state = EState.PLAYING;
		}
	}
	
	public void OnButtonBack() {
		// The back button is ignored while the game is paused.
		if (m_paused) {
			return;
		}
		m_hudQuit.OnButton();
	}
	
	public void Save() {
		// Finished, tutorial or mode-less games leave no save behind, so only a game still in
		// progress can be resumed.
		if (m_state != EState.PLAYING || m_mode == null || m_mode.OverIs() || m_tutorial) {
			CGameStorage.Delete();
		} else {
			StorageSerialize();
			CGameStorage.Save();
		}
	}
	
	public void StorageSerialize() {
		// This
		CGameStorage.Set(KEY_CONTINUE_ALLOWED, m_continueAllowed ? 1 : 0);
		// Composite
		m_mode.StorageSerialize();
		m_grid.StorageSerialize();
	}
	
	public AMode ModeGet() {
		return m_mode;
	}
	
	public void ScoreAdd(int a_points) {
		if (m_mode != null) {
			m_mode.ScoreAdd(a_points);
		}
	}
	
	public virtual void MoveNotify() {
		if (m_mode != null) {
			m_mode.MoveNotify();
		}
	}
	
	//--------------------------------------------------
	
	protected override void Awake() {
		// Parent
		base.Awake();
		// Sounds
 		TManagerSingleton<CSoundManager>.Get().DynamicLoad("Game");
		
		// Level Sequence
		TManagerSingleton<CMusicSequencer>.Get().Load("Game");

		// Atlas
		m_atlas = new CAtlas();
		m_atlas.AtlasLoad("Game", "Core");
		
		string l_textPath = "Fonts/" + CApplication.ResolutionNameGet() + "/Game/CarlitoBold/TextCarlitoBold";
		m_textPrefab = Resources.Load<Transform>(l_textPath);
		
		// Continue
		m_continueAllowed = CGameStorage.Get(KEY_CONTINUE_ALLOWED, 1) == 1 ? true : false;
		
		// Mode
		m_mode = new CModeMove();
		m_mode.Initialize();
		
		// Grid
		m_grid = AManager.Instantiate<CGrid>(m_objectPrefab, m_transform, Vector3.down * 1.625f);
		
		// Game
		float l_heightHalf = CCamera.HeightHalfGet();
		float l_nonOverlay = CCamera.HeightHalfMinGet();
		float l_middle = l_nonOverlay + (l_heightHalf - l_nonOverlay) * 0.5f;
		float l_remainingCenter = l_nonOverlay + (l_heightHalf - l_nonOverlay) * 0.1f;
		// HUD
		m_hudQuit = AManager.Instantiate<CHudQuit>(m_objectPrefab, m_transform, CCamera.ScreenTopLeftGet());
		m_hudPalette = AManager.Instantiate<CHudPalette>(m_spritePrefab, m_transform, Vector3.up * (l_remainingCenter - 1.3431f) + Vector3.left * 1.7f);
		m_hudLevels = AManager.Instantiate<CHudLevels>(m_spritePrefab, m_transform, Vector3.up * 2);
		m_hudHelp = AManager.Instantiate<CHudHelp>(m_spritePrefab, m_transform, Vector3.up * (l_middle - 1.3231f) + CCamera.ScreenRightGet());
		
		// The extra sprite is added only when that band is taller than KINDLY_COLORS_HEIGHT, and
		// it sits at -l_middle.
		if (l_heightHalf > l_nonOverlay + KINDLY_COLORS_HEIGHT) {
			CSprite kindlyColors = AManager.Instantiate<CSprite>(m_spritePrefab, m_transform, Vector3.down * l_middle);
			kindlyColors.SpriteSet(m_atlas, "KindlyColors");
			kindlyColors.OrderSet((int)DSprite.EOrder.HUD);
		}
		// State
		m_state = EState.PLAYING;
	}
	
	protected void Start() {
		// Analytics Duration Play
		if (m_continueAllowed) {
			CAnalytics.EventTimedLog("Ingame_Play");
		} else {
			CAnalytics.EventTimedLog("Ingame_Continue", "Level_Start", string.Empty + (m_mode.LevelGet() + 1));
		}
		m_tutorial = CApplication.TutorialCheck();
		if (m_tutorial) {
			AMenu.PopupHelpOpen(CPopupHelp.EMode.TUTORIAL);
		} else if (CApplication.AdsDisplayCheck()) {
			TManagerSingleton<CMusicManager>.Get().Stop(1f);
			AMenu.PopupWaitOpen(false);
			CApplication.AdsDisplay(AdInterstitialCompleted);
		} else {
			TManagerSingleton<CMusicManager>.Get().Stop(1f);
			SequencePlayLevel();
		}
	}
	
	public override void ExplicitUpdate() {
		// While paused, nothing updates, including the grid and the mode.
		if (m_paused) {
			return;
		}
		switch (m_state) {
			case EState.PLAYING: {
					if (m_mode.OverIs()) {
						CAnalytics.EventTimedEnd(m_continueAllowed ? "Ingame_Play" : "Ingame_Continue",
								"Level_End", string.Empty + (m_mode.LevelGet() + 1));
						m_hudQuit.Pause();
						int l_score = m_mode.ScoreGet();
						CApplication.HighscoreUpdate(l_score);
						// The rating and login counters only count games that end before a
						// continue has been used.
						if (m_continueAllowed) {
							CApplication.RatingCounterIncrease();
							CApplication.LoginCounterIncrease();
						}
						CApplication.Save();
						SequencePlayNoMoreMoves();
						// The end popup opens 3.5 seconds later and offers a continue only if one
						// remains.
						StartCoroutine(PopupEndOpen(3.5f));
						// Switching to OVER makes this branch run once per game end, while the
						// grid and mode keep updating below.
						m_state = EState.OVER;
					}
				break;
			}
			case EState.OVER: {
				break;
			}
		}
		// Logic
		m_grid.ExplicitUpdate();
		m_mode.Update();
		// GUI
		m_hudQuit.ExplicitUpdate();
		m_hudPalette.ExplicitUpdate();
		m_hudLevels.ExplicitUpdate();
		m_hudHelp.ExplicitUpdate();
		m_mode.HudUpdate();
	}
	
	private void AdInterstitialCompleted(AAd.EService a_service, bool a_clicked) {
		string l_action = a_clicked ? "Clicked" : "Closed";
		if (a_service == AAd.EService.AD_MOB) {
			CAnalytics.EventLog("Ad_Interstitial_Mob",
					"Ad_Action", l_action);
		} else {
			CAnalytics.EventLog("Ad_Interstitial_Chartboost",
					"Ad_Action", l_action);
		}
		AMenu.PopupClose();
	}
	
	//--------------------------------------------------
	
	public void MenuLoad() {
		// Leaving the game drops any resumable save, then unloads the sounds and music sequence
		// that Awake loaded.
		CGameStorage.Delete();
		TManagerSingleton<CSoundManager>.Get().DynamicUnload();
		TManagerSingleton<CMusicSequencer>.Get().Unload();
		TManagerSingleton<CApplication>.Get().MenuLoad(CMenuManager.EMenu.PLAY);
	}

	public IEnumerator PopupEndOpen(float a_delay) {
		yield return new WaitForSeconds(a_delay);
		
		CMenuManager l_menuManager = TManagerSingleton<CMenuManager>.Get();
		
		if (m_continueAllowed) {
			l_menuManager.PopupOpen(CMenuManager.EPopup.INGAME, CMenuManager.EPopupContent.INGAME_CONTINUE);
		} else {
			l_menuManager.PopupOpen(CMenuManager.EPopup.INGAME, CMenuManager.EPopupContent.INGAME_END);
		}
	}
	
	public void SequencePlayLevel() {
		int l_level = m_mode.LevelGet();
		int l_key = l_level;
		// The first MUSIC_INTRO_COUNT levels each get their own track, and later levels cycle
		// through the next MUSIC_LOOP_COUNT. For example, level 6 gives key 3 ("Level04") and
		// level 7 gives key 4 ("Level05").
		if (l_level >= MUSIC_INTRO_COUNT) {
			l_key = MUSIC_INTRO_COUNT + (l_level - MUSIC_INTRO_COUNT) % (MUSIC_LOOP_COUNT);
		}
		TManagerSingleton<CMusicSequencer>.Get().Schedule("Level" + "0" + (l_key + 1), DVolume.HIGH, 1f, 1000, true);
	}
	
	public void SequencePlayNoMoreMoves() {
		TManagerSingleton<CMusicSequencer>.Get().Schedule("NoMoreMoves", DVolume.HIGH, 0f, 500, false);
	
	}
	
	public void SequenceStop() {
		TManagerSingleton<CMusicSequencer>.Get().Stop(1f);
	}
	
}
