/*
 * Declares two callback signatures for UIDialogs: one receives a string, one takes no arguments.
 */
using UnityEngine;

namespace UIDialogs
{
	public delegate void DialogInputResponse(string text);
	public delegate void DialogResponse();
}
