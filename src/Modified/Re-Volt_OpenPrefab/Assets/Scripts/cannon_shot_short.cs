/*
 * Emits particles for 0.2 seconds from start, half as long as cannon_shot_long.
 */
using UnityEngine;
using System.Collections;

public class cannon_shot_short : MonoBehaviour {

	IEnumerator Start () {
		particleEmitter.emit = true;
		yield return new WaitForSeconds(.2f);
		particleEmitter.emit = false;
	}
}
