/*
 * Holds leaderboard and achievement identifiers as compile-time string constants, so callers refer
 * to them by field name instead of typing literals. Each track has a normal leaderboard and a
 * _mirror one, twenty leaderboards in all, alongside eight achievements. Entries are in no
 * particular order, and nothing depends on their position.
 */
using UnityEngine;

public static class GPGSIds
{
	/// <summary>
	/// Because these are const, their values are copied into calling code at compile time, so after
	/// changing one, recompile everything that uses it.
	/// </summary>
	public const string leaderboard_reservoir_rally = "LEADERBOARD_RESERVOIR_RALLY_ID";
	/// <summary>
	/// Achievement constants are mixed in among leaderboard ones, and only the name prefix tells
	/// them apart.
	/// </summary>
	public const string achievement_endurance = "ACHIEVEMENT_ENDURANCE_ID";
	public const string leaderboard_apex_mirror = "LEADERBOARD_APEX_MIRROR_ID";
	public const string leaderboard_overpass_mirror = "LEADERBOARD_OVERPASS_MIRROR_ID";
	public const string leaderboard_plant = "LEADERBOARD_PLANT_ID";
	public const string achievement_pit_stop = "ACHIEVEMENT_PIT_STOP_ID";
	public const string achievement_training_wheels = "ACHIEVEMENT_TRAINING_WHEELS_ID";
	public const string leaderboard_overpass = "LEADERBOARD_OVERPASS_ID";
	public const string leaderboard_lakebed_mirror = "LEADERBOARD_LAKEBED_MIRROR_ID";
	public const string achievement_pulling_ahead = "ACHIEVEMENT_PULLING_AHEAD_ID";
	/// <summary>
	/// This is the mirror counterpart of leaderboard_reservoir_rally, with the field name spelled
	/// as it stands here.
	/// </summary>
	public const string leaderboard_resevoir_rally_mirror = "LEADERBOARD_RESEVOIR_RALLY_MIRROR_ID";
	public const string achievement_taking_the_lead = "ACHIEVEMENT_TAKING_THE_LEAD_ID";
	public const string leaderboard_rocky_mountain = "LEADERBOARD_ROCKY_MOUNTAIN_ID";
	public const string leaderboard_lakebed = "LEADERBOARD_LAKEBED_ID";
	public const string leaderboard_oasis_mirror = "LEADERBOARD_OASIS_MIRROR_ID";
	public const string leaderboard_apex = "LEADERBOARD_APEX_ID";
	public const string leaderboard_rocky_mountain_mirror = "LEADERBOARD_ROCKY_MOUNTAIN_MIRROR_ID";
	public const string leaderboard_twister = "LEADERBOARD_TWISTER_ID";
	public const string leaderboard_plant_mirror = "LEADERBOARD_PLANT_MIRROR_ID";
	public const string achievement_1st_place = "ACHIEVEMENT_1ST_PLACE_ID";
	public const string leaderboard_twister_mirror = "LEADERBOARD_TWISTER_MIRROR_ID";
	public const string achievement_new_record = "ACHIEVEMENT_NEW_RECORD_ID";
	public const string leaderboard_yoyo = "LEADERBOARD_YOYO_ID";
	public const string leaderboard_radical_ridge = "LEADERBOARD_RADICAL_RIDGE_ID";
	public const string leaderboard_oasis = "LEADERBOARD_OASIS_ID";
	public const string leaderboard_yoyo_mirror = "LEADERBOARD_YOYO_MIRROR_ID";
	public const string leaderboard_radical_ridge_mirror = "LEADERBOARD_RADICAL_RIDGE_MIRROR_ID";
	public const string achievement_marks_get_set = "ACHIEVEMENT_MARKS_GET_SET_ID";
}
