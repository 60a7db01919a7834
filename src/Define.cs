/*
 * Holds the game's shared settings as public static fields: title, service endpoints and keys,
 * store product ids, scene and animation names, board limits, save keys and game-service ids.
 * Nothing here runs logic. Other classes read these fields directly. FirebaseManager builds
 * database paths from the save keys, GameCenterManager uses the achievement ids, and InHouse
 * builds remote banner addresses from PromoUrl. The fields are not readonly, so any code can
 * reassign them at runtime.
 */
using GoogleMobileAds.Api;
using System.Globalization;
using UnityEngine;

public class Define
{
    public static string GameTitle = "HEXA Blast";
    public static string ServerUrl = "https://game-server.example";    
    public static string PromoUrl = "https://promo-assets.example/";
    public static string SupportEmail = "help@studio.example";

    public static string GooglePubkey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    

    public static string GoogleProjectID = "YOUR_GOOGLE_PROJECT_ID";
    public static string OneSignalID = "YOUR_ONESIGNAL_APP_ID";
    /// <summary>
    /// The market scheme makes Android open the store app directly instead of a web page.
    /// </summary>
    public static string ReviewUrl = "market://details?id=com.ixrera.aos.hexablast";
    public static string AdMobInterstitialKey = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// This format changes only the thousands separator to a space. For example, 1234567 formatted
    /// with "N0" and this format gives "1 234 567".
    /// </summary>
    public static NumberFormatInfo numFormat = new NumberFormatInfo() { NumberGroupSeparator = " " };

    public static string SCENE_SPLASH = "Scene_Splash";
    public static string SCENE_MAIN = "Scene_Main";
    public static string SCENE_GAME = "Scene_Game";
    public static string SCENE_EDITOR = "Scene_Editor";

    

    /// <summary>
    /// Each id is one shared prefix plus a per-pack suffix. The number in each field name matches
    /// its suffix.
    /// </summary>
    public static string IAP_ADS_FREE = "com.ixrera.hexablast.iap.adsfree";
    public static string IAP_ADS_BUNDLE = "com.ixrera.hexablast.iap.adsbundle";

    public static string IAP_Gem_1 = "com.ixrera.hexablast.iap.gem1";
    public static string IAP_Gem_5 = "com.ixrera.hexablast.iap.gem5";
    public static string IAP_Gem_10 = "com.ixrera.hexablast.iap.gem10";
    public static string IAP_Gem_20 = "com.ixrera.hexablast.iap.gem20";
    public static string IAP_Gem_50 = "com.ixrera.hexablast.iap.gem50";
    public static string IAP_Gem_80 = "com.ixrera.hexablast.iap.gem80";

    public static string IAP_Bundle_1 = "com.ixrera.hexablast.iap.bundle1";
    public static string IAP_Bundle_7 = "com.ixrera.hexablast.iap.bundle7";
    public static string IAP_Bundle_15 = "com.ixrera.hexablast.iap.bundle15";
    public static string IAP_Bundle_30 = "com.ixrera.hexablast.iap.bundle30";
    public static string IAP_Bundle_50 = "com.ixrera.hexablast.iap.bundle50";
    public static string IAP_Bundle_100 = "com.ixrera.hexablast.iap.bundle100";

    /// <summary>
    /// These are compared as exact strings, so spaces and hyphens must match the animation names
    /// character for character.
    /// </summary>
    public static string ANIM_BLOCK_RELOAD_FIRST = "HEXA - Blocks Reload First";
    public static string ANIM_BLOCK_RELOAD = "HEXA - Blocks Reload";
    public static string ANIM_BLOCK_HIDE = "HEXA - Blocks Hide";
    public static string ANIM_DOOR_CLOSE = "HEXA - Door Close";

    //NOTE - 스테이지 최대 넘버
    public static int STAGE_MAX = 500;


    //NOTE - 색깔 리미터
    public static int COLOR_MAX_LINIT = 7;


    //NOTE - 그리드 사이즈 
    public static int BOARD_SIZE_X = 7;
    /// <summary>
    /// Together with BOARD_SIZE_X this gives a 7 by 9 grid, which is 63 cells.
    /// </summary>
    public static int BOARD_SIZE_Y = 9;
   


    //NOTE - LimiterLine
    public static int BLOCK_LINE_LIMIT = 3;
    public static int MATCH_LIMIT = 3;

    //NOTE - Score
    public static int SCORE_LINE = 100;

    public static string KEY_LAUNCH_COUNT = "launch_count";

    /// <summary>
    /// FirebaseManager writes these four names as child keys under the user's database node.
    /// HandleUserValueChanged then reads the whole node back into the User object with JsonUtility,
    /// which matches by field name. So each key must equal a User field name, or the written value
    /// never reaches the local user.
    /// </summary>
    public static string LEVEL = "level";
    public static string GEM_COUNT = "gemCount";
    public static string HAMMER_COUNT = "hammerCount";
    public static string REFRESH_COUNT = "refreshCount";

    public static string FACEBOOK_LIKE = "facebook_like";

    public static string INHOUSE_OPEN_DATE = "inhouse_open_date";

    #region Review
    public static string KEY_REVIEWED_ID = "reviewed_id";

    public static string KEY_IOS_NATIVE_REVIEWED_ID = "ios_native_reviewed_id";
    #endregion

    #region GameCenter
    /// <summary>
    /// These are opaque ids issued by the game service and passed through unchanged. Any board id
    /// can be handed to GameCenterManager.ReportLeaderboard as its board argument.
    /// </summary>
    public static string LEADER_BOARD_LEVEL = "CgkI0NjNsZUSEAIQAQ";

    /// <summary>
    /// ReportLevelAchievement unlocks each of these once the level reaches the number in the
    /// field's name.
    /// </summary>
    public static string ACHIEVEMENT_LEVEL_10 = "CgkI0NjNsZUSEAIQAg";

    public static string ACHIEVEMENT_LEVEL_50 = "CgkI0NjNsZUSEAIQAw";

    public static string ACHIEVEMENT_LEVEL_100 = "CgkI0NjNsZUSEAIQBA";

    public static string ACHIEVEMENT_LEVEL_200 = "CgkI0NjNsZUSEAIQBQ";

    public static string ACHIEVEMENT_LEVEL_300 = "CgkI0NjNsZUSEAIQBg";

    public static string ACHIEVEMENT_LEVEL_400 = "CgkI0NjNsZUSEAIQBw";

    public static string ACHIEVEMENT_LEVEL_500 = "CgkI0NjNsZUSEAIQCA";

    public static string ACHIEVEMENT_LEVEL_600 = "CgkI0NjNsZUSEAIQCQ";

    public static string ACHIEVEMENT_LEVEL_700 = "CgkI0NjNsZUSEAIQCg";

    public static string ACHIEVEMENT_LEVEL_800 = "CgkI0NjNsZUSEAIQCw";

    public static string ACHIEVEMENT_LEVEL_900 = "CgkI0NjNsZUSEAIQDA";

    public static string ACHIEVEMENT_LEVEL_1000 = "CgkI0NjNsZUSEAIQDQ";

    /// <summary>
    /// Each tournament achievement is reported as fully complete by its own method in
    /// GameCenterManager.
    /// </summary>
    public static string ACHIEVEMENT_TOURNAMENT_PLAY = "CgkI0NjNsZUSEAIQDg";

    public static string ACHIEVEMENT_TOURNAMENT_TOP_3 = "CgkI0NjNsZUSEAIQDw";
    #endregion
}
