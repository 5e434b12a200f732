/// <summary>
/// Holds fixed link strings: the web sites, store rating pages per platform, a social page in app
/// and web forms, and a share image.
/// </summary>
public class DUrl
{
	public const string CALVIVAN = "http://www.calvivan.example";
	public const string KINDLY_COLORS = "http://www.kindlycolors.example";

	// Store URL
	public const string RATE_IOS = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
	/// <summary>
	/// Each storefront uses its own URI scheme, so the caller must pick the string that matches the
	/// platform it runs on.
	/// </summary>
	public const string RATE_ANDROID_GOOGLE = "market://details?id=com.calvivan";
	public const string RATE_ANDROID_AMAZON = "amzn://apps/android?p=com.calvivan";

	// Facebook URLs
	public const string KINDLY_COLORS_FACEBOOK_APP = "fb://profile/YOUR_FACEBOOK_PAGE_ID";
	public const string KINDLY_COLORS_FACEBOOK_WEB = "https://www.facebook.com/kindlycolors";
	public const string FACEBOOK_SHARE_PITCURE = "http://www.kindlycolors.example/facebook/share.png";
}
