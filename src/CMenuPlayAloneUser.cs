/*
 * Shows the logged-in player as a single leaderboard entry, with the first-place name size and the
 * leaderboard violet colour. Awake finds the name, score and photo widgets and styles them.
 * LateUpdate then refreshes the name, the local highscore and the profile picture each frame while
 * the Facebook manager reports a login, and leaves them untouched otherwise.
 */
using UnityEngine;

/**
* @description Leaderboard user if it has forgotten connect to facebook
**/
#region CLASS

[AddComponentMenu("Menu/Play/AloneUser")]
public class CMenuPlayAloneUser : AMenu
{
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
	private	UILabel			m_name;
	private	UILabel			m_score;
	private	UITexture		m_photoYes;
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuPlayAloneUser() : base()
    {
    }


	//---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
		m_name			= ChildFind<UILabel>("Name");
		m_score			= ChildFind<UILabel>("Score");
		m_photoYes		= ChildFind<UITexture>("Photo/Yes");

        // The player is styled like a first-place entry, whatever their actual rank.
        m_name.fontSize = CMenuPlay.LEADERBOARD_NAME_SIZE_FIRST;
        m_name.color    = DColor.VIOLET_LEADERBOARD;
        m_score.color   = DColor.VIOLET_LEADERBOARD;
	}
		

    public override void LateUpdate()
    {
        base.LateUpdate();

        CFacebookManager t_facebookManager = CFacebookManager.Get();

        if (t_facebookManager == null)
        {
            return;
        }
        
        bool t_loggedIs = t_facebookManager.LoggedIs();
        
        if (t_loggedIs)
        {
            TextChange(m_name, t_facebookManager.UserNameFirstGet());
            // The score shown is the local highscore, not the best of local and server that
            // CMenuPlay displays.
            TextChange(m_score, string.Empty + CApplication.HighscoreGet());

            Texture2D t_facebookPicture = t_facebookManager.UserPictureGet();

            // The picture is assigned only when it differs. The photo object is only ever switched
            // on here, never off.
            if ((t_facebookPicture != null) && (t_facebookPicture != m_photoYes.mainTexture))
            {
                NGUITools.SetActive(m_photoYes.gameObject, true);
                m_photoYes.mainTexture = t_facebookPicture;
            }
        }
	}
	#endregion
}

#endregion
