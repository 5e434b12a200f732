/*
 * Singleton that owns one current menu and a stack of up to POPUP_COUNT_MAX popups, each
 * instantiated from inspector prefab arrays as a child of the UI camera. An enum value indexes
 * both a prefab array and a name array, so each enum's order must match both. Opening a popup
 * pauses CGameManager, and closing the last one resumes it. The UI root stays active only while a
 * menu or popup is open. Back presses, ExplicitUpdate and relocalization are forwarded to the top
 * popup or menu, or to every open one.
 */
using UnityEngine;

public class CMenuManager : TManagerSingleton<CMenuManager>
{
    #region Constants
    public const int POPUP_COUNT_MAX = 3;
    /// <summary>
    /// Spaces stacked popup panels: the first is at depth 10, the second at 20 and the third at 30,
    /// so each draws over the one below.
    /// </summary>
    public const int POPUP_DEPTH = 10;
    #endregion

    #region Attributes
    UIRoot m_uiRoot;
    UICamera m_uiCamera;
    Transform m_root;

    AMenu m_menu;

    /// <summary>
    /// Number of open popups; PopupOpen and PopupClose keep it equal to m_popupIndex + 1.
    /// </summary>
    int m_popupCount;
    #endregion

    #region Enumerees
    public enum EMenu
    {
        SPLASH=0,
        MAIN,
        PLAY,
        COUNT
    }

    public enum EPopup
    {
        DEFAULT=0,
        INGAME,
        ERROR,
        WAIT,
        INFO,
        COUNT
    }

    public enum EPopupContent
    {
        SETTINGS=0,
        LIKE,
        HELP,
        CREDITS,
        INGAME_QUIT,
        INGAME_CONTINUE,
        INGAME_END,
        ERROR,
        WAIT,
        RATE,
        LOGIN,
        COUNT
    }
    #endregion

    #region Public Inspector
    public AMenu[] m_menuPrefabs = new AMenu[(int)EMenu.COUNT];
    public CMenuPopup[] m_popupPrefabs = new CMenuPopup[(int)EPopup.COUNT];
    public AMenu[] m_popupContentPrefabs = new AMenu[(int)EPopupContent.COUNT];
    #endregion

    #region Private Inspector
    readonly string[] MENU_NAMES = new string[]
    {
        "Splash",
        "Main",
        "Play"
    };

    readonly string[] POPUP_NAMES = new string[]
    {
        "Default",
        "Ingame",
        "Error",
        "Wait",
        "Info"
    };

    readonly string[] POPUP_CONTENT_NAMES = new string[]
    {
        "Settings",
        "Like",
        "Help",
        "Credits",
        "IngameQuit",
        "IngameContinue",
        "IngameEnd",
        "Error",
        "Wait",
        "Rate",
        "Login"
    };
    #endregion

    #region Attributes
    CMenuPopup[] m_popups = new CMenuPopup[POPUP_COUNT_MAX];
    /// <summary>
    /// Index of the top popup in m_popups, -1 when none is open.
    /// </summary>
    int m_popupIndex = -1;
    #endregion

    #region Attributes
    /// <summary>
    /// Keys stored by PopupErrorOpen and read back by CPopupError when it localizes.
    /// </summary>
    string m_errorKeyTitle = string.Empty;
    string m_errorKeyDescription = string.Empty;
    #endregion

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();

        // Needs a UIRoot among the children and a UICamera under it; the camera transform becomes
        // the parent of every menu and popup.
        m_uiRoot = GetComponentInChildren<UIRoot>();
        m_uiCamera = m_uiRoot.GetComponentInChildren <UICamera>();
        m_root = m_uiCamera.transform;

        // Hides the root at once, since nothing is open yet.
        UiRootVisibilityChange();

        CApplication application = CApplication.Get();

