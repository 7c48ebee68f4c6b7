/*
 * These are debug switches for a level, set in the inspector: replay recorded input up to a named
 * point and then show an error or play normally, plus drawing, logging, seed and speed options.
 */
using UnityEngine;

public class LevelDebugging : MonoBehaviour 
{
	public string PlayBackUntil;
	public enum ChangePlaybackType
    {
		ShowError,
		PlayAtNormalSpeed
	}
	public ChangePlaybackType AndThen;
	
	public bool PlaybackFromAsset;
	public TextAsset InputRecordingAsset;

	public bool DebugDrawInfo;
	public bool DebugLogAtomStates;

	public int DebugActiveAtomID;

	public bool DebugSuppressCheerOnDeploy;
	
	public bool DebugRemoveDeadImmediately;
	
	public bool FixedRandomSeed;

	public float InitialTimeMultiplier = 1f;
}
