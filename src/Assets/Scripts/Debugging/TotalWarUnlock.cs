using System;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>The Total War Unlock feature.   //CONST
/// Temporary system to allow free players to receive a TW upgrade at the time of TW's release.
/// The upgrade is activated by submitting the Unlock Code on the website and receiving unlock tokens in return.
/// Changes should only be synchronised with the Python implementation to which this code is intimately linked.
/// </summary>
public static class TotalWarUnlock
{
   /// <summary>
   /// Does nothing when no application profile is loaded. Otherwise the profile's unlock code
   /// string is sent as the "key" query parameter.
   /// </summary>
   public static void OpenTotalWarUnlockURL()
   {
      if(ProfileManager.ApplicationProfile != null)
      {
         string URL = kBaseURL + "?key=" + ProfileManager.ApplicationProfile.PCUnlockCodeString;
         Application.OpenURL(URL);
      }
   }

   /// <summary>Generates the unlock code.   //CONST
   /// This implementation is sync-sensitive with the Python implementation used by the website.
   /// </summary>
   public static string GenerateCode()
   {
      //Compress HashCode, LastUsedTicks and payload into 64-bits
      uint identifier = (uint)ProfileManager.ActivePlayerProfile.GetHashCode();
      // Only the low 15 bits are kept: the profile hash XORed with its last-used time in
      // milliseconds.
      ulong earlyPayload = (identifier ^ (uint)(ProfileManager.ActivePlayerProfile.LastUsed.Ticks / TimeSpan.TicksPerMillisecond)) & 0x7FFF;
      // Current local time in milliseconds, cut to 40 bits so it wraps instead of spilling into
      // the bits above the packed value.
      ulong latePayload = (ulong)DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond & 0xFFFFFFFFFF;
      // 40 bits shifted left by 15, plus the 15 low bits, gives 55 bits. The mask keeps exactly
      // those 55, matching the bit count passed to GenerateUnlockString.
      ulong v = ((latePayload << 15) | earlyPayload) & 0x7FFFFFFFFFFFFF;

      //encrypt with our XTEA function
      ulong salt = ComputeMD5Hash(v);
      // Key words are picked from the table by fixed index, and the order matters. Any change must
      // match the website's implementation.
      uint[] keys = new uint[4] { (uint)ms_nothingToSeeHere[3], (uint)ms_nothingToSeeHere[17], (uint)ms_nothingToSeeHere[6], (uint)ms_nothingToSeeHere[11] };
      // Only 23 bits of the enciphered salt are kept, so the code carries 55 + 23 = 78 bits.
      ulong earlySalt = XTEAEncipher(32, salt, keys) & 0x7FFFFF;

      //Return string
      return GenerateUnlockString(v, 55, earlySalt, 23);
   }

   /// <summary>Uses an XTEA algorithm to encipher a value.
   /// Based on Wikipedia code for C++ (http://en.wikipedia.org/wiki/XTEA).
   /// This function operates on 64-bit 'values' producing a 64-bit output. Number of keys must always be 4.
   /// </summary>
   private static ulong XTEAEncipher(uint numRounds, ulong v, uint[] key)
   {
      // delta is the XTEA key schedule constant. sum starts at zero and grows by delta each round,
      // wrapping in 32 bits.
      uint y, z, sum = 0, delta = 0x9e3779b9;

      y = (uint)(v >> 32);
      z = (uint)(v & 0xFFFFFFFF);
      
      // In each round y picks its key word from sum before delta is added, and z picks its word
      // after. Swapping the two steps changes every code.
      for(int i = 0;i < numRounds;i++)
      {
         y += ((z << 4 ^ z >> 5) + z) ^ (sum + key[sum & 3]);
         sum += delta;
         z += ((y << 4 ^ y >> 5) + y) ^ (sum + key[(sum >> 11) & 3]);
      }

      return (ulong)y << 32 | z;
   }