        if (application != null)
        {
            ResolutionChange(CApplication.ResolutionGet(), CApplication.CameraUiSizeGet());

            // The first menu opens only when no game manager exists.
            if (CGameManager.Get() == null)
            {
                MenuOpen(application.MenuFirstGet());
            }
        }
    }
    #endregion

    #region Public
    public bool OnButtonBack()
    {
        // The top popup handles back before the menu; false means nothing was open to handle it.
        if (PopupOpenedIs())
        {
            m_popups[m_popupIndex].OnButtonBack();
            return true;
        }
        else if (MenuOpenedIs())
        {
            m_menu.OnButtonBack();
            return true;
        }
        return false;
    }

    public void ResolutionChange(DResolution.EType a_resolution, float a_cameraUiSize)
    {
        if (m_uiCamera != null)
        {
            m_uiCamera.cachedCamera.orthographicSize = a_cameraUiSize;
        }
    }

    public void MenuOpen(CMenuManager.EMenu a_menu)
    {
        int index = (int)a_menu;

        MenuOpen(MENU_NAMES[index], m_menuPrefabs[index]);
    }
    #endregion

    #region Protected

    protected void MenuOpen(string a_name, AMenu a_menu)
    {
        // Only one menu exists at a time: the current one is destroyed before the prefab is
        // copied.
        MenuClose();

        GameObject gameObject = NGUITools.AddChild(m_root.gameObject, a_menu.gameObject);
        gameObject.name = a_name;
        m_menu = gameObject.GetComponent<AMenu>();

        UiRootVisibilityChange();
    }

    public bool MenuOpenedIs()
    {
        return m_menu != null;
    }

    public void MenuClose()
    {
        if (m_menu != null)
        {
            Destroy(m_menu.gameObject);
            m_menu = null;

            UiRootVisibilityChange();
        }
    }

    //Popups
    public void PopupOpen(CMenuManager.EPopup a_popup, CMenuManager.EPopupContent a_content)
    {
        PopupOpen(a_popup, a_content, true, true);
    }

    public void PopupOpen(CMenuManager.EPopup a_popup, CMenuManager.EPopupContent a_content, bool a_animate, bool a_contentShow)
    {
        int index = (int)a_popup;
        PopupOpen(POPUP_NAMES[index], m_popupPrefabs[index], a_content, a_animate, a_contentShow);
    }

    public void PopupErrorOpen(string a_keyTitle, string a_keyDescription)
    {
        m_errorKeyTitle = a_keyTitle;
        m_errorKeyDescription = a_keyDescription;

        int index = (int)EPopup.ERROR;
        PopupOpen(POPUP_NAMES[index], m_popupPrefabs[index], EPopupContent.ERROR, true, true);
    }

    protected void PopupOpen(string a_name, CMenuPopup a_popup, CMenuManager.EPopupContent a_content, bool a_animate, bool a_contentShow)
    {
        // A full stack closes its top popup first, so a fourth popup replaces the third: the count
        // drops from 3 to 2, returns to 3, and the depth stays 30.
        if (m_popupCount >= POPUP_COUNT_MAX)
        {
            PopupClose();
        }

        if (a_animate)
        {
            AMenu.SoundPlayPopupOpen();
        }

        // Index and count advance before the popup is stored, so m_popups[m_popupIndex] is the new
        // slot.
        m_popupIndex += 1;
        m_popupCount += 1;

        GameObject gameObject = NGUITools.AddChild(m_root.gameObject, a_popup.gameObject);
        gameObject.name = a_name;

        CMenuPopup popup = gameObject.GetComponent<CMenuPopup>();
        popup.Initialize(a_animate);

        m_popups[m_popupIndex] = popup;

        UIPanel panel = gameObject.GetComponent <UIPanel>();
        panel.depth = m_popupCount * POPUP_DEPTH;

        // Content is placed after storing, because PopupContentChange works on PopupCurrentGet,
        // the top of the stack.
        PopupContentChange(a_content, a_contentShow);

        UiRootVisibilityChange();

        // Every open pauses the game, but PopupClose resumes it only after the last popup closes.
        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            gameManager.Pause();
        }
    }

    public bool PopupOpenedIs()
    {
        return m_popupCount > 0;
    }

    public CMenuPopup PopupCurrentGet()
    {
        if (m_popupCount > 0 && m_popupIndex >= 0 && m_popupIndex < POPUP_COUNT_MAX)
        {
            return m_popups[m_popupIndex];
        }
        return null;
    }

    public void PopupContentChange(CMenuManager.EPopupContent a_content, bool a_contentShow)
    {
        CMenuPopup popup = PopupCurrentGet();

        int index = (int)a_content;
        popup.ContentChange(POPUP_CONTENT_NAMES[index], m_popupContentPrefabs[index], a_contentShow);
    }

    /// <summary>
    /// Closes only the top popup; those beneath stay open.
    /// </summary>
    public void PopupClose()
    {
        if (PopupOpenedIs())
        {
            m_popups[m_popupIndex].Close();
            m_popups[m_popupIndex] = null;
            m_popupIndex -= 1;
            m_popupCount -= 1;

            if (!PopupOpenedIs())
            {
                UiRootVisibilityChange();

                CGameManager gameManager = CGameManager.Get();
                if (gameManager != null)
                {
                    gameManager.Resume();
                }
            }
        }
	}

    public void PopupCloseColorSet(Color a_color)
    {
        CMenuPopup popup = PopupCurrentGet();
        if (popup != null)
        {
            popup.CloseColorSet(a_color);
        }
    }

    public void PopupCloseActiveSet(bool a_active)
    {
        CMenuPopup popup = PopupCurrentGet();
        if (popup != null)
        {
            popup.CloseActiveSet(a_active);
        }
    }

    public string ErrorKeyTitleGet()
    {
        return m_errorKeyTitle;
    }

    public string ErrorKeyDescriptionGet()
    {
        return m_errorKeyDescription;
    }

    public void Relocalize()
    {
        if (m_menu != null)
        {
            m_menu.LocalizationRequest();
        }

        // Walks the stack from bottom to top over the open slots only.
        for (int a = 0; a < m_popupCount; a++)
        {
            CMenuPopup popup = m_popups[a];
            if (popup != null)
            {
                popup.LocalizationRequest();
            }
        }
    }

    void UiRootVisibilityChange()
    {
        bool visible = MenuOpenedIs() || PopupOpenedIs();
        NGUITools.SetActive(m_uiRoot.gameObject, visible);
    }
    #endregion

    #region TManagerSingleton
    public override void ExplicitUpdate()
    {
        if (m_menu != null)
        {
            m_menu.ExplicitUpdate();
        }

        for (int a = 0; a < m_popupCount; a++)
        {
            CMenuPopup popup = m_popups[a];
            if (popup != null)
            {
                popup.ExplicitUpdate();
            }
        }
    }
    #endregion
}
