/*
 * Pairs a user id with its picture texture for the picture cache.
 */
using UnityEngine;

public class CFacebookUserPicture
{
	public string m_id = string.Empty;
	public Texture2D m_picture;
}
