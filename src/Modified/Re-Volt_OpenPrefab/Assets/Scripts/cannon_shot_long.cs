/*
 * Switches the attached legacy particle emitter on, then off after 0.4 seconds.
 */
using UnityEngine;
using System.Collections;

public class cannon_shot_long : MonoBehaviour {

	IEnumerator Start () {
		particleEmitter.emit = true;
		yield return new WaitForSeconds(.4f);
		particleEmitter.emit = false;
	}
}