   /// <summary>Calculates the MD5 hash of an object.   //CONST
   /// </summary>
   private static ulong ComputeMD5Hash(ulong value)
   {
      byte[] valueBytes = new byte[8];
      for(int i = 0; i < 8; i++)
      {
         // Bytes are laid out most significant first before hashing. The website must hash the
         // same byte order.
         valueBytes[7 - i] = (byte)((value >> 8 * i) & 0xFF);
      }
      MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
      valueBytes = md5Hasher.ComputeHash(valueBytes);

      // Folds the leading digest bytes into a 64-bit value. The exact add and shift order must
      // stay in step with the website's implementation.
      ulong hashCode = 0;
      for(int i = 0; i < 8; i++)
      {
         hashCode += valueBytes[i];
         hashCode <<= 8;
      }
      return hashCode;
   }

   /// <summary>Converts two ulong values into a string, with some confusion.   //CONST
   /// This uses a key, which is stored as an array of unsigned integers.
   /// </summary>
   private static string GenerateUnlockString(ulong value1, int value1BitCount, ulong value2, int value2BitCount)
   {
      string key = StringifyValue(value1, value1BitCount) + StringifyValue(value2, value2BitCount);
      return ShuffleString(key);
   }

   /// <summary>Converts a ulong value into a string (represented by an arbitrary usable ('encoding') alphabet).   //CONST
   /// We perform the conversion so that the minimum length string is generated.
   /// </summary>
   private static string StringifyValue(ulong value, int valueBitCount)
   {
      float bitsPerChar = Mathf.Log(ms_usableAlphabet.Length, 2f);
      float bits = valueBitCount;
      // With 33 symbols each character holds log2(33) ≈ 5.04 bits. So 55 bits need 11 characters
      // and 23 bits need 5, giving a 16-character code.
      int minStringLen = Mathf.CeilToInt(bits / bitsPerChar);
      string stringified = string.Empty;

      for(int i = 0; i < minStringLen; i++)
      {
         // The least significant digit comes first and is prepended, so the string reads most
         // significant first. Any bits beyond minStringLen digits are dropped.
         stringified = ms_usableAlphabet[value % (ulong)ms_usableAlphabet.Length] + stringified;
         value /= (ulong)ms_usableAlphabet.Length;
      }

      return stringified;
   }

   /// <summary>Shuffle a string, to throw off the unwary.   //CONST
   /// </summary>
   private static string ShuffleString(string key)
   {
      // A permutation of 0..15. The key may have at most 16 characters or indexing throws;
      // GenerateCode always produces exactly 16.
      int[] shuffler = new int[16] { 004, 014, 011, 000, 015, 010, 002, 007, 003, 012, 005, 008, 001, 009, 013, 006 };

      string shuffled = string.Empty;
      for(int i = 0; i < key.Length; i++)
      {
         shuffled += key[shuffler[i]];
      }

      return shuffled;
   }

   /// <summary>
   /// 33 symbols, leaving out I, L and O. Changing the length changes the code length and every
   /// generated code.
   /// </summary>
   private static readonly char[] ms_usableAlphabet = new char[33]
   {
      '0','1','2','3','4','5','6','7','8','9', //Numbers (regardless of localisations)
      'A','B','C','D','E','F','G','H','J','K','M','N','P','Q','R','S','T','U','V','W','X','Y','Z' //Letters (excluding I, L and O)
   };

   /// <summary>
   /// The XTEA key words are read from indices 3, 17, 6 and 11.
   /// </summary>
   private static readonly uint[] ms_nothingToSeeHere = new uint[20]
   {
      0x00000000,0x00000000,0x00000000,0x00000000,
      0x00000000,0x00000000,0x00000000,0x00000000,0x00000000,0x00000000,
      0x00000000,0x00000000,0x00000000,0x00000000,0x00000000,0x00000000,
      0x00000000,0x00000000,0x00000000,0x00000000
   };

   private const string kBaseURL = "http://unlock.example/";
}
