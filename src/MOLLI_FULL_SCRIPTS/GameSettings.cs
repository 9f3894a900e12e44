/*
 * Central store for game tuning values, room sequences, shop and reward numbers, achievement
 * thresholds, analytics event names and player-facing text templates that other code reads
 * directly. Only getRoom has logic: it walks roomOrder by index and returns null once the index
 * runs past the end. The two room lists and HARD_MODE_ENABLED are mutable public statics shared by
 * every caller, while everything else is const. Many text constants are composite format strings
 * with numbered placeholders and rich-text tags, so callers must supply matching arguments.
 */
using System.Collections.Generic;
using GameDataEditor;

public static class GameSettings
{
    /// <summary>
    /// Mutable at runtime and true by default; nothing in this class reads it, and getRoom serves
    /// roomOrder whatever its value.
    /// </summary>
    public static bool HARD_MODE_ENABLED = true;
    /// <summary>
    /// Twenty-two room keys; treasure rooms sit between the other rooms, except that index 10
    /// (EvilRoom) runs straight into index 11 (HallsOfSorrowCC). Duplicates are expected because
    /// the same treasure key repeats. Being a public static List, any caller that edits it changes
    /// the sequence getRoom returns for everyone.
    /// </summary>
    public static List<string> roomOrder = new List<string>()
    {
        GDEItemKeys.Room_HauntedRoom,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_HellRoom,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_UndeadRoom,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_GooeyRoom,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_PumpkinRoom,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_EvilRoom,
        GDEItemKeys.Room_HallsOfSorrowCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_EmberCellarCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_UndeadLibraryCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_DinetteOfDoomCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_BotanicalBallroomCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_ShudderShadeStudyCC
    };

    /// <summary>
    /// Eleven entries, identical in content and order to roomOrder from index 11 through 21. Edits
    /// to one list are not reflected in the other, so both need changing to keep them aligned.
    /// </summary>
    public static List<string> hardModeRoomOrder = new List<string>()
    {
        GDEItemKeys.Room_HallsOfSorrowCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_EmberCellarCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_UndeadLibraryCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_DinetteOfDoomCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_BotanicalBallroomCC,
        GDEItemKeys.Room_TreasureRoom,
        GDEItemKeys.Room_ShudderShadeStudyCC
    };

    /// <summary>
    /// Every const here is compiled into the code that reads it, so changing a value only takes
    /// effect in callers once they are rebuilt.
    /// </summary>
    public const int HEART_HEALTH_VALUE = 4;

    /// <summary>
    /// The three combo thresholds rise 10, 25, 50; code comparing against them in order depends on
    /// that ascending relation.
    /// </summary>
    public const int LOW_COMBO_AMOUNT = 10;
    public const int GOLDEN_COMBO_AMOUNT = 25;
    public const int SUPER_GOLDEN_COMBO_AMOUNT = 50;
    public const int REVIVE_WITH_SOULS_COST = 200;

    public const int ECTOPLASM_CONVERSION_RATE = 5;


    /// <summary>
    /// Inclusive-looking range of 100 to 400; any random pick between these two needs MIN to stay
    /// at or below MAX.
    /// </summary>
    public const int MIN_ECTOPLASM_TO_GIVE_FROM_GIFT = 100;
    public const int MAX_ECTOPLASM_TO_GIVE_FROM_GIFT = 400;

    public const int RELOAD_DAILY_CHALLENGE_COST = 2500;

    public const int ENEMIES_DEFEATED_SPAWN_HEART_COUNT = 40;

    /// <summary>
    /// Whole-number percent on a 0 to 100 scale, unlike the CHARM_BASE_DROP_CHANCE fields, which
    /// are fractions of 1.
    /// </summary>
    public const int PERCENT_CHANCE_DROP_FLAME = 80;
    /// <summary>
    /// Display cap of 10 is half the total cap of 20, so the displayed count can be lower than the
    /// real one.
    /// </summary>
    public const int MAX_HEARTS_TO_DISPLAY = 10;
    public const int MAX_HEARTS_TOTAL = 20;

    /// <summary>
    /// Matches LEVEL_UP_ACHIEVEMENT_4, so the last level-up achievement coincides with the level
    /// cap.
    /// </summary>
    public const int MAX_LEVEL = 40;
    public const int LOOT_BOX_XP = 25000;
    public const int MAX_GAME_MODES = 4;
    /// <summary>
    /// Standalone value not derived from roomOrder.Count; getRoom bounds its lookups against the
    /// list length, not this number.
    /// </summary>
    public const int TOTAL_ROOMS_IN_NORMAL_RUN = 10;

