/*
 * Fills one leaderboard row from a Facebook user: name, score and rank, a larger name for rank
 * one, and violet text for the current player. InfoSet, called from CMenuPlayScroll after the row
 * is created, relies on the widgets Awake found. It shows a cached profile picture at once, or
 * asks the manager to fetch one. UserPictureReceived then caches the downloaded texture under the
 * user's id and displays it. The photo widget stays hidden until a picture is available.
 */
using UnityEngine;

/**
* @description Leaderboard user item
**/
#region CLASS

[AddComponentMenu("Menu/Play/ScrollUser")]
public class CMenuPlayScrollUser : AMenu
{
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
	private	UILabel			    m_name;
	private	UILabel			    m_score;
    private UILabel             m_rank;
	private	UITexture		    m_photoYes;
    private CFacebookUser       m_user;
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuPlayScrollUser() : base()
    {
    }


    public void InfoSet(CFacebookUser a_user)
    {
        m_user                  = a_user;
        m_name.text             = m_user.m_name;
        m_score.text            = string.Empty + m_user.m_score;
        m_rank.text             = string.Empty + m_user.m_rank;
        // Rank 1 gets 46-point names and every other rank gets 32.
        m_name.fontSize         = (m_user.m_rank == 1) ? CMenuPlay.LEADERBOARD_NAME_SIZE_FIRST : CMenuPlay.LEADERBOARD_NAME_SIZE_OTHERS;
        // The photo is cleared and hidden first, so no earlier picture shows while the new one
        // loads.
        m_photoYes.mainTexture  = null;

        NGUITools.SetActive(m_photoYes.gameObject, false);
        
        CFacebookManager t_facebookManager = CFacebookManager.Get();

        if (t_facebookManager != null)
        {
            if (t_facebookManager.UserCurrentIs(m_user.m_id))
            {
                // Only the current player is recoloured; other rows keep the prefab's colours.
                m_name.color    = DColor.VIOLET_LEADERBOARD;
                m_score.color   = DColor.VIOLET_LEADERBOARD;
            }
        
            Texture2D t_cachedPicture = t_facebookManager.UserPictureCachedGet(m_user.m_id);

            if (t_cachedPicture != null)
            {
                m_photoYes.mainTexture = t_cachedPicture;
                NGUITools.SetActive(m_photoYes.gameObject, true);

            }
            else
            {
                // The callback is bound to this row and reads m_user when it fires.
                t_facebookManager.UserPictureRequest(a_user.m_id, new Facebook.FacebookDelegate(UserPictureReceived));
            }
        }
	}


	//---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
		m_name			= ChildFind<UILabel>("Name");
		m_score			= ChildFind<UILabel>("Score");
		m_rank			= ChildFind<UILabel>("Rank");
		m_photoYes		= ChildFind<UITexture>("Photo/Yes");
    }
    

    private void UserPictureReceived(FBResult a_result)
    {
        // On an error or an empty texture, only a warning is logged and the photo stays hidden.
        if (a_result.Error != null)
        {
            Debug.LogWarning(a_result.Error);
            return;
        }
        
        if (a_result.Texture == null)
        {
            Debug.LogWarning("No user picture received");
            return;
        }
        
        Texture2D t_picture             = a_result.Texture;
        // Clamp wrapping keeps edge pixels from repeating across the photo.
        t_picture.wrapMode              = TextureWrapMode.Clamp;

        CFacebookManager t_facebookManager = CFacebookManager.Get();
        
        if ((t_facebookManager != null) && (m_user != null))
        {
            // Caching by id lets later InfoSet calls for the same user show the picture without
            // another request.
            t_facebookManager.UserPictureCache(m_user.m_id, t_picture);
        }
        
		// Unity's null check is also true for a destroyed widget, so a reply that arrives after
		// the row is gone only caches the picture.
		if (m_photoYes != null)
		{
			m_photoYes.mainTexture = t_picture;
            NGUITools.SetActive(m_photoYes.gameObject, true);
        }
    }
	#endregion
}

#endregion
