/*
 * Paged help popup content with two modes selected by the static s_mode, which must be set before
 * Start runs, because Start, paging and localization all read it. A page index is mapped through
 * PAGES_ID_HELP or PAGES_ID_TUTORIAL to a page id, and that id picks the title key, the
 * description key and the sprite named "Help" plus the id. PageLoad redraws the current page;
 * previous and next unload the sprite, move the index and call it again. Tutorial mode hides the
 * close button, and its last page swaps the pager for the tutorial widget.
 */
using UnityEngine;

[AddComponentMenu("Menu/Help/Content")]
public class CPopupHelp : AMenu
{
    #region Enumerees
    public enum EMode
    {
        HELP=0,
        TUTORIAL
    }
    #endregion

    #region Constants
    /// <summary>
    /// Must equal the lengths of PAGES_ID_HELP and PAGES_ID_TUTORIAL, which PageIdGet indexes.
    /// </summary>
    const int PAGE_COUNT = 9;

    const int PAGE_COUNT_TUTORIAL = 3;

    /// <summary>
    /// NGUI color tags that color the page counter.
    /// </summary>
    const string COLOR_BLUE = "[0C7BC2]";

    const string COLOR_GREEN = "[48C90E]";

    /// <summary>
    /// Page ids index TITLE_KEYS and both description arrays, which hold one entry for each id from
    /// 0 to 9.
    /// </summary>
    const int PAGE_ID_CHAINS_PAINT = 0;
    const int PAGE_ID_CHAINS_BICOLOR = 1;
    const int PAGE_ID_CHAINS_LENGTH = 2;
    const int PAGE_ID_CHAINS_BEST = 3;
    const int PAGE_ID_CHAINS_LONG = 4;
    const int PAGE_ID_BONUS = 5;
    const int PAGE_ID_COMBOS = 6;
    const int PAGE_ID_ENDLESS = 7;
    const int PAGE_ID_FRIENDS = 8;
    const int PAGE_ID_TIPS = 9;
    #endregion

    #region Private Inspector
    static readonly string[] TITLE_KEYS = new string[]
    {
        DTextKey.CHAINS_PAINT_UC,
        DTextKey.CHAINS_BICOLOR_UC,
        DTextKey.CHAINS_LENGTH_UC,
        DTextKey.CHAINS_BEST_UC,
        DTextKey.CHAINS_LONG_UC,
        DTextKey.BONUS_UC,
        DTextKey.COMBOS_UC,
        DTextKey.ENDLESS_UC,
        DTextKey.FRIENDS_UC,
        DTextKey.TIPS_DRAWING_TITLE_UC
    };

    static readonly string[] DESCRIPTION_KEYS_HELP = new string[]
    {
        DTextKey.CHAINS_PAINT_DESC_UC,
        DTextKey.CHAINS_BICOLOR_DESC_UC,
        DTextKey.CHAINS_LENGTH_DESC_UC,
        DTextKey.CHAINS_BEST_DESC_UC,
        DTextKey.CHAINS_LONG_DESC_UC,
        DTextKey.BONUS_DESC_UC,
        DTextKey.COMBOS_DESC_UC,
        DTextKey.ENDLESS_DESC_UC,
        DTextKey.FRIENDS_DESC_UC,
        DTextKey.TIPS_DRAWING_DESC_UC
    };

    /// <summary>
    /// Only the first entry differs from DESCRIPTION_KEYS_HELP, giving the paint page its tutorial
    /// wording.
    /// </summary>
    static readonly string[] DESCRIPTION_KEYS_TUTORIAL = new string[]
    {
        DTextKey.CHAINS_PAINT_DESC_UC_TUTORIAL,
        DTextKey.CHAINS_BICOLOR_DESC_UC,
        DTextKey.CHAINS_LENGTH_DESC_UC,
        DTextKey.CHAINS_BEST_DESC_UC,
        DTextKey.CHAINS_LONG_DESC_UC,
        DTextKey.BONUS_DESC_UC,
        DTextKey.COMBOS_DESC_UC,
        DTextKey.ENDLESS_DESC_UC,
        DTextKey.FRIENDS_DESC_UC,
        DTextKey.TIPS_DRAWING_DESC_UC
    };

