/*
 * On start, advances every ParticleEmitter in the scene by ten seconds, in twenty half-second
 * steps.
 */
using UnityEngine;

public class PrewarmParticleSystems : MonoBehaviour
{
	void Start()
	{
		foreach (ParticleEmitter particleEmitter in GameObject.FindSceneObjectsOfType(typeof(ParticleEmitter)))
		{
			for (int count = 0; count < 20; ++count)
			{
				particleEmitter.Simulate(0.5f);
			}
		}
	}
}
