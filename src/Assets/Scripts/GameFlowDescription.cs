using UnityEngine;

/// <summary>
/// Base class for GameFlowDescriptions, defining properties common to all of them.
/// </summary>
public abstract class GameFlowDescription : MonoBehaviour
{
  /// <summary>
  /// Array of commands defining the game flow.
  /// </summary>
  public abstract Command[] Commands { get; }

  /// <summary>
  /// Y positions in the 640-high layout that GameFlowController scales by screen height.
  /// </summary>
  public const int TextPositionY = 66;
  public const int TextPositionYLow = 450;
  public const int TextPositionYUpgrades = 439;
  public const int CutsceneTextPositionY = 200;
}
