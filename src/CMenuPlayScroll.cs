/*
 * Builds the friends leaderboard as a horizontal row of user items inside a scroll view, followed
 * by an invite widget. Rebuild, called from CMenuPlay, clears the old items and appends up to ten
 * users in leaderboard order. If the current player is not among them, it appends the player from
 * further down, together with the entry just above. ItemUserAppend lays items out left to right
 * with a running offset. ItemsReorganize uses that offset to place the invite widget after the
 * last item. ItemsUserDelete resets the offset, so it must run before a fresh list is appended.
 */
using UnityEngine;

/**
* @description Display friends leaderboard
**/
#region CLASS

[AddComponentMenu("Menu/Play/Scroll")]
public class CMenuPlayScroll : AMenu
{
	#region ATTRIBUTS
    
    /// <summary>
    /// The list shows at most this many leading entries, plus the extra player rows added by
    /// Rebuild.
    /// </summary>
    const   int             USERS_DISPLAYED_COUNT_MAX   = 10;
    public  Transform       m_userPrefab;
    private UIScrollView    m_scrollView;
    private UIWidget        m_facebookInvite;
    private int             m_itemCount;
    private float           m_itemAppendOffset;
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuPlayScroll() : base()
    {
    }


    public void Rebuild()
    {
        CFacebookManager t_facebookManager = CFacebookManager.Get();
        
        if (t_facebookManager != null)
        {
            int t_userCount = t_facebookManager.LeaderboardUserCountGet();

            if (t_userCount == 0)
            {
                // An empty leaderboard returns before any deletion, so items from a previous build
                // stay in place.
                return;
            }

            ItemsUserDelete();

            bool t_userFound    = false;
            // With 25 users, the first 10 are shown; with 4 users, all 4 are.
            int t_add           = Mathf.Min(t_userCount, USERS_DISPLAYED_COUNT_MAX);

            for (int t_userIndex=0; t_userIndex<t_add; t_userIndex++)
            {
                CFacebookUser t_user = t_facebookManager.LeaderboardUserGet(t_userIndex);
                ItemUserAppend(t_user);

                if (!t_userFound && t_facebookManager.UserCurrentIs(t_user.m_id))
                {
                    t_userFound = true;
                }
            }

            if (!t_userFound)
            {
                // With 25 users and the player at index 14, users 13 and 14 are appended. With the
                // player at index 10, index 9 is already shown, so only the player is added.
                for (int t_userIndex=t_add; t_userIndex<t_userCount; t_userIndex++)
                {
                    CFacebookUser t_user = t_facebookManager.LeaderboardUserGet(t_userIndex);

                    if (t_facebookManager.UserCurrentIs(t_user.m_id))
                    {
                        if ((t_userIndex-1) >= t_add)
                        {
                            ItemUserAppend(t_facebookManager.LeaderboardUserGet(t_userIndex-1));
                        }

                        ItemUserAppend(t_user);
                    }
                }
            }
            
            ItemsReorganize();
        }
    }

	//---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
        m_scrollView        = ChildFind<UIScrollView>("View");
        m_facebookInvite    = ChildFind<UIWidget>("View/Invite");
    }
    

    public void ItemsUserDelete()
    {
        // The items are gathered into an array first, then each is destroyed.
        CMenuPlayScrollUser[] t_itemUsers = m_scrollView.GetComponentsInChildren<CMenuPlayScrollUser>();
        
        foreach (CMenuPlayScrollUser t_itemUser in t_itemUsers)
        {
            // DestroyImmediate removes the items in this call, before new items are added and the
            // view is reset.
            DestroyImmediate(t_itemUser.gameObject);
        }

        m_itemCount         = 0;
        m_itemAppendOffset  = 0.0f;
    }
    

    private void ItemUserAppend(CFacebookUser a_user)
    {
        // Each item is a copy of the prefab, parented to the scroll view and named User0, User1
        // and so on.
        GameObject t_item                               = NGUITools.AddChild(m_scrollView.gameObject, m_userPrefab.gameObject);
        CMenuPlayScrollUser t_itemComponent             = ComponentGet<CMenuPlayScrollUser>(t_item.transform);
        t_itemComponent.name                            = string.Concat("User", m_itemCount);
        t_itemComponent.InfoSet(a_user);
        UIWidget t_itemWidget   = ComponentGet<UIWidget>(t_item.transform);
        Vector3[] t_itemCorners = t_itemWidget.worldCorners;
        // The top-right x minus the top-left x gives the item's world width.
        float t_itemWidth       = Mathf.Abs(t_itemCorners[2].x - t_itemCorners[1].x);
        float t_itemOffset      = t_itemWidth * 0.5f;
        Vector3 t_position      = m_scrollView.transform.position;
        t_position.x            += m_itemAppendOffset;
        // For items 100 wide, the first goes at 0 and the offset becomes 50. The second goes at
        // 100 and the offset becomes 150. The third goes at 200 and the offset becomes 250. Each
        // item is placed relative to the view's world position.
        t_position.x            += (m_itemCount > 0) ? t_itemOffset : 0;
        t_item.transform.position = t_position;
        
        m_itemAppendOffset      += (m_itemCount > 0) ? t_itemWidth : t_itemOffset;
        m_itemCount++;
    }


    public void ItemsReorganize()
    {
        Vector3 t_position      = m_scrollView.transform.position;
        // The offset ends at the right edge of the last item, 250 for three items 100 wide, and
        // the invite widget goes there.
        t_position.x            += m_itemAppendOffset;
        
        m_facebookInvite.transform.position = t_position;
        // The view's position is reset after its content changed.
        m_scrollView.ResetPosition();
    }
    #endregion
}

#endregion