    /// <summary>
    /// Looks up the room key at a position in roomOrder. For example, index 21 returns
    /// ShudderShadeStudyCC and index 22 returns null. A negative index passes the check and reaches
    /// the List indexer, which throws ArgumentOutOfRangeException.
    /// </summary>
    public static string getRoom(int p_roomIndex)
    {
        // The check is against the current Count, so edits to roomOrder at runtime change where
        // the null cutoff falls.
        if (p_roomIndex >= roomOrder.Count)
        {
            // Null is the end-of-sequence signal, so callers must test for it before using the
            // key.
            return null;
        }
        return roomOrder[p_roomIndex];
    }

    // *** Important Shop & IAP related constants for balancing gameplay *** //

    #region Shop Items 

    public const int COMMON_UPGRADE_COST = 400;
    /// <summary>
    /// Charm upgrade costs rise 600, 1000, 5000 by rarity, above the common cost of 400.
    /// </summary>
    public const int RARE_CHARM_UPGRADE_COST = 600;
    public const int EPIC_CHARM_UPGRADE_COST = 1000;
    public const int SECRET_CHARM_UPGRADE_COST = 5000;

    /// <summary>
    /// The three rarity chances add up to 1.0 (0.8 + 0.19 + 0.01), so they can be read as one
    /// distribution. Float rounding means a cumulative sum may land slightly off 1.0.
    /// </summary>
    public const float CHARM_BASE_DROP_CHANCE_COMMON = .8f;
    public const float CHARM_BASE_DROP_CHANCE_RARE = .19f;
    public const float CHARM_BASE_DROP_CHANCE_EPIC = .01f;

    /// <summary>
    /// Upgrade costs by flashlight type rise 500, 750, 1000, 5000.
    /// </summary>
    public const int BEAM_TYPE_UPGRADE_COST = 500;
    public const int LANTERN_TYPE_UPGRADE_COST = 750;
    public const int BLADE_TYPE_UPGRADE_COST = 1000;
    public const int BOSS_TYPE_UPGRADE_COST = 5000;

    /// <summary>
    /// Base reroll cost of 1000, with 999999 kept as a separate ceiling value.
    /// </summary>
    public const int COST_TO_REROLL = 1000;
    public const int MAX_COST_TO_REROLL = 999999;

    public const int GHOST_GIFT_SOUL_COST = 5000;

    #endregion

    #region Ghost names
    /// <summary>
    /// Sentinel for no ghost. Its value repeats the constant name, while the four single-ghost
    /// values are bare names.
    /// </summary>
    public const string NPC_NONE = "NPC_NONE";

    public const string NPC_BUNBER = "BUNBER";
    public const string NPC_TALVANIX = "TALVANIX";
    public const string NPC_PAIGE = "PAIGE";
    public const string NPC_HECTOR = "HECTOR";

    /// <summary>
    /// Sentinel for a two-ghost pairing, followed by all twelve ordered pairs of the four ghosts.
    /// Each value is FIRST_SECOND joined by an underscore, and order matters, so BUNBER_TALVANIX
    /// and TALVANIX_BUNBER are distinct.
    /// </summary>
    public const string NPC_DOUBLE = "NPC_DOUBLE";
    public const string NPC_BUNBER_TALVANIX = "BUNBER_TALVANIX";
    public const string NPC_BUNBER_PAIGE = "BUNBER_PAIGE";
    public const string NPC_BUNBER_HECTOR = "BUNBER_HECTOR";
    public const string NPC_TALVANIX_BUNBER = "TALVANIX_BUNBER";
    public const string NPC_TALVANIX_PAIGE = "TALVANIX_PAIGE";
    public const string NPC_TALVANIX_HECTOR = "TALVANIX_HECTOR";
    public const string NPC_PAIGE_BUNBER = "PAIGE_BUNBER";
    public const string NPC_PAIGE_TALVANIX = "PAIGE_TALVANIX";
    public const string NPC_PAIGE_HECTOR = "PAIGE_HECTOR";
    public const string NPC_HECTOR_BUNBER = "HECTOR_BUNBER";
    public const string NPC_HECTOR_TALVANIX = "HECTOR_TALVANIX";
    public const string NPC_HECTOR_PAIGE = "HECTOR_PAIGE";
    #endregion



