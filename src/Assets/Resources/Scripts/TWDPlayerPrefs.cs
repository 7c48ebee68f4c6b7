/*
 * Stores string settings in Unity PlayerPrefs and mirrors each write, save and wipe to
 * CloudInterface, while single-string reads come only from PlayerPrefs. The two load methods fetch
 * the same key from local prefs and, when the cloud is available, from the cloud, then pick or
 * merge. The application profile keeps the local copy and adds remote-only purchase ids to it. A
 * player profile keeps whichever copy was used most recently.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TWDPlayerPrefs
{
    public static ApplicationProfile LoadApplicationProfile()
    {
        var localProfile = ProfileManager.LoadApplicationProfileFromPrefs(ProfileManager.ApplicationProfileName);
        var remoteProfile = CloudInterface.Available()
                                ? ProfileManager.LoadApplicationProfileFromCloud(ProfileManager.ApplicationProfileName)
                                : null;

        // The local copy wins whenever it exists; the remote one is returned only when nothing
        // could be loaded locally.
        ApplicationProfile result = localProfile;
        if (remoteProfile != null)
        {
            if (localProfile != null)
            {
                // combine purchase lists
                CombinePurchasesFromRemoteApplicationProfile(remoteProfile, localProfile);
            }
            else
            {
                result = remoteProfile;
            }
        }

        return result;
    }

    private static void CombinePurchasesFromRemoteApplicationProfile(ApplicationProfile remoteProfile, ApplicationProfile localProfile)
    {
        // Remote-only ids are collected first and appended afterwards, so the inner scan compares
        // only against the local list as it was before merging. The local profile is changed in
        // place, and local ids are never removed.
        var idsOnlyInRemote = new List<string>();
        foreach (var remotePurchase in remoteProfile.AppStorePurchaseIdentifiers)
        {
            var foundMatch = false;
            foreach (var localPurchase in localProfile.AppStorePurchaseIdentifiers)
            {
                if ( localPurchase == remotePurchase )
                {
                    foundMatch = true;
                    break;
                }
            }

            if (!foundMatch)
            {
                idsOnlyInRemote.Add(remotePurchase);
            }
        }
        
        foreach (var id in idsOnlyInRemote)
        {
            localProfile.AppStorePurchaseIdentifiers.Add(id);
        }
    }
    
    public static PlayerProfile LoadNewestProfile(string key)
    {
        var localProfile = ProfileManager.LoadProfileFromPrefs(key);
        var remoteProfile = CloudInterface.Available() ? ProfileManager.LoadProfileFromCloud(key) : null;

        if (localProfile == null)
            return remoteProfile;

        if (remoteProfile != null)
            return localProfile.LastUsed >= remoteProfile.LastUsed ? localProfile : remoteProfile;

        return localProfile;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        CloudInterface.SetString(key, value);
    }

    public static void Empty()
    {
        PlayerPrefs.DeleteAll();
        CloudInterface.Empty();
    }

    public static string GetString(string key)
    {
        // Returns null for a missing key; the cloud copy is not consulted here.
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }

    public static void Save()
    {
        PlayerPrefs.Save();
        CloudInterface.Synchronise();
    }
}
