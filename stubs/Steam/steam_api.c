/* Stand-in for Steam's native libraries (steam_api and the game's SteamworksPlugin), built as
   libsteam_api.so and libSteamworksPlugin.so. It answers as a copy that Steam did not launch and that nobody
   has signed in to: the launch check asks for a restart through Steam, authentication fails, nothing is
   uploaded and no purchase is ever authorised. Unlocked achievements are only recorded here, and printed to
   stdout ("[Achievement] <id>", flushed so that it keeps its place among the game's own lines).
   C# `bool` crosses as a 4-byte int. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

/* ---- steam_api ---- */

/* Not launched by Steam and not licensed: the app must restart through the Steam client. */
EXPORT int SteamAPI_RestartAppIfNecessary(uint32_t appID)
{
    (void)appID;
    return 1;
}

/* ---- SteamworksPlugin ---- */

#define MAX_ACHIEVEMENTS 256
#define MAX_NAME 128

static int ms_initialised;
static char ms_achievements[MAX_ACHIEVEMENTS][MAX_NAME];
static int ms_achievementCount;

/* The client interfaces come up (offline), with no user logged on. */
EXPORT int PluginInitialiseSteam(void)
{
    ms_initialised = 1;
    return 1;
}

EXPORT void PluginPostInitialise(void)
{
}

/* The game's callbacks: with nobody signed in, no event ever calls them (authentication, leaderboard entry,
   achievement stored, purchase authorised, overlay opened). */
EXPORT void SetPlayerAuthenticatedCallback(void *callback) { (void)callback; }
EXPORT void SetLeaderboardEntryRetrievedCallback(void *callback) { (void)callback; }
EXPORT void SetAchievementUpdateSuccessCallback(void *callback) { (void)callback; }
EXPORT void SetMicroTxnAuthorisedCallback(void *callback) { (void)callback; }
EXPORT void SetGameOverlayActivatedCallback(void *callback) { (void)callback; }

/* Whether a callback has been delivered: with nobody signed in, none ever is. */
EXPORT int HasCalled(void)
{
    return 0;
}

EXPORT int PluginUserLoggedOn(void)
{
    return 0;
}

/* Needs a logged-on user, so it fails and the authenticated callback never comes. */
EXPORT int PluginAuthenticateLocalPlayer(void)
{
    return 0;
}

/* Nothing is uploaded without a user. */
EXPORT void PluginUploadScore(int score)
{
    (void)score;
}

/* Recorded locally; without a user it is never stored on Steam, so no success callback follows. */
EXPORT void PluginUnlockAchievement(const char *achievementID)
{
    int i;
    if (achievementID == NULL || !ms_initialised)
    {
        return;
    }
    printf("[Achievement] %s\n", achievementID);
    fflush(stdout);
    for (i = 0; i < ms_achievementCount; ++i)
    {
        if (strncmp(ms_achievements[i], achievementID, MAX_NAME - 1) == 0)
        {
            return;
        }
    }
    if (ms_achievementCount < MAX_ACHIEVEMENTS)
    {
        strncpy(ms_achievements[ms_achievementCount], achievementID, MAX_NAME - 1);
        ms_achievements[ms_achievementCount][MAX_NAME - 1] = '\0';
        ++ms_achievementCount;
    }
}

EXPORT void PluginRetrieveLeaderboardEntry(void)
{
}

EXPORT void PluginFindLeaderboard(const char *leaderboardName)
{
    (void)leaderboardName;
}

EXPORT void PluginClearAchievements(void)
{
    ms_achievementCount = 0;
}

/* No event is pending for a user who is not there (no purchase is authorised, no overlay opens). */
EXPORT void PluginRunCallbacks(void)
{
}

EXPORT void PluginShutdown(void)
{
    ms_initialised = 0;
}

/* ---- for tests (not Steam's): the achievements recorded so far ---- */

EXPORT int SteamStandIn_AchievementCount(void)
{
    return ms_achievementCount;
}

EXPORT const char *SteamStandIn_Achievement(int index)
{
    return index >= 0 && index < ms_achievementCount ? ms_achievements[index] : NULL;
}