    /// <summary>
    /// This order puts ENDLESS before COMBOS and leaves out FRIENDS, so help index 6 gives id 7 and
    /// index 8 gives id 9, the tips page.
    /// </summary>
    static readonly int[] PAGES_ID_HELP = new int[]
    {
        PAGE_ID_CHAINS_PAINT,
        PAGE_ID_CHAINS_BICOLOR,
        PAGE_ID_CHAINS_LENGTH,
        PAGE_ID_CHAINS_BEST,
        PAGE_ID_CHAINS_LONG,
        PAGE_ID_BONUS,
        PAGE_ID_ENDLESS,
        PAGE_ID_COMBOS,
        PAGE_ID_TIPS
    };

    /// <summary>
    /// The tutorial shows ids 0, 1 and 3; its last page, id 3, also brings up the tutorial widget.
    /// </summary>
    static readonly int[] PAGES_ID_TUTORIAL = new int[]
    {
        PAGE_ID_CHAINS_PAINT,
        PAGE_ID_CHAINS_BICOLOR,
        PAGE_ID_CHAINS_BEST
    };
    #endregion

    #region Static
    /// <summary>
    /// Static, so a mode set before opening stays for later popups until it is changed.
    /// </summary>
    public static EMode s_mode = EMode.HELP;
    #endregion

    #region Attributes
    UIWidget m_schemeWidget;

    UIWidget m_tipsWidget;

    UILabel m_textTitle;

    UILabel m_textDescription;

    UIWidget m_pagesWidget;

    UILabel m_pagesLabel;

    CMenuButton m_pagesPrevious;

    CMenuButton m_pagesNext;

    UIWidget m_tutorialWidget;

    int m_pageIndex = 0;
    #endregion

    #region Public
    public override void OnButtonBack()
    {
        // In tutorial mode back steps to the previous page on every page except the last, and does
        // nothing on the first; in help mode, and on the tutorial's last page, it closes the
        // popup.
        if (s_mode == EMode.TUTORIAL && m_pageIndex < PageCountGet() - 1)
        {
            OnButtonPrevious();
        }
        else
        {
            PopupClose();
        }
        
    }

    public void OnButtonPrevious()
    {
        if (m_pageIndex > 0)
        {
            SoundPlayOk();

            SpriteUnload();
            m_pageIndex -= 1;
            PageLoad();
        }
    }

    public void OnButtonNext()
    {
        // On the last page, tutorial mode logs and closes, while help mode does nothing.
        if (m_pageIndex >= PageCountGet() - 1)
        {
            if (s_mode == EMode.TUTORIAL)
            {
                CAnalytics.EventLog("Tutorial_Reviewed");

                PopupClose();
            }
        }
        else
        {
            SoundPlayOk();

            // The sprite is unloaded before the index changes; PageLoad then loads the new page's
            // sprite.
            SpriteUnload();
            m_pageIndex += 1;
            PageLoad();
        }
    }
    #endregion

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        CAnalytics.EventLog(s_mode == EMode.HELP ? "Menu_Help" : "Tutorial_Open");

        m_schemeWidget = ChildFind<UIWidget>("Scheme");
        m_tipsWidget = ChildFind<UIWidget>("Tips");

        m_textTitle = ChildFind<UILabel>("Scheme/Text/Background/Title");
        m_textDescription = ChildFind<UILabel>("Scheme/Text/Background/Description");

        m_pagesWidget = ChildFind<UIWidget>("Pages");
        m_pagesLabel = ChildFind<UILabel>("Pages/Label");
        m_pagesPrevious = ChildFind<CMenuButton>("Pages/Previous");
        m_pagesNext = ChildFind<CMenuButton>("Pages/Next");
        m_tutorialWidget = ChildFind<UIWidget>("Tutorial");

