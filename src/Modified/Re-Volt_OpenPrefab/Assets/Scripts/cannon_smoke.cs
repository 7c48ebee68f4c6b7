/*
 * Emits particles for 0.6 seconds from start, then stops new emission.
 */
using UnityEngine;
using System.Collections;

public class cannon_smoke : MonoBehaviour {

	IEnumerator Start () {
		particleEmitter.emit = true;
		yield return new WaitForSeconds(.6f);
		particleEmitter.emit = false;
	}
}
