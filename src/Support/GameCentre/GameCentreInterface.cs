/*
 * Game network calls are empty except for two.
 */
#region Using Statements

using System;
using UnityEngine;

#endregion

public class GameCentreInterface
{
	public static void Initialise()
	{
	}
	
	/// <summary>
	/// Requests authentication of the local player.
	/// </summary>
	/// <returns>
	/// Always true.
	/// </returns>
	public static bool AuthenticateLocalPlayer()
	{
		return true;
	}

	public static void RetrieveLeaderboardDetails()
	{
	}

	public static void RetrieveAchievementsDetails()
	{
	}

	public static void UpdateAchievementProgress(ApplicationProfile.AchievementID achievementID, float percentage)
	{
	}
	public static void UpdateLeaderboardScore(String leaderboardName, Int64 score)
	{
	}
	
	/// <summary>
	/// The dashboard is opened by handing a platform URL scheme to Application.OpenURL.
	/// </summary>
	public static void OpenDashboard()
	{
		Application.OpenURL("gamecenter:");
	}
}