    #region Rewards
    /// <summary>
    /// Boss rewards exceed regular ghost rewards in both currencies: 500 against 200 souls and 100
    /// against 50 ectoplasm.
    /// </summary>
    public const int CHALLENGE_REWARD_SOULS_DEFEAT_GHOST = 200;
    public const int CHALLENGE_REWARD_SOULS_DEFEAT_GHOST_BOSS = 500;

    public const int CHALLENGE_REWARD_ECTOPLASM_DEFEAT_GHOST = 50;
    public const int CHALLENGE_REWARD_ECTOPLASM_DEFEAT_GHOST_BOSS = 100;

    /// <summary>
    /// Flat amounts for challenges that are not about defeating ghosts.
    /// </summary>
    public const int CHALLENGE_REWARD_SOULS_MISC = 100;
    public const int CHALLENGE_REWARD_ECTOPLASM_MISC = 25;

    /// <summary>
    /// Float set to 30, a whole-number scale, unlike the other float chances here, which are
    /// fractions such as .05f.
    /// </summary>
    public const float HECTOR_REWARD_CHANCE = 30;
    #endregion

    /// <summary>
    /// XP per source: a soul gives 1, a ghost 10, a boss 100, a streak 10.
    /// </summary>
    public const int SOUL_XP_VALUE = 1;
    public const int GHOST_XP_VALUE = 10;
    public const int BOSS_XP_VALUE = 100;
    public const int STREAK_XP_VALUE = 10;

    /// <summary>
    /// Fraction of 1, so 0.05 is a five percent base chance.
    /// </summary>
    public const float BOSS_FLASHLIGHT_BASE_DROP_CHANCE = .05f;

    /// <summary>
    /// Integer multipliers applied to challenge souls and ectoplasm.
    /// </summary>
    public const int CHALLENGE_SOUL_MULTIPLIER = 5;
    public const int CHALLENGE_ECTOPLASM_MULTIPLIER = 2;

    /// <summary>
    /// Achievement thresholds in each group rise strictly, so checks in ascending order unlock them
    /// one after another.
    /// </summary>
    public const int LEVEL_UP_ACHIEVEMENT_1 = 10;
    public const int LEVEL_UP_ACHIEVEMENT_2 = 20;
    public const int LEVEL_UP_ACHIEVEMENT_3 = 30;
    public const int LEVEL_UP_ACHIEVEMENT_4 = 40;

    public const int SOUL_COLLECTION_ACHIEVEMENT_1 = 5000;
    public const int SOUL_COLLECTION_ACHIEVEMENT_2 = 20000;
    public const int SOUL_COLLECTION_ACHIEVEMENT_3 = 50000;

    public const int GHOST_DEFEATED_ACHIEVEMENT_1 = 1000;
    public const int GHOST_DEFEATED_ACHIEVEMENT_2 = 3000;
    public const int GHOST_DEFEATED_ACHIEVEMENT_3 = 10000;
    public const int GHOST_DEFEATED_ACHIEVEMENT_4 = 25000;

    public const int DAILY_CHALLENGE_ACHIEVEMENT_1 = 10;
    public const int DAILY_CHALLENGE_ACHIEVEMENT_2 = 25;
    public const int DAILY_CHALLENGE_ACHIEVEMENT_3 = 50;

    /// <summary>
    /// Soul amounts for the four purchase tiers, from 50000 up to 700000.
    /// </summary>
    public const int SOUL_IAP_PURCHASE_1_AMOUNT = 50000;
    public const int SOUL_IAP_PURCHASE_2_AMOUNT = 100000;
    public const int SOUL_IAP_PURCHASE_3_AMOUNT = 250000;
    public const int SOUL_IAP_PURCHASE_4_AMOUNT = 700000;

    /// <summary>
    /// Hex color string meant for rich-text color tags when a price can't be afforded.
    /// </summary>
    public const string NOT_ENOUGH_CURRENCY_COLOR = "#e14141";

    #region Analytics constants

    /// <summary>
    /// Analytics event names: the string values are what get recorded, so changing one splits the
    /// data between the old and new name.
    /// </summary>
    public const string PLAYER_DEATH_EVENT = "player_death";
    public const string DOUBLE_SOULS_EVENT = "double_souls";
    public const string REVIVE_EVENT = "player_revive";
    public const string REVIVED_BY_PURCHASE = "puchased_revive";
    public const string REVIVED_USING_ADS = "ad_watched";

