/*
 * Styles one item of the main scroll view by its object name and fades it as the view scrolls away
 * from it. Start finds the parent scroll component and the scroll view. It picks an index and tint
 * for the names "Settings", "Like" and "Help" and records the item's starting x. LateUpdate
 * enables the icon's collider only while the parent scroll reports this item's index, so only the
 * centred icon takes clicks. It recomputes the title, subtitle, icon colour and scale whenever the
 * scroll position changes. Other names keep index -1 and a white tint.
 */
using UnityEngine;

/**
* @description Scroll view menu item to select a game type
**/
#region CLASS

[AddComponentMenu("Menu/Main/ScrollItem")]
public class CMenuMainScrollItem : AMenu
{
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
    private CMenuMainScroll m_scroll;
    private UIScrollView    m_scrollView;
    private UILabel	        m_title;
	private UILabel	        m_subtitle;
	private UISprite        m_icon;
    private Collider        m_iconCollider;
    private float           m_initialX;
    private Color32         m_initialColor  = Color.white;
    /// <summary>
    /// Starting at infinity makes the first LateUpdate always differ, so the fade is applied at
    /// least once.
    /// </summary>
    private float           m_distanceLast  = Mathf.Infinity; //Used to not update each frame, but when the position has changed
	private	int				m_itemIndex		= -1;
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuMainScrollItem() : base()
    {
    }


	//---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();

        m_scroll        = ParentFind<CMenuMainScroll>();
        m_scrollView    = ParentFind<UIScrollView>();
        m_title         = ChildFind<UILabel>("Title");
        m_subtitle      = ChildFind<UILabel>("Subtitle");
        m_icon          = ChildFind<UISprite>("Icon");
        m_iconCollider  = m_icon.GetComponent<Collider>();
        m_initialX      = m_transform.position.x;
        
        // The object name picks the index, which must match the order CMenuMainScroll counts in:
        // Settings 0, Like 1, Help 2.
        if (name.CompareTo("Settings") == 0)
        {
            m_itemIndex     = 0;
            m_initialColor  = DColor.VIOLET;
        }
        else if (name.CompareTo("Like") == 0)
        {
            m_itemIndex     = 1;
            m_initialColor  = DColor.RED;
        }
        else if (name.CompareTo("Help") == 0)
        {
            m_itemIndex     = 2;
            m_initialColor  = DColor.BLUE;
        }
        
        m_title.color       = m_initialColor;
        // Low resolution screens get the larger subtitle font, 30 instead of 26.
        m_subtitle.fontSize = CApplication.ResolutionLowIs() ? 30 : 26;
    }


    // Called after updates
    public override void LateUpdate()
    {
        base.LateUpdate();
        
        //Update icon collider state in function of its index to the scroll
        bool t_colliderNew = (m_scroll.ItemIndexGet() == m_itemIndex);
        
        // The collider is written only when its state changes, not every frame.
        if (m_iconCollider.enabled != t_colliderNew)
        {
            m_iconCollider.enabled = t_colliderNew;
        }
        
        //Update transparency
        float t_scrollX     = m_scrollView.transform.position.x;
        // The distance is the absolute sum of the item's starting x and the view's current world
        // x.
        float t_distanceNew = Mathf.Abs(m_initialX + t_scrollX);
        
        if (t_distanceNew != m_distanceLast)
        {
            float t_distanceMin = 0;
            float t_distanceMax = m_scroll.ItemWidthGet();
            // The distance is normalised against one item width to give the fade factor. At 0 the
            // title and subtitle get alpha 1, the icon keeps its tint and the scale stays 1.
            // Toward 1 they move to alpha 0, gray and 0.8 scale. Color.Lerp clamps the factor to
            // the 0 to 1 range.
            float t_transparent = CMath.Normalize(t_distanceMin + t_distanceNew, t_distanceMax);

            AlphaInterpolate(m_title, t_transparent, 1f, 0f);
            AlphaInterpolate(m_subtitle, t_transparent, 1f, 0f);

            m_icon.color            = Color.Lerp(m_initialColor, Color.grey, t_transparent);
            m_icon.transform.localScale = Vector3.one * CMath.Interpolate(t_transparent, 1f, 0.8f);

            // Storing the distance makes later frames skip this block until the view moves.
            m_distanceLast      = t_distanceNew;
        }
    }

    #endregion
}

#endregion
