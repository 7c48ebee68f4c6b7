#region Using Statements
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

/// <summary>
/// The game's side of the social game network (achievements, leaderboard, dashboard), reached through Steam on
/// this platform. Requests go out through SteamInterface; the answers come back as messages that the
/// UnityMessageInterface dispatches here. An unlocked achievement goes to the network at once (Steam keeps it for
/// its user); the leaderboard score and the profile's whole list wait until the network says the active profile's
/// player has signed in.
/// </summary>
public class SocialGameNetworkInterface : AsynchronousInterface
{
	private const string LeaderboardName = "Highscore";

	public static bool AuthenticatedActiveProfilesAccount { get; set; }

	public override void RemoveCallbacks()
	{
		// No callback is held: the answers come back through UnityMessageInterface's messages
	}

	/// <summary>
	/// A profile that plays with 'account' became active: asks the network to sign its player in. The answer
	/// arrives as a PlayerAuthenticated message.
	/// </summary>
	public static void AuthenticateSocialGameNetworkAccount(string account)
	{
		AuthenticatedActiveProfilesAccount = false;
		SteamInterface.AuthenticateLocalPlayer();
	}

	/// <summary>
	/// The network signed a player in ('player' is its account name) or out (an empty name).
	/// </summary>
	public static void AccountAuthenticationStateChange(string player)
	{
		if (string.IsNullOrEmpty(player) || ProfileManager.ActivePlayerProfile == null)
		{
			AuthenticatedActiveProfilesAccount = false;
			return;
		}

		AuthenticatedActiveProfilesAccount = true;
		ProfileManager.SetAccountForActiveProfile(player);
		SteamInterface.RetrieveAchievementsDetails();
		SteamInterface.RetrieveLeaderboardDetails();
	}

	public static void SendAchievementToSocialGameNetwork(ApplicationProfile.AchievementID achievementID, float percent)
	{
		SteamInterface.UpdateAchievementProgress(achievementID, percent);
	}

	public static void SendAchievementsToSocialGameNetwork()
	{
		if (!AuthenticatedActiveProfilesAccount || ProfileManager.ApplicationProfile == null)
		{
			return;
		}

		List<ApplicationProfile.AchievementPercentPair> achievements = ProfileManager.ApplicationProfile.AchievementEntries();
		if (achievements != null)
		{
			foreach (ApplicationProfile.AchievementPercentPair achievement in achievements)
			{
				SteamInterface.UpdateAchievementProgress(achievement.ID, Math.Abs(achievement.Percent));
			}
		}
	}

	public static void SendLeaderboardScoreToSocialGameNetwork()
	{
		if (AuthenticatedActiveProfilesAccount && ProfileManager.ApplicationProfile != null)
		{
			SteamInterface.UpdateLeaderboardScore(LeaderboardName, ProfileManager.ApplicationProfile.GetLeaderboardScore());
		}
	}

	/// <summary>
	/// The network's score for the signed-in player. If it is behind the profile's score, the profile's is sent again.
	/// </summary>
	public static void LeaderboardScoreReceived(string scoreString)
	{
		long score;
		if (ProfileManager.ApplicationProfile != null && long.TryParse(scoreString, out score)
			&& score < ProfileManager.ApplicationProfile.GetLeaderboardScore())
		{
			SendLeaderboardScoreToSocialGameNetwork();
		}
	}

	public static void LeaderboardScoreUpdateFail(string error)
	{
		Debug.LogWarning("Leaderboard score not sent: " + error);
	}

	public static void AchievementUpdateSuccess(string achievement)
	{
		Debug.Log("Achievement sent: " + achievement);
	}

	public static void AchievementUpdateFail(string error)
	{
		Debug.LogWarning("Achievement not sent: " + error);
	}

	/// <summary>
	/// The achievement descriptions the network sent; the game names its achievements from its own list
	/// (Achievements.AchievementNameFromIDentifier), so they are not kept.
	/// </summary>
	public static void CacheAchivementDescriptions(string achievementDescriptions)
	{
	}

	public static void OpenDashboard()
	{
		SteamInterface.OpenDashboard();
	}
}