    public const string SCREEN_VISIT = "screen_visit";
    public const string PAUSE_SCREEN_VISIT = "pause_screen_visit";
    public const string DAILY_CHALLENGE_NOTIFICATION = "daily_challenge_notification";

    /// <summary>
    /// Item type labels attached to analytics events, each grouping a kind of currency, item or
    /// reward.
    /// </summary>
    public const string SOUL_ITEM_TYPE = "soul";
    public const string ECTOPLASM_ITEM_TYPE = "ectoplasm";
    public const string FLASHLIGHT_ITEM_TYPE = "flashlight";
    public const string CHARM_ITEM_TYPE = "charm";
    public const string FLASHLIGHT_UPGRADE_ITEM_TYPE = "flashlight_upgrade";
    public const string CHARM_UPGRADE_ITEM_TYPE = "charm_upgrade";
    public const string IAP_ITEM_TYPE = "exchange";
    public const string DAILY_CHALLENGE_REWARD = "daily_challenge_reward";
    public const string REVIVE_ITEM_TYPE = "revive";

    public const string GAMEPLAY_ITEM_TYPE = "gameplay";
    public const string LOGIN_BONUS_ITEM_TYPE = "login_bonus";
    public const string REROLL_DAILY_CHALLENGE_ITEM_TYPE = "reroll_challenge";
    public const string RELOAD_DAILY_CHALLENGES_ITEM_TYPE = "reload_all_challenges";
    public const string DUPLICATE_CHARM_OBTAINED_ITEM_TYPE = "duplicate_charm";
    #endregion

    #region FLASHLIGHT UPGRADE PARAMETERS
    /// <summary>
    /// Per-level flashlight tuning. Fields ending in .f are fractions of 1, while int chances such
    /// as 15 are whole percents. Levels run 1 through 4, and the caller must choose the field
    /// matching the item's current level.
    /// </summary>
    public const float MOLLI_FLASHLIGHT_DROP_HEART_CHANCE_LEVEL_3 = .05f;
    public const float MOLLI_FLASHLIGHT_DROP_HEART_CHANCE_LEVEL_4 = .1f;

    public const int ATOMIC_FENIX_DROP_FIRE_CHANCE_LEVEL_1 = 15;
    public const int ATOMIC_FENIX_DROP_FIRE_CHANCE_LEVEL_2 = 15;
    public const int ATOMIC_FENIX_DROP_FIRE_CHANCE_LEVEL_3 = 20;
    public const int ATOMIC_FENIX_DROP_FIRE_CHANCE_LEVEL_4 = 25;

    /// <summary>
    /// The delay falls from 4 to 3 only at level 4; recharge likewise falls from 2 to 1 at that
    /// level.
    /// </summary>
    public const int PULVERIZER_DELAY_LEVEL_1 = 4;
    public const int PULVERIZER_DELAY_LEVEL_2 = 4;
    public const int PULVERIZER_DELAY_LEVEL_3 = 4;
    public const int PULVERIZER_DELAY_LEVEL_4 = 3;

    public const int PULVERIZER_RECHARGE_LEVEL_1 = 2;
    public const int PULVERIZER_RECHARGE_LEVEL_2 = 2;
    public const int PULVERIZER_RECHARGE_LEVEL_3 = 2;
    public const int PULVERIZER_RECHARGE_LEVEL_4 = 1;

    /// <summary>
    /// Pillar duration steps up from 1.5 to 2.5 at level 3 and holds there at level 4.
    /// </summary>
    public const float PULVERIZER_PILLAR_DURATION_LEVEL_1 = 1.5f;
    public const float PULVERIZER_PILLAR_DURATION_LEVEL_2 = 1.5f;
    public const float PULVERIZER_PILLAR_DURATION_LEVEL_3 = 2.5f;
    public const float PULVERIZER_PILLAR_DURATION_LEVEL_4 = 2.5f;

    public const float FIRE_FLY_LANTERN_SOUL_DROP_LEVEL_3 = .3f;
    public const float FIRE_FLY_LANTERN_SOUL_DROP_LEVEL_4 = .5f;

