using System;
using System.IO;
using UnityEngine;
using Xunit;

// Options: the PC unlock code of the active profile.
public class OptionsTests
{
    private const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTUVWXYZ";
    private static readonly int[] Shuffler = { 4, 14, 11, 0, 15, 10, 2, 7, 3, 12, 5, 8, 1, 9, 13, 6 };

    private static PlayerProfile ActiveProfile(string name)
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
        Player.Prefabs.RegisterAll();
        Host.SetSceneBuilder(scene => Player.Scenes.Build(scene));
        Host.LoadScene("title_menu");
        Host.RunFrames(2);
        if (!ProfileManager.ProfileExists(name))
            ProfileManager.CreateProfile(name);
        ProfileManager.ActivateProfile(name);
        return ProfileManager.ActivePlayerProfile;
    }

    [Fact]
    public void TheUnlockCodeCarriesTheActiveProfilesIdentityInItsFirstElevenCharacters()
    {
        PlayerProfile profile = ActiveProfile("Hanzo");

        string code = TotalWarUnlock.GenerateCode();

        Assert.Matches("^[" + Alphabet + "]{16}$", code);
        char[] unshuffled = new char[16];
        for (int i = 0; i < 16; ++i)
            unshuffled[Shuffler[i]] = code[i];
        ulong value = 0;
        for (int i = 0; i < 11; ++i)
            value = value * (ulong)Alphabet.Length + (ulong)Alphabet.IndexOf(unshuffled[i]);
        ulong identity = ((uint)profile.GetHashCode() ^ (uint)(profile.LastUsed.Ticks / TimeSpan.TicksPerMillisecond)) & 0x7FFF;
        Assert.Equal(identity, value & 0x7FFF);
    }
}
