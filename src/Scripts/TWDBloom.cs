using UnityEngine;

/// <summary>
/// The bloom image effect of the main camera's object. It only changes how the frame is drawn, so it keeps no
/// state of its own; levels that run without real bloom destroy it (see LevelBase).
/// </summary>
public class TWDBloom : MonoBehaviour
{
}