    /// <summary>
    /// A recharge of 0 at levels 3 and 4 is a legitimate value that callers treat numerically.
    /// </summary>
    public const int TORCH_FLY_RECHARGE_LEVEL_1 = 1;
    public const int TORCH_FLY_RECHARGE_LEVEL_2 = 1;
    public const int TORCH_FLY_RECHARGE_LEVEL_3 = 0;
    public const int TORCH_FLY_RECHARGE_LEVEL_4 = 0;

    /// <summary>
    /// Poison chance rises 15, 20, 20, 25 by level, while the duration doubles from 3 to 6 at level
    /// 3.
    /// </summary>
    public const int VIRUS_FLY_POISON_CHANCE_LEVEL_1 = 15;
    public const int VIRUS_FLY_POISON_CHANCE_LEVEL_2 = 20;
    public const int VIRUS_FLY_POISON_CHANCE_LEVEL_3 = 20;
    public const int VIRUS_FLY_POISON_CHANCE_LEVEL_4 = 25;

    public const int VIRUS_FLY_POISON_DURATION_LEVEL_1 = 3;
    public const int VIRUS_FLY_POISON_DURATION_LEVEL_2 = 3;
    public const int VIRUS_FLY_POISON_DURATION_LEVEL_3 = 6;
    public const int VIRUS_FLY_POISON_DURATION_LEVEL_4 = 6;

    public const float BUSTER_BLADE_HEART_CHANCE_LEVEL_2 = .05f;
    public const float BUSTER_BLADE_HEART_CHANCE_LEVEL_3 = .1f;
    public const float BUSTER_BLADE_HEART_CHANCE_LEVEL_4 = .15f;

    public const int SCORCH_BLADE_FLAME_DROP_LEVEL_1 = 15;
    public const int SCORCH_BLADE_FLAME_DROP_LEVEL_2 = 15;
    public const int SCORCH_BLADE_FLAME_DROP_LEVEL_3 = 15;
    public const int SCORCH_BLADE_FLAME_DROP_LEVEL_4 = 20;

    /// <summary>
    /// The level 1 value is 0, so the wall chance starts at nothing and becomes 30 at level 2.
    /// </summary>
    public const int SCORCH_BLADE_FLAME_WALL_LEVEL_1 = 0;
    public const int SCORCH_BLADE_FLAME_WALL_LEVEL_2 = 30;
    public const int SCORCH_BLADE_FLAME_WALL_LEVEL_3 = 30;
    public const int SCORCH_BLADE_FLAME_WALL_LEVEL_4 = 45;
    #endregion


    #region Text Constants

    public const string CANCEL_QUEST_TITLE = "CANCEL TASK";
    public const string CANCEL_QUEST_BODY = "WOULD YOU LIKE TO CANCEL THIS SIDE TASK?";

    // speed run text
    public const string NO_SOLVAVAN_ACCOUNT_SPEED_RUN_TITLE = "NO SOLVAVAN ACCOUNT";
    public const string NO_SOLVAVAN_ACCOUNT_SPEED_RUN_BODY = "Speed run times will not be posted on the leaderboard without a Solvavan Account";

    #region Paige quest reward text
    /// <summary>
    /// Composite format string with one placeholder, {0}, wrapped in a rich-text color tag.
    /// </summary>
    public const string PAIGE_QUEST_TITLE =
        "Show Paige the <color=#ED5E5E>{0}</color>.";
    /// <summary>
    /// Needs two format arguments. The \n splits the line, and &lt;s&gt; strikes through the text
    /// that follows it.
    /// </summary>
    public const string HECTOR_FINISHED_QUEST_TITLE =
       "SEE HECTOR TO COLLECT YOUR REWARD!\n<s>Defeat <color=#ED5E5E>{0} {1}</color>.";

    #endregion

    #region Hector quest reward text
    /// <summary>
    /// Takes the same two arguments, {0} and {1}, as HECTOR_FINISHED_QUEST_TITLE, so one pair of
    /// values can feed either text.
    /// </summary>
    public const string HECTOR_ONGOING_QUEST_TITLE =
        "Defeat <color=#ED5E5E>{0} {1}</color> for the Hunter's Society Report.";
    #endregion


    public const string EXIT_TO_MAIN_MENU_TITLE = "EXIT TO MAIN MENU";
    /// <summary>
    /// Formatted with the souls amount as {0} and the ectoplasm amount as {1}, each inside its own
    /// color tag.
    /// </summary>
    public const string EXIT_TO_MAIN_MENU_BODY = "GO BACK TO THE MAIN MENU?\nYOU'LL EARN <color=#8dcbe7>{0} SOULS</color> AND <color=#99ffa6>{1} ECTOPLASM</color> BUT NO XP.";

