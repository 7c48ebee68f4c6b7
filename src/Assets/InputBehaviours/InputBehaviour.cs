/*
 * Builds a chain of input handlers in which each behaviour may own one child that receives
 * updates, GUI drawing, tooltips and input forwarded by it. Input goes to the child first, and the
 * owner's finger handlers run only if the child does not consume it. Replacing a child destroys
 * the old one and initializes the new one.
 */
using System;
using UnityEngine;

public abstract class InputBehaviour
{
    public InputBehaviour NextInputBehaviour { get; private set; }

    protected readonly Level m_level;

    /// <summary>
    /// Refreshed by HandleInput just before the finger handlers run, so subclasses read it there.
    /// </summary>
    protected Vector2 m_fingerPosition;

    protected abstract bool HandleFingerDown();

    protected abstract bool HandleFingerMove();

    protected abstract bool HandleFingerUp();

    protected InputBehaviour(Level level)
    {
        m_level = level;
    }

    public virtual bool ShowPlayerGUI()
    {
        return true;
    }

    public virtual bool UpdateWhenPaused()
    {
        return false;
    }

    /// <summary>
    /// The base version returns the child's result; overrides decide what a child's DestroyMe
    /// means.
    /// </summary>
    public virtual UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
    {
        if (NextInputBehaviour != null)
        {
            return NextInputBehaviour.FrameStepUpdate(deltaGameTime, deltaRealTime);
        }

        return UpdateResult.KeepMe;
    }

    public virtual void TimeStepUpdate(float deltaTime)
    {
        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.TimeStepUpdate(deltaTime);
        }
    }

    public virtual void DrawGUI()
    {
        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.DrawGUI();
        }
    }

    public bool HandleInput(InputEvent inputEvent, FingerID finger)
    {
        // A consuming child stops the event before this behaviour's finger position is updated.
        if ((NextInputBehaviour != null) && (NextInputBehaviour.HandleInput(inputEvent, finger)))
        {
            return true;
        }

        m_fingerPosition = new Vector2(inputEvent.FingerX, inputEvent.FingerY);

        switch (inputEvent.Type)
        {
            case InputEvent.EventType.FingerDown:
                return this.HandleFingerDown();

            case InputEvent.EventType.FingerMove:
                return this.HandleFingerMove();

            case InputEvent.EventType.FingerUp:
                return this.HandleFingerUp();
        }

        return false;
    }

    /// <summary>
    /// Called by the parent's SetNextInputBehaviour once this behaviour becomes its child.
    /// </summary>
    protected virtual void OnInitialize()
    {
    }

    public virtual void OnDestroy()
    {
        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.OnDestroy();
        }
    }

    /// <summary>
    /// Destroys the old child before initializing the new one; passing null just removes the child.
    /// </summary>
    protected void SetNextInputBehaviour(InputBehaviour nextInputBehaviour)
    {
        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.OnDestroy();
        }

        NextInputBehaviour = nextInputBehaviour;

        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.OnInitialize();
        }
    }

    public virtual void ShowUITooltip(ManagedTextureID texture, UITooltip uiTooltip)
    {
        if (NextInputBehaviour != null)
        {
            NextInputBehaviour.ShowUITooltip(texture, uiTooltip);
        }
    }
}
