/*
 * Formats a duration in seconds as a clock string.
 */
using System.Text;
using UnityEngine;

public static class TimeHelpers
{
	public static string TimeToString(float timeInSeconds)
	{
		int timeInSecondsAsInt = (int)(0.5f + timeInSeconds);
		int minutes = timeInSecondsAsInt / 60;
		int seconds = timeInSecondsAsInt % 60;

		StringBuilder stringBuilder = new StringBuilder();
		// Minutes below ten get a leading space to keep the width fixed; 125.4 s rounds to 125 and
		// prints " 2:05".
		if (minutes < 10)
		{
			stringBuilder.Append(" ");
		}
		stringBuilder.AppendFormat("{0}:{1}{2}", minutes, seconds / 10, seconds % 10);

		return stringBuilder.ToString();
	}
}