    public const string QUIT_GAME_TITLE = "QUIT GAME?";
    public const string QUIT_GAME_BODY = "WOULD YOU LIKE TO QUIT CANDIES 'N CURSES?";

	public const string NEW_CHARM_OBTAINED_TITLE = "NEW CHARM OBTAINED!";

	public const string DUPLICATE_CHARM_FOUND_TITLE = "DUPLICATE CHARM FOUND";

	public const string CONNECTING_TO_STORE = "CONNECTING TO STORE...";

	public const string CREATING_SHARE_IMAGE = "CREATING SHARE IMAGE...";

	public const string REMOVE_ADS = "REMOVE ADS";

	public const string SOUL_DOUBLER_DESCRIPTION = "MULTIPLIER";

	/// <summary>
	/// Font tag naming a font asset and a material by string, so the text only renders in that font
	/// if assets with exactly these names exist. The inner quotes are escaped.
	/// </summary>
	public const string SOLD_OUT_LABEL = "<font=\"C&C_Info_Text_Font SDF\" material=\"C&C_Info_Text_Font SDF 11\">SOLD OUT</font>";

	public const string PAUSE_MENU_HELP = "<color=#8dcbe7>Select an icon to view details.";

	#region Reward text
	/// <summary>
	/// {0} is the souls amount and {1} the ectoplasm amount; passing fewer arguments makes
	/// string.Format throw a FormatException.
	/// </summary>
	public const string SOUL_AND_ECTOPLASM_GET = "Molli got +{0} SOULS AND +{1} ECTOPLASM!";
	public const string CHARM_GET = "Molli obtained the {0}!";
	public const string CHARM_GET_FOR_PURCHASE = "Unlocked the {0} for purchase!";
	/// <summary>
	/// Split across two source lines with no concatenation, so it is still one literal.
	/// </summary>
	public const string DUPLICATE_CHARM_REWARD =
                                     "<color=#EB4747>Duplicate charms are automatically converted to</color> <color=#36CD70>ectoplasm.</color>";

	public const string FLASHLIGHT_GET = "Molli obtained {0}!";
	public const string FLASHLIGHT_UNLOCKED = "The {0} has been unlocked for purchase!";
	public const string DUPLICATE_FLASHLIGHT_REWARD =
	                                 "<color=#EB4747>Duplicate flashlights are automatically converted to</color> <color=#36CD70>ectoplasm.</color>";

	public const string SOULS_OBTAINED_DESCRIPTION = "Souls can be used to buy flashlights and charms in the main menu.";
	public const string ECTOPLASM_OBTAINED_DESCRIPTION = "Ectoplasm can be used to upgrade flashlights and charms in the main menu.";

	public const string SOULS_OBTAINED_TITLE = "SOULS RECIEVED!";
	public const string ECTOPLASM_OBTAINED_TITLE = "ECTOPLASM RECIEVED!";
	#endregion


	/// <summary>
	/// These challenge descriptions take one, two or three format arguments, as their highest
	/// placeholder index shows.
	/// </summary>
	public const string CHALLENGE_DESCRIPTION_DEFEAT_GHOST = "Defeat {0} {1}.";
	public const string CHALLENGE_DESCRIPTION_DEFEAT_GHOST_WITH_FLASHLIGHT = "Defeat {0} {1} using {2}.";
	public const string CHALLENGE_DESCRIPTION_DEFEAT_GHOST_WITH_CHARM = "Defeat {0} {1} with the {2} equipped.";
	public const string CHALLENGE_DESCRIPTION_EAT_CANDIES = "Eat {0} candies.";
	public const string CHALLENGE_DESCRIPTION_EAT_CURSES = "Eat {0} curses.";
	public const string CHALLENGE_DESCRIPTION_PURCHASE_FLASHLIGHT = "Purchase any flashlight.";
	public const string CHALLENGE_DESCRIPTION_PURCHASE_CHARM = "Purchase any charm.";
	public const string CHALLENGE_DESCRIPTION_UPGRADE_FLASHLIGHT = "Upgrade any flashlight.";
	public const string CHALLENGE_DESCRIPTION_UPGRADE_CHARM = "Upgrade any charm.";
	public const string CHALLENGE_DESCRIPTION_PURCHASE_ANYTHING = "Purchase a flashlight or a charm.";
	public const string CHALLENGE_DESCRIPTION_UPGRADE_ANYTHING = "Upgrade a flashlight or a charm.";

