/*
 * Logs a fixed debug message when its callback is invoked; Start and Update do nothing.
 */
using UnityEngine;

public class TestAnimationEvent : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
		
	void AnimationEventCallback()
	{
		Debug.Log("Yo!");
	}
}
