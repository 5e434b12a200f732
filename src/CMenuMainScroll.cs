/*
 * Tracks which of three horizontally scrolled menu items is centred and highlights the matching
 * page indicator. Start looks up the scroll view, the three indicator sprites and the width of the
 * "Like" item, and records the view's starting x. Update then turns how far the view has moved
 * into an item index each frame. The scroll items read that index and width through ItemIndexGet
 * and ItemWidthGet, so the getters return -1 and 0 until Start has run.
 */
using UnityEngine;

/**
* @description Display possible games to access
**/
#region CLASS

[AddComponentMenu("Menu/Main/Scroll")]
public class CMenuMainScroll : AMenu
{
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
	const	int    			ITEM_COUNT		= 3;
    /// <summary>
    /// Half the item count, 1.5, bounds the offset from ItemOffsetGet on each side.
    /// </summary>
    const   float           ITEM_COUNT_HALF = ITEM_COUNT * 0.5f;
    private UIScrollView    m_scrollView;
    private float           m_scrollInitialX;
    private float           m_itemWidth;
    private UISprite[]      m_pageIndicators = new UISprite[ITEM_COUNT];
    private	int				m_itemIndex 	= -1;
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuMainScroll() : base()
    {
    }


    public float ItemWidthGet()
    {
        return m_itemWidth;
    }


	public int ItemIndexGet()
	{
		return m_itemIndex;
	}
	

	//---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();

        m_scrollView      = ChildFind<UIScrollView>("View");
        
        for (int t_index = 0; t_index < ITEM_COUNT; t_index++)
        {
            m_pageIndicators[t_index] = ChildFind<UISprite>(string.Concat("Pages/", t_index));
        }
        
        UIWidget t_item         = ChildFind<UIWidget>(m_scrollView.transform, "Like");
        Vector3[]t_itemCorners  = t_item.worldCorners;
        m_itemWidth             = Mathf.Abs(t_itemCorners[2].x - t_itemCorners[1].x);
        m_scrollInitialX        = m_scrollView.transform.position.x;
		// Index 1 is the middle item, which matches the zero offset at the starting position.
		m_itemIndex 			= 1;
	}


    public void Update()
    {
        float t_itemOffset  = ItemOffsetGet();
        // Offset 0 maps to the middle item. A drift of 0.7 item widths rounds to 1 and gives index
        // 2. An offset of -1.5 rounds to -2, gives -1 and is clamped to 0.
        m_itemIndex         = 1 + Mathf.RoundToInt(t_itemOffset);
        m_itemIndex         = Mathf.Clamp(m_itemIndex, 0, ITEM_COUNT-1);
        
        for (int t_index = 0; t_index < ITEM_COUNT; t_index++)
        {
            // Only the centred item's indicator is black; the other two are gray.
            m_pageIndicators[t_index].color = (t_index == m_itemIndex) ? Color.black : Color.gray;
        }
    }


    //---------------------------------------------------------------------
    private float ItemOffsetGet()
    {
        // The distance is positive when the view has moved left of its start, so moving content
        // left advances toward higher indices. Dividing by m_itemWidth needs Start to have
        // measured a non-zero width.
        float t_distance = m_scrollInitialX - m_scrollView.transform.position.x;
        float t_offset   = t_distance / m_itemWidth;

        return Mathf.Clamp(t_offset, -ITEM_COUNT_HALF, ITEM_COUNT_HALF);
    }

    #endregion
}

#endregion
