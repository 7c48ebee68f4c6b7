/*
 * Switches the attached legacy particle emitter on, then off after ten seconds.
 */
using UnityEngine;
using System.Collections;

public class butterfly_emit : MonoBehaviour {

	/// <summary>
	/// Returning IEnumerator makes Unity run Start as a coroutine, so the wait doesn't block the
	/// frame.
	/// </summary>
	IEnumerator Start () {
		particleEmitter.emit = true;
		yield return new WaitForSeconds(10);
		particleEmitter.emit = false;
	}
}