        PopupCloseColorSet(DColor.BLUE);
        // The close button shows only in help mode.
        PopupCloseActiveSet(s_mode == EMode.HELP);

        NGUITools.SetActive(m_schemeWidget.gameObject, true);
        NGUITools.SetActive(m_tipsWidget.gameObject, false);
        NGUITools.SetActive(m_tutorialWidget.gameObject, false);
        NGUITools.SetActive(m_pagesWidget.gameObject, true);

        // Every opening starts again at the first page.
        m_pageIndex = 0;
        PageLoad();
    }
    #endregion

    #region Private
    void PageLoad()
    {
        if (s_mode == EMode.TUTORIAL)
        {
            // Page numbers are sent 1-based.
            CAnalytics.EventLog("Tutorial_Page", "Tutorial_Page", "" + (m_pageIndex+1));
        }
        else
        {
            CAnalytics.EventLog("Help_Page", "Help_Page", "" + (m_pageIndex + 1));
        }

        // In tutorial mode the last page hides the whole pager and shows the tutorial widget; on
        // other pages previous hides on the first page and next hides on the last.
        bool tutorialPage = m_pageIndex == PageCountGet() - 1;

        if (s_mode == EMode.TUTORIAL && tutorialPage)
        {
            NGUITools.SetActive(m_tutorialWidget.gameObject, true);
            NGUITools.SetActive(m_pagesWidget.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_pagesPrevious.gameObject, m_pageIndex > 0);
            NGUITools.SetActive(m_pagesNext.gameObject, m_pageIndex < PageCountGet() - 1);
        }

        int id = PageIdGet(m_pageIndex);

        // Only the tips id (9) shows the tips widget instead of the scheme and skips the sprite
        // and texts, since Localize fills the tips texts.
        bool showScheme = id != PAGE_ID_TIPS;
        NGUITools.SetActive(m_tipsWidget.gameObject, !showScheme);
        NGUITools.SetActive(m_schemeWidget.gameObject, showScheme);

        if (showScheme)
        {
            SpriteLoad("Scheme/Visual/Sprite", "Help" + id);
            TextChange(m_textTitle, DText.Get(TITLE_KEYS[id]));
            TextChange(m_textDescription, DText.Get(s_mode == EMode.HELP ? DESCRIPTION_KEYS_HELP[id] : DESCRIPTION_KEYS_TUTORIAL[id]));
        }

        PopupCloseActiveSet(s_mode == EMode.HELP);

        // Builds COLOR_GREEN + "3" + COLOR_BLUE + "/9" for the third help page.
        TextChange(m_pagesLabel, COLOR_GREEN + (m_pageIndex + 1) + COLOR_BLUE + "/" + PageCountGet());
    }

    int PageCountGet()
    {
        return s_mode == EMode.HELP ? PAGE_COUNT : PAGE_COUNT_TUTORIAL;
    }

    int PageIdGet(int a_index)
    {
        return s_mode == EMode.HELP ? PAGES_ID_HELP[a_index] : PAGES_ID_TUTORIAL[a_index];
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Title/Label", s_mode == EMode.TUTORIAL ? DTextKey.TUTORIAL_TITLE : DTextKey.HELP);

        Localize("Pages/Previous/Label", DTextKey.PREVIOUS);

        Localize("Pages/Next/Label", DTextKey.NEXT);

        Localize("Tutorial/Ok/Label", DTextKey.OK_UC);

        Localize("Tips/Scoring/Title", DTextKey.TIPS_SCORING_TITLE_UC);

        Localize("Tips/Scoring/Description", DTextKey.TIPS_SCORING_DESC_UC);

        Localize("Tips/Drawing/Title", DTextKey.TIPS_DRAWING_TITLE_UC);

        Localize("Tips/Drawing/Description", DTextKey.TIPS_DRAWING_DESC_UC);

        Localize("Tips/Colors/Title", DTextKey.TIPS_COLORS_TITLE_UC);

        Localize("Tips/Colors/Description", DTextKey.TIPS_COLORS_DESC_UC);
    }
    #endregion
}
