/*
 * Hosts a popup: a darkening overlay, a background panel holding one content menu copied from a
 * prefab, and an optional close button. Initialize sets whether the popup appears at once or
 * animates. When it animates, the next LateUpdate starts a timer, and ExplicitUpdate then grows
 * the background from zero and fades the overlay in over 0.3 seconds. ContentChange replaces the
 * content, draws it above the popup's own panel and requests localisation. Back presses and
 * localisation requests are passed on to the content, and Close destroys both the content and the
 * popup.
 */
using UnityEngine;

/**
* @description Display a popup with different type of content
**/
#region CLASS

[AddComponentMenu("Menu/Popup/Root")]
public class CMenuPopup : AMenu
{
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
	private	const	float			APPEARING_DURATION	= 0.3f;
	/// <summary>
	/// This is the overlay alpha once the popup has fully appeared.
	/// </summary>
	private	const	float			OVERLAY_ALPHA		= 0.85f;
    private UIWidget                m_overlay;
    private UIWidget                m_background;
    private UIWidget                m_close;
    private AMenu                   m_content;
    private bool                    m_animate;
    /// <summary>
    /// m_animate marks an animation waiting to start; m_animating stays true from the timer's start
    /// in LateUpdate until it runs out.
    /// </summary>
    private bool                    m_animating;
    private CTimer                  m_timer = new CTimer();
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuPopup() : base()
    {
    }


    //---------------------------------------------------------------------
    public override void OnButtonBack()
    {
        if (m_content != null)
        {
            m_content.OnButtonBack();
        }
    }
    
    

    public void OnButtonClose()
    {
        PopupClose();
    }


    //---------------------------------------------------------------------
    public void Initialize(bool a_animate)
    {
        m_animate = a_animate;

        if (m_animate)
        {
            // Starting transparent and at zero scale keeps the popup invisible until the animation
            // begins.
            m_overlay.alpha = 0;
            m_background.transform.localScale = Vector3.zero;
            m_animating     = false;
            m_timer.Clear();
        }
        else
        {
            m_overlay.alpha = OVERLAY_ALPHA;
            m_background.transform.localScale = Vector3.one;
        }
    }
    

    //---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
        m_overlay       = ChildFind<UIWidget>("Overlay");
        m_background    = ChildFind<UIWidget>("Background");
        m_close         = ChildFind<UIWidget>("Background/Button Close");
	}
	
	
    public override void ExplicitUpdate()
    {
		base.ExplicitUpdate();
		
        //Appearing animation
        if (m_animating)
        {
            m_timer.Update();

            if (m_timer.OverIs())
            {   
                // When the timer ends, the values snap to their final ones so the animation never
                // stops short of them.
                m_overlay.alpha                     = OVERLAY_ALPHA;
                m_background.transform.localScale   = Vector3.one;
                m_animating                         = false;
            }
            else
            {
                // The normalised timer value is inverted before the overlay is interpolated from 0
                // to 0.85 and the scale from 0 to 1.
                float t_interpolator                = 1f - CMath.Normalize(m_timer.Get(), APPEARING_DURATION);
                m_overlay.alpha                     = CMath.Interpolate(t_interpolator, 0, OVERLAY_ALPHA);
                m_background.transform.localScale   = Vector3.one * CMath.Interpolate(t_interpolator, 0, 1f);
            }
        }
    }
    
    
    public override void LateUpdate()
    {
        base.LateUpdate();
        
        if (m_animate)
        {
            m_animating     = true;
            // The timer starts here rather than in Initialize, so it counts from the popup's first
            // LateUpdate after setup.
            m_timer.Start(APPEARING_DURATION);
            m_animate       = false;
        }
    }
    
    
    public void ContentChange(string a_name, AMenu a_content, bool a_contentShow)
    {
        // Any previous content is destroyed first, so the popup holds one content at a time.
        ContentDestroy();
        
        GameObject t_gameObject     = NGUITools.AddChild(m_background.gameObject, a_content.gameObject);
        t_gameObject.name           = a_name;
        m_content                   = t_gameObject.GetComponent<AMenu>();
        // The content is a copy of the given prefab, not the prefab itself.
        m_content.ActiveSet(a_contentShow);
        UIPanel t_panelRoot         = GetComponent<UIPanel>();
        UIPanel t_panel             = t_gameObject.GetComponent<UIPanel>();
        // Both the copy and the popup must carry a UIPanel. Putting the copy's depth one above the
        // popup's panel draws it over the overlay and background.
        t_panel.depth               = t_panelRoot.depth+1;
        
        // This popup's LocalizationRequest override also passes the request to the new content.
        LocalizationRequest();
    }
    
    
    private void ContentDestroy()
    {
        if (m_content != null)
        {
            // Destroy takes effect at the end of the frame. Clearing the field stops Back presses
            // and localisation from reaching the old content.
            Destroy(m_content.gameObject);
            m_content = null;
        }
    }
    
    
    public void Close()
    {
        ContentDestroy();
        Destroy(gameObject);
    }


    public void CloseColorSet(Color a_color)
    {
        if (m_close != null)
        {
            m_close.color = a_color;
        }
    }


    public void CloseActiveSet(bool a_active)
    {
        if (m_close != null)
        {
            NGUITools.SetActive(m_close.gameObject, a_active);
        }
    }


    public override void LocalizationRequest()
    {
        base.LocalizationRequest();
        
        if (m_content != null)
        {
            m_content.LocalizationRequest();
        }
    }
    #endregion
}

#endregion
