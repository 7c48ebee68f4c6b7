/*
 * Error callback type for tweeting; all methods here are empty, so no callback is ever raised.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

public class TwitterInterface : AsynchronousInterface
{
	#region Public classes

	public delegate void ErrorHandler(String error);

	#endregion

	public override void RemoveCallbacks()
	{
	}

	public static void Tweet(ErrorHandler errorHandler)
	{
	}

	public static void ComposeMessageAbort(string text)
	{
	}

	public static void ComposeMessagePost(string text)
	{
	}
}