	public const string POPUP_ERROR = "UH-OH";

	public const string POPUP_PURCHASE_FAILURE_MESSAGE = "SOMETHING WENT WRONG WITH YOUR PURCHASE, PLEASE TRY AGAIN.";
	public const string POPUP_AD_FAILURE_MESSAGE = "SOMETHING WENT WRONG WITH YOUR PURCHASE, PLEASE TRY AGAIN.";

	public const string PEPPERMINT_OF_SOULS = "PEPPERMINT OF SOULS";

	/// <summary>
	/// Path string that points at a prefab for the remove-ads icon.
	/// </summary>
	public const string IAP_ITEM_REMOVE_ADS_ICON_PREFAB = "Prefabs/iAP/RemoveAdsIcon";

	public const string NEW_IAP_RECIEVED_TITLE = "NEW ITEM RECIEVED!";

	public const string NEW_FLASHLIGHT_RECIEVED_TITLE = "NEW FLASHLIGHT RECIEVED!";
	public const string NEW_FLASHLIGHT_UNLOCKED_TITLE = "NEW FLASHLIGHT UNLOCKED!";
	public const string DUPLICATE_FLASHLIGHT_FOUND_TITLE = "DUPLICATE FLASHLIGHT FOUND";

	public const string LAUNCH_SALE_ENDING_TITLE = "Launch Sale Ending!";
	public const string LAUNCH_SALE_ENDING_BODY = "Login now to get 50% off!";

    /// <summary>
    /// {0} receives the level number.
    /// </summary>
    public const string FLASHLIGHT_LEVEL_UPGRADE = "LEVEL {0} UPGRADE";

    public const string FREE_REROLL = "FREE";

    #region Account linking messages
	/// <summary>
	/// Each account-linking prompt has a title, a body and a sub line, shown together in one
	/// prompt.
	/// </summary>
	public const string REQUEST_FACEBOOK_AUTH_TITLE = "BACK UP DATA";
    public const string REQUEST_FACEBOOK_AUTH_BODY = "USE FACEBOOK TO BACK UP YOUR SAVED DATA?";
    public const string REQUEST_FACEBOOK_AUTH_BODY_SUB = "HIGHLY RECOMMENDED!";
	public const string REQUEST_FACEBOOK_RELOAD_TITLE = "RELOAD DATA";
    public const string REQUEST_FACEBOOK_RELOAD_BODY = "IF YOU ALREADY CONNECTED TO FACEBOOK YOU CAN LOAD YOUR SAVED DATA.";
    public const string REQUEST_FACEBOOK_RELOAD_BODY_SUB = "LOGIN TO RELOAD DATA?";
    public const string FACEBOOK_LINK_ACCOUNT = "LINK ACCOUNT";
    public const string FACEBOOK_ACCOUNT_LINKED = "ACCOUNT LINKED";
    #endregion
    #region Errors

    /// <summary>
    /// Each error embeds a newline and an unclosed white color tag, so the second line takes that
    /// color. UNKNOWN_ERROR alone takes an argument, {0}.
    /// </summary>
    public const string EMAIL_ADDRESS_NOT_AVAILABLE = "EMAIL ADDRESS NOT AVAILABLE.\n<color=white>TRY AGAIN.";
    public const string INVALID_PASSWORD = "NOT A VALID PASSWORD.\n<color=white>TRY AGAIN.";
    public const string USERNAME_NOT_AVAILABLE = "USERNAME NOT AVAILABLE.\n<color=white>TRY AGAIN.";
    public const string UNKNOWN_ERROR = "UNKNOWN ERROR: {0}";
    public const string INVALID_PARAMS_CREATE_ACCOUNT = "ALL FIELDS ARE REQUIRED.\n<color=white>TRY AGAIN.";
    public const string INVALID_EMAIL_OR_PASSWORD = "INCORRECT USERNAME OR PASSWORD.\n<color=white>TRY AGAIN.";
    #endregion
    public const string OLLYS_STORY_UNLOCK_CONDITION = "LISTEN TO THE ENTIRETY OF TALVANIX'S TALE.";
	#endregion
}
