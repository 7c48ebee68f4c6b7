/*
 * Metric sessions, events, parameters and timed events are all accepted and ignored, including the
 * launch event logged by UnityMessageInterface.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

public class GameMetricsInterface : AsynchronousInterface
{
	public override void RemoveCallbacks()
	{
	}
	
	public static void StartSession()
	{
	}
	
	public static void EndSession()
	{
	}
	
	public static void LogEvent(String eventID)
	{
	}
	
	public static void LogEventWithParameters(String eventID, Dictionary<String,String> parameters)
	{
	}
	
	public static void LogTimedEvent(String eventID)
	{
	}
	
	public static void EndTimedEvent(String eventID)
	{
	}
}
