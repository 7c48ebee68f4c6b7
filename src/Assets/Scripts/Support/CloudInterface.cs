/*
 * Cloud storage reports unavailable, GetString returns null and the writes are ignored.
 */
#region Using Statements
using UnityEngine;
#endregion

public static class CloudInterface
{
	public static bool Available()
	{
		return false;
	}

	public static void Synchronise()
	{
	}

	public static void SetString(string key, string value)
	{
	}

	public static void Empty()
	{
	}

	public static string GetString(string key)
	{
		return null;
	}
}
