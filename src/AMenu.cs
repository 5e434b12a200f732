/*
 * Base MonoBehaviour for menu screens. Awake caches the transform, Start starts menu music and
 * asks for localization, and OnDestroy unloads the sprite it loaded. Localization is deferred:
 * LocalizationRequest raises a flag when a language manager exists, and the next LateUpdate calls
 * the virtual Localize, whose base version clears that flag. The popup and menu helpers each fetch
 * CMenuManager.Get() and do nothing when it returns null. The class also offers sound shortcuts,
 * child and component lookups relative to the cached transform, and label helpers that skip
 * unchanged text.
 */
using UnityEngine;

public class AMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. ParentFind, ChildFind, ComponentGet and Localize(string, string) read it, so
    /// they can't be used before Awake has run.
    /// </summary>
    protected Transform m_transform;

    /// <summary>
    /// Set by LocalizationRequest and cleared by the base Localize. While it is true, every
    /// LateUpdate calls Localize.
    /// </summary>
    private bool m_localize;
    /// <summary>
    /// Holds only the sprite from the most recent SpriteLoad or SpriteSplashLoad call, which
    /// SpriteUnload releases.
    /// </summary>
    private Sprite m_sprite;

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call base so this cache exists before their own
        // child lookups.
        m_transform = transform;
    }

    protected virtual void Start()
    {
        // Play Music.
        MusicPlay();
        // UI Localization.
        LocalizationRequest();
    }

    public virtual void ExplicitUpdate()
    {
    }

    /// <summary>
    /// An override of Localize that never calls base.Localize leaves the flag set, so Localize
    /// would run on every LateUpdate.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (m_localize == true)
        {
            Localize(); 
        }
    }

    protected virtual void OnDestroy()
    {
        // Clear Memory.
        SpriteUnload();
    }

    /* Menu */
    public virtual void OnButtonBack()
    {        
    }
    
    /// <summary>
    /// An inactive GameObject gets no LateUpdate, so a pending localization waits until the menu is
    /// active again.
    /// </summary>
    public void ActiveSet(bool a_activated)
    {
        transform.gameObject.SetActive(a_activated);
    }
    /* Menu */

    /* Popup */
    public static void MenuOpen(CMenuManager.EMenu a_menu)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.MenuOpen(a_menu);
        }
    }

    public static void PopupOpen(CMenuManager.EPopupContent a_content)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupOpen(CMenuManager.EPopup.DEFAULT, a_content);
        }
    }

    public static void PopupHelpOpen(CPopupHelp.EMode a_mode)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            // The static mode is stored before PopupOpen so it is already in place when the help
            // popup opens. The third argument is true only for EMode.HELP.
            CPopupHelp.s_mode = a_mode;
            menuManager.PopupOpen(CMenuManager.EPopup.DEFAULT, CMenuManager.EPopupContent.HELP, a_mode == CPopupHelp.EMode.HELP, true);
        }        
    }

    public void PopupErrorOpen(string a_keyTitle, string a_keyDescription)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupErrorOpen(a_keyTitle, a_keyDescription);
        }
    }

    public static void PopupWaitOpen(bool a_contentShow)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupOpen(CMenuManager.EPopup.WAIT, CMenuManager.EPopupContent.WAIT, false, a_contentShow);
        }
    }

    public static void PopupInfoOpen(CMenuManager.EPopupContent a_content)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupOpen(CMenuManager.EPopup.INFO, a_content, false, true);
        }
    }

    public void PopupContentChange(CMenuManager.EPopupContent a_content)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupContentChange(a_content, true);
        }
    }

    public static void PopupClose()
    {
        // The parameterless overload always plays the close sound.
        PopupClose(true);
    }

    public static void PopupClose(bool a_sound)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            // The close sound plays before the manager closes the popup. Neither happens when
            // there is no manager.
            if(a_sound == true)   
            { 
                SoundPlayPopupClose();
            }

            menuManager.PopupClose();
        }        
    }

    public void PopupCloseColorSet(Color a_color)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupCloseColorSet(a_color);
        }
    }

    public void PopupCloseActiveSet(bool a_active)
    {
        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.PopupCloseActiveSet(a_active);
        }
    }
    /* Popup */
    /* Localization */
    #region Localization
    public virtual void LocalizationRequest()
    {
        // Nothing is translated here. The flag defers the work to the next LateUpdate, and without
        // a language manager nothing happens.
        if (CLanguageManager.Get() != null)
        {
            m_localize = true;
        }
    }

    public virtual void Localize()
    {
        m_localize = false;
    }

    public void Localize(string a_labelName, string a_textKey)
    {
        // The named child must exist and carry a UILabel, because the result is used without a
        // null check.
        UILabel label = ChildFind<UILabel>(m_transform, a_labelName);
        label.text = DText.Get(a_textKey);
    }
    #endregion
    /* Localization */

    /* Sprite */
    protected void SpriteLoad(string a_uiName, string a_spriteName)
    {
        CApplication application = CApplication.Get();
        // Without a CApplication nothing is loaded, and the UI sprite keeps its current image.
        if (application == null)
        {
            return;
        }

        Sprite sprite = CSprite.ResourceLoad(a_spriteName);
        UI2DSprite ui = ChildFind<UI2DSprite>(a_uiName);
        ui.sprite2D = sprite;
        m_sprite = sprite;

        // Size is the sprite's texture rect times the UI ratio, truncated to int. For example, a
        // 200×100 rect at ratio 1.5 gives 300×150.
        float resolutionFactor = CApplication.ResolutionUiRatioGet();
        ui.width = (int)(sprite.textureRect.width * resolutionFactor);
        ui.height = (int)(sprite.textureRect.height * resolutionFactor);
    }

    protected void SpriteSplashLoad(string a_uiName, string a_spriteName)
    {
        CApplication application = CApplication.Get();
        if (application == null)
        {
            return;
        }

        Sprite sprite = CSprite.ResourceLoad(a_spriteName);
        UI2DSprite ui = ChildFind<UI2DSprite>(a_uiName);
        ui.sprite2D = sprite;
        m_sprite = sprite;

        // Splash images are also scaled by the camera UI size. For example, 200 wide with camera 2
        // and ratio 1.5 gives 600.
        float cameraFactor = CApplication.CameraUiSizeGet();
        float resolutionFactor = CApplication.ResolutionUiRatioGet();
        ui.width = (int)(sprite.textureRect.width * cameraFactor * resolutionFactor);
        ui.height = (int)(sprite.textureRect.height * cameraFactor * resolutionFactor);
    }

    protected void SpriteUnload()
    {
        if (m_sprite != null)
        {
            Resources.UnloadAsset(m_sprite);
            // Clearing the reference makes a second SpriteUnload call do nothing.
            m_sprite = null;
        }
    }
    /* Sprite */
    /* Sound */
    #region Sound
    public static void MusicPlay()
    {
        // Menu music starts only when no CGameManager exists and the music manager isn't already
        // playing, so reopening a menu doesn't restart the track.
        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            return;
        }

        CMusicManager musicManager = CMusicManager.Get();
        if (musicManager != null && musicManager.PlayingIs() == false)
        {
            musicManager.Play("Menu/Main", DVolume.MEDIUM, 1f);
        }
    }

    private static void SoundPlay(string a_name, float a_volume)
    {
        // Every sound shortcut below goes through here. A missing sound manager silently skips
        // playback.
        CSoundManager soundManager = CSoundManager.Get();
        if (soundManager != null)
        {
            soundManager.Play(a_name, a_volume, 0f, 0f);
        }
    }

    public static void SoundPlayOk()
    {
        SoundPlay("Ok", DVolume.MEDIUM);
    }

    public static void SoundPlayBack()
    {
        SoundPlay("Back", DVolume.HIGH);
    }

    public static void SoundPlayItem()
    {
        SoundPlay("Item", DVolume.HIGH);
    }

    public static void SoundPlayPopupOpen()
    {
        SoundPlay("PopupOpen", DVolume.MEDIUM);
    }

    public static void SoundPlayPopupClose()
    {
        SoundPlay("PopupClose", DVolume.MEDIUM);        
    }
    #endregion
    /* Sound */
    /* Find */
    #region Find

    protected T ParentFind<T>() where T : MonoBehaviour
    {
        return NGUITools.FindInParents<T>(m_transform);
    }

    protected T ChildFind<T>(string a_name) where T : MonoBehaviour
    {
        return ChildFind<T>(m_transform, a_name);
    }

    protected static T ChildFind<T>(Transform a_parent, string a_name) where T : MonoBehaviour
    { 
        // Transform.Find takes a direct child name or a slash-separated path below a_parent. When
        // nothing matches, default(T) (null) is returned.
        Transform child = a_parent.Find(a_name);

        if (child)
        {
            return child.GetComponent<T>();
        }

        return default(T);
    }

    protected T ComponentGet<T>() where T : MonoBehaviour
    {
        return ComponentGet<T>(m_transform);
    }

    protected static T ComponentGet<T>(Transform a_transform) where T : MonoBehaviour
    {
        return a_transform.GetComponent<T>();
    }
    #endregion
    /* Find */

    /* UI Change */
    #region UI Change
    protected static void TextChange(UILabel a_label, string a_text)
    {
        // Assigns only when the text is non-null and differs, so null leaves the label unchanged
        // and equal text is not reassigned.
        if (a_text != null && (a_text.CompareTo(a_label.text) != 0))
        {
            a_label.text = a_text;
        }
    }

    protected void TextChange(string a_labelName, string a_text)
    {
        // The named child must exist with a UILabel, since label is used without a null check.
        UILabel label = ChildFind<UILabel>(m_transform, a_labelName);

        if (a_text != null && (a_text.CompareTo(label.text) != 0))
        {
            label.text = a_text;
        }
    }
    #endregion
    /* UI Change */

    /* Widget */
    protected static void AlphaInterpolate<T>(T a_widget, float a_distance, float a_start, float a_end) where T : UIWidget
    {
        // Only alpha is replaced; the widget's RGB stays as it was.
        Color color = a_widget.color;
        color.a = CMath.Interpolate(a_distance, a_start, a_end);
        a_widget.color = color;
    }
    /* Widget */
}
