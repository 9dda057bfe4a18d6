/*
 * Supplies the default English text for each localization key: every public static field's name is
 * the key and its value is the text. Lookups such as Navigation's exit dialog get the field name
 * through Localize.GetMemberName, and Localize's export writes these pairs as name,value lines.
 * Renaming a field therefore changes its key, and every language file must use the new name.
 */
using UnityEngine;

/// <summary>
/// The export picks up every public field by reflection, so any field added here becomes a new line
/// in the exported file.
/// </summary>
public class Messages {

	public static string avg = "AVERAGE";
	public static string access_permission = "Access Permission";
    public static string accept = "ACCEPT";
	public static string best_score = "BEST SCORE";
	public static string best = "BEST";
    public static string cancel = "CANCEL";

	public static string congratulation = "CONGRATULATION!";
	public static string currency = "RUBY";

	public static string challenge = "CHALLENGE";
	public static string connect = "CONNECT";

	public static string download_this_amazing_game = "#Carpenter is so much FUN! Download this amazing game! https://game.example/download";
	
	public static string exit = "EXIT";
    /// <summary>
    /// Values may contain commas because the loader splits only at the first one, so this entry
    /// exports as one line and reloads with its full text intact.
    /// </summary>
    public static string enjoying_the_game = "Enjoying the game? If you have a minute, please leave us a review!";

	public static string game_over = "GAME OVER";
    public static string game_played = "GAME PLAYED";

	public static string invite_your_friends = "INVITE";
    public static string if_you_like_this_game = "If you like the game, would you please leave a review?";
    public static string just_managed_a_score = "Just managed a score in #Carpenter of 100! Download the game at https://game.example/download";

	public static string language = "LANGUAGE";

	public static string more_games = "MORE GAMES";

	public static string no = "NO";
	public static string new_hs = "NEW";
    public static string new_record = "NEW RECORD!";

	public static string needs_read_write = "Carpenter needs read and write permission to include screenshot in your share message.";

	public static string oops = "OOPS!";
    public static string ok = "OK";

	public static string paused = "PAUSED";
	public static string purchase = "PURCHASE";

    /// <summary>
    /// Navigation.Back looks this up together with exit for the quit dialog in the gameplay scene.
    /// </summary>
    public static string quit_game = "QUIT THE GAME?";

	public static string rate = "RATE";
	public static string resume = "RESUME";
	public static string resume_game = "RESUME GAME?";
	public static string removed_all_ad = "Removed all ADS!!";
	public static string restored_all_items = "Restored all items!";

    public static string shared_title = "#Carpenter";
	public static string successfully_purchased = "Successfully Purchased";
	public static string score = "SCORE";
	public static string stats = "STATS";
	public static string settings = "SETTINGS";
    public static string share = "SHARE";
    public static string share_anyway = "SHARE ANYWAY";

	public static string tap = "TAP";
	public static string total_score = "TOTAL SCORE";
	public static string time_spent = "TIME SPENT";
	public static string tutorial = "TUTORIAL";

    public static string there_was_a_problem_connection_to_the_network = "There was a problem connecting to the network! Try again.";
	public static string there_was_a_problem_during_purchase = "There was a problem during purchase! Please try again.";
	public static string there_was_a_problem_during_restore_purchase = "There was a problem during restore purchase! Please try again.";
	public static string these_stars_are = "These stars are yours!";

	/// <summary>
	/// Key lookup is case-sensitive, so a language file must spell keys exactly as these field
	/// names, e.g. video_stopped_by_user_in_incentive_bonus.
	/// </summary>
	public static string video_stopped_by_user = "Video cancelled - No bonus life acquired"; 
	public static string video_stopped_by_user_in_incentive_bonus = "Video cancelled - No rubies acquired!"; 

	public static string wow_panda = "Great score! Let your buddies know about it by sharing now!";

	public static string yes = "YES";
	public static string you = "YOU";

    public static string send_gift = "SEND GIFT";
}
