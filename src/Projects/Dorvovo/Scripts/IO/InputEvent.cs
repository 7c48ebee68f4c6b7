/*
 * Describes one input occurrence by type, finger position in whole units and pressure.
 * InputCollector.FireEvent builds one per dispatched event, and records the finger's new position
 * before handing the event to handlers only when IsFingerEvent reports a finger type.
 */
using UnityEngine;

public class InputEvent
{
    public enum EventType
    {
        FingerDown,
        FingerUp,
        FingerMove,
        FingerDoubleTap,
        ZoomIn,
        ZoomOut,
        ZoomInStep,
        ZoomOutStep,
        ScrollLeft,
        ScrollRight,
        DebugHelp,
        DebugTimeFaster,
        DebugTimeSlower,
        DebugInfo,
        DebugStates,
        DebugFrameRate,
        DebugMenu,
        DebugPause,
        DebugStep,
        DebugClearMessages,
        DebugToggleVolumes,
        DebugRestartSoundTuningAnims,
        DebugAIPatternInfo,
        DebugAIInfo,
        SaveGameState,
        SelectGeneral,
        SelectHQ,
        SelectMarket,
        SelectBlacksmith,
        SelectLumbercamp,
        SelectDojo,
        SelectBarracks,
        SelectShrine,
        SelectMonastery,
        SelectNextBuilding,
        SelectPrevBuilding,
    }

    public readonly EventType Type;
    public readonly int FingerX;
    public readonly int FingerY;
    public readonly float Pressure;

    public InputEvent( EventType eventType, Vector2 position, float pressure )
    {
        Type = eventType;
        // The int cast truncates toward zero, so x = 12.7 gives 12 and x = -0.5 gives 0.
        FingerX = (int)position.x;
        FingerY = (int)position.y;
        Pressure = pressure;
    }

    public override string ToString()
    {
        // Gives text such as "FingerDown(12, 30)"; pressure is left out.
        return Type + "(" + FingerX + ", " + FingerY + ")";
    }

    public static bool IsFingerEvent( EventType eventType )
    {
        // Only four types count as finger events; zoom, scroll, debug, save and selection types
        // all return false.
        switch ( eventType )
        {
            case EventType.FingerDown:
            case EventType.FingerUp:
            case EventType.FingerMove:
            case EventType.FingerDoubleTap:
                return true;

            default:
                return false;
        }
    }
}
