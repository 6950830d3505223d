/// <summary>
/// Holds the string identifiers the game passes for quests, achievements, leaderboards and events:
/// 3 quest, 6 achievement, 72 leaderboard and 4 event constants, 85 in all. The leaderboard
/// constants are numbered 1 through 72 with none missing or repeated, but they are declared out of
/// numeric order, so find one by its name rather than by its position. Because they are const, C#
/// copies each value into every assembly that reads it, so changing a value means rebuilding those
/// assemblies too. Nothing here maps a contract number to its constant; a caller must name the
/// constant.
/// </summary>
public static class GooglePlayConst {
	/// <summary>
	/// First of the three quest identifiers; quest_star_master and quest_pop_50_balloons are
	/// declared further down, inside the leaderboard run.
	/// </summary>
	public const string quest_complete_10_contracts = "PLACEHOLDER_ID_quest_complete_10_contracts";
	/// <summary>
	/// First of the six achievement identifiers; pilot_license, out_of_this_world, more_wings,
	/// artist and even_more_wings are spread through the rest of the class.
	/// </summary>
	public const string achievement_star_player = "PLACEHOLDER_ID_achievement_star_player";
	/// <summary>
	/// leaderboard_contract_1 stands alone here; 2 to 4 close the class and 5 to 9 sit just before
	/// them.
	/// </summary>
	public const string leaderboard_contract_1 = "PLACEHOLDER_ID_leaderboard_contract_1";
	/// <summary>
	/// First of the four event identifiers, alongside event_complete_contract, event_pop_balloon
	/// and event_share_drawing.
	/// </summary>
	public const string event_three_stars = "PLACEHOLDER_ID_event_three_stars";
	public const string event_complete_contract = "PLACEHOLDER_ID_event_complete_contract";
	/// <summary>
	/// Contracts 10 through 19 run in order from here, but 36 is declared between 19 and 20.
	/// </summary>
	public const string leaderboard_contract_10 = "PLACEHOLDER_ID_leaderboard_contract_10";
	public const string leaderboard_contract_11 = "PLACEHOLDER_ID_leaderboard_contract_11";
	public const string leaderboard_contract_12 = "PLACEHOLDER_ID_leaderboard_contract_12";
	public const string leaderboard_contract_13 = "PLACEHOLDER_ID_leaderboard_contract_13";
	public const string leaderboard_contract_14 = "PLACEHOLDER_ID_leaderboard_contract_14";
	public const string leaderboard_contract_15 = "PLACEHOLDER_ID_leaderboard_contract_15";
	public const string leaderboard_contract_16 = "PLACEHOLDER_ID_leaderboard_contract_16";
	public const string leaderboard_contract_17 = "PLACEHOLDER_ID_leaderboard_contract_17";
	public const string leaderboard_contract_18 = "PLACEHOLDER_ID_leaderboard_contract_18";
	public const string leaderboard_contract_19 = "PLACEHOLDER_ID_leaderboard_contract_19";
	/// <summary>
	/// Contract 36 is out of sequence; 30 to 35 follow the two quest constants below, and 37 onward
	/// follow event_pop_balloon.
	/// </summary>
	public const string leaderboard_contract_36 = "PLACEHOLDER_ID_leaderboard_contract_36";
	public const string leaderboard_contract_20 = "PLACEHOLDER_ID_leaderboard_contract_20";
	public const string leaderboard_contract_21 = "PLACEHOLDER_ID_leaderboard_contract_21";
	public const string leaderboard_contract_22 = "PLACEHOLDER_ID_leaderboard_contract_22";
	public const string leaderboard_contract_23 = "PLACEHOLDER_ID_leaderboard_contract_23";
	public const string leaderboard_contract_24 = "PLACEHOLDER_ID_leaderboard_contract_24";
	public const string leaderboard_contract_25 = "PLACEHOLDER_ID_leaderboard_contract_25";
	public const string leaderboard_contract_26 = "PLACEHOLDER_ID_leaderboard_contract_26";
	public const string leaderboard_contract_27 = "PLACEHOLDER_ID_leaderboard_contract_27";
	public const string leaderboard_contract_28 = "PLACEHOLDER_ID_leaderboard_contract_28";
	public const string leaderboard_contract_29 = "PLACEHOLDER_ID_leaderboard_contract_29";
	/// <summary>
	/// Two quest constants interrupt the leaderboard run between contracts 29 and 30.
	/// </summary>
	public const string quest_star_master = "PLACEHOLDER_ID_quest_star_master";
	public const string quest_pop_50_balloons = "PLACEHOLDER_ID_quest_pop_50_balloons";
	public const string leaderboard_contract_30 = "PLACEHOLDER_ID_leaderboard_contract_30";
	public const string leaderboard_contract_31 = "PLACEHOLDER_ID_leaderboard_contract_31";
	public const string leaderboard_contract_32 = "PLACEHOLDER_ID_leaderboard_contract_32";
	public const string leaderboard_contract_33 = "PLACEHOLDER_ID_leaderboard_contract_33";
	public const string leaderboard_contract_34 = "PLACEHOLDER_ID_leaderboard_contract_34";
	public const string leaderboard_contract_35 = "PLACEHOLDER_ID_leaderboard_contract_35";
	/// <summary>
	/// This event sits between contracts 35 and 37, where 36 would fall in numeric order.
	/// </summary>
	public const string event_pop_balloon = "PLACEHOLDER_ID_event_pop_balloon";
	public const string leaderboard_contract_37 = "PLACEHOLDER_ID_leaderboard_contract_37";
	public const string leaderboard_contract_38 = "PLACEHOLDER_ID_leaderboard_contract_38";
	public const string leaderboard_contract_39 = "PLACEHOLDER_ID_leaderboard_contract_39";
	public const string leaderboard_contract_40 = "PLACEHOLDER_ID_leaderboard_contract_40";
	public const string leaderboard_contract_41 = "PLACEHOLDER_ID_leaderboard_contract_41";
	public const string leaderboard_contract_42 = "PLACEHOLDER_ID_leaderboard_contract_42";
	public const string leaderboard_contract_43 = "PLACEHOLDER_ID_leaderboard_contract_43";
	public const string leaderboard_contract_44 = "PLACEHOLDER_ID_leaderboard_contract_44";
	public const string leaderboard_contract_45 = "PLACEHOLDER_ID_leaderboard_contract_45";
	public const string leaderboard_contract_46 = "PLACEHOLDER_ID_leaderboard_contract_46";
	public const string leaderboard_contract_47 = "PLACEHOLDER_ID_leaderboard_contract_47";
	public const string leaderboard_contract_48 = "PLACEHOLDER_ID_leaderboard_contract_48";
	public const string leaderboard_contract_49 = "PLACEHOLDER_ID_leaderboard_contract_49";
	/// <summary>
	/// Contract 60 follows 49 directly, and 66 to 69 follow it; 50 to 59 come after the
	/// share-drawing event and pilot-license achievement.
	/// </summary>
	public const string leaderboard_contract_60 = "PLACEHOLDER_ID_leaderboard_contract_60";
	public const string leaderboard_contract_66 = "PLACEHOLDER_ID_leaderboard_contract_66";
	public const string leaderboard_contract_67 = "PLACEHOLDER_ID_leaderboard_contract_67";
	public const string leaderboard_contract_68 = "PLACEHOLDER_ID_leaderboard_contract_68";
	public const string leaderboard_contract_69 = "PLACEHOLDER_ID_leaderboard_contract_69";
	public const string event_share_drawing = "PLACEHOLDER_ID_event_share_drawing";
	public const string achievement_pilot_license = "PLACEHOLDER_ID_achievement_pilot_license";
	/// <summary>
	/// Contracts 50 through 59 run in order from here.
	/// </summary>
	public const string leaderboard_contract_50 = "PLACEHOLDER_ID_leaderboard_contract_50";
	public const string leaderboard_contract_51 = "PLACEHOLDER_ID_leaderboard_contract_51";
	public const string leaderboard_contract_52 = "PLACEHOLDER_ID_leaderboard_contract_52";
	public const string leaderboard_contract_53 = "PLACEHOLDER_ID_leaderboard_contract_53";
	public const string leaderboard_contract_54 = "PLACEHOLDER_ID_leaderboard_contract_54";
	public const string leaderboard_contract_55 = "PLACEHOLDER_ID_leaderboard_contract_55";
	public const string leaderboard_contract_56 = "PLACEHOLDER_ID_leaderboard_contract_56";
	public const string leaderboard_contract_57 = "PLACEHOLDER_ID_leaderboard_contract_57";
	public const string leaderboard_contract_58 = "PLACEHOLDER_ID_leaderboard_contract_58";
	public const string leaderboard_contract_59 = "PLACEHOLDER_ID_leaderboard_contract_59";
	/// <summary>
	/// Four achievement constants are grouped between contracts 59 and 61; 61 to 65 follow them.
	/// </summary>
	public const string achievement_out_of_this_world = "PLACEHOLDER_ID_achievement_out_of_this_world";
	public const string achievement_more_wings = "PLACEHOLDER_ID_achievement_more_wings";
	public const string achievement_artist = "PLACEHOLDER_ID_achievement_artist";
	public const string achievement_even_more_wings = "PLACEHOLDER_ID_achievement_even_more_wings";
	public const string leaderboard_contract_61 = "PLACEHOLDER_ID_leaderboard_contract_61";
	public const string leaderboard_contract_62 = "PLACEHOLDER_ID_leaderboard_contract_62";
	public const string leaderboard_contract_63 = "PLACEHOLDER_ID_leaderboard_contract_63";
	public const string leaderboard_contract_64 = "PLACEHOLDER_ID_leaderboard_contract_64";
	public const string leaderboard_contract_65 = "PLACEHOLDER_ID_leaderboard_contract_65";
	/// <summary>
	/// Contracts 5 to 9, then 70 to 72, then 2 to 4 close the class, so the lowest numbers are
	/// split between its start and its end.
	/// </summary>
	public const string leaderboard_contract_5 = "PLACEHOLDER_ID_leaderboard_contract_5";
	public const string leaderboard_contract_6 = "PLACEHOLDER_ID_leaderboard_contract_6";
	public const string leaderboard_contract_7 = "PLACEHOLDER_ID_leaderboard_contract_7";
	public const string leaderboard_contract_8 = "PLACEHOLDER_ID_leaderboard_contract_8";
	public const string leaderboard_contract_9 = "PLACEHOLDER_ID_leaderboard_contract_9";
	public const string leaderboard_contract_70 = "PLACEHOLDER_ID_leaderboard_contract_70";
	public const string leaderboard_contract_71 = "PLACEHOLDER_ID_leaderboard_contract_71";
	public const string leaderboard_contract_72 = "PLACEHOLDER_ID_leaderboard_contract_72";
	public const string leaderboard_contract_2 = "PLACEHOLDER_ID_leaderboard_contract_2";
	public const string leaderboard_contract_3 = "PLACEHOLDER_ID_leaderboard_contract_3";
	public const string leaderboard_contract_4 = "PLACEHOLDER_ID_leaderboard_contract_4";
}
