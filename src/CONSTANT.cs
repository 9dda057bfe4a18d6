/// <summary>
/// Holds shared string constants: social page and app links, a share image address, app and
/// leaderboard identifiers, a store rating address, and the names other code uses as saved-data
/// keys, object names or flags.
/// </summary>
public class CONSTANT {

    public const string FB_APP_LINK = "https://fb.me/FB_APP_LINK_ID";
    public const string FB_IMAGE = "https://www.studio.example/common/fb/carpenter.png";
    public const string FB_PAGE_LINK = "https://www.facebook.com/ExampleStudio";
    public const string FB_PAGE_LINK_W_APP = "fb://page/FB_PAGE_ID";

    public const string giftID = "";
    public const string fbAppID = "FB_APP_ID";
    
    public const string KEY_HS = "key_hs";

    public const string LEADERBOARD_ID = "LEADERBOARD_ID";
    public const string RATE_URL = "https://play.google.com/store/apps/details?id=com.example.carpenter";

    public const string KEY_FIRST_AD_SERVED = "FirstAdServed";
    public const string WOW_POP_UP_SHOW = "wow_pop_up_show_";

    public const string HOLDER = "Holder";
    public const string IS_TRIGGER = "isTrigger";

}
