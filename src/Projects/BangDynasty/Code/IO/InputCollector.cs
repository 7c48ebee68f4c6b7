using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Non-MonoBehavior. Receives input events and decides who should receive them.
/// </summary>
public abstract class InputCollector
{
    /// <summary>
    /// Process input events.
    /// </summary>
    /// <param name="events">These events are received either Layout or one of the other cycle events.</param>
    public abstract void Update( IEnumerable<Event> events );

    /// <summary>
    /// Returns whether a finger is down.
    /// </summary>
    /// <param name="finger">The finger.</param>
    /// <returns>True if finger is down, false otherwise.</returns>
    public bool FingerDown( FingerID finger )
    {
        // None is never tracked and never indexes the arrays.
        return ( finger != FingerID.None ) && m_fingersDown.Contains( finger );
    }

    /// <summary>
    /// Gets a finger position.
    /// </summary>
    /// <param name="finger">The finger.</param>
    /// <returns>Finger position.</returns>
    public Vector2 FingerPosition( FingerID finger )
    {
        return ( finger != FingerID.None ) ? m_fingerPositions[(int)finger] : new Vector2( 0.0f, 0.0f );
    }

    /// <summary>
    /// Gets a finger's previous position.
    /// </summary>
    /// <param name="finger">The finger.</param>
    /// <returns>Previous finger position.</returns>
    public Vector2 PreviousFingerPosition( FingerID finger )
    {
        return ( finger != FingerID.None ) ? m_previousFingerPositions[(int)finger] : new Vector2( 0.0f, 0.0f );
    }

    /// <summary>
    /// Adds an input handler to this collector, with the specified priority.
    /// </summary>
    /// <param name="handler">Input handler.</param>
    /// <param name="priority">Priority (a higher value means the handler will be called sooner).</param>
    public void AddHandler( InputHandler handler, int priority )
    {
        int i = 0;
        // Stops before the first handler whose priority is not higher, so a new handler goes ahead
        // of existing ones with equal priority. E.g. priorities [5,3] plus a new 3 gives
        // [5,3(new),3(old)].
        while ( ( i < m_handlers.Count ) && ( m_handlers[i].Priority > priority ) )
        {
            ++i;
        }
        m_handlers.Insert( i, new PriorityHandlerPair( handler, priority ) );
    }

    /// <summary>
    /// Removes an input handler from this collector.
    /// </summary>
    /// <param name="handler">Input handler.</param>
    public void RemoveHandler( InputHandler handler )
    {
        for ( int i = 0; i < m_handlers.Count; ++i )
        {
            if ( m_handlers[i].InputHandler == handler )
            {
                // Only the first match is removed. A handler added twice needs two removals.
                m_handlers.RemoveAt( i );
                break;
            }
        }
    }

    /// <summary>
    /// Resets the collector (e.g. to change levels)
    /// </summary>
    public void Reset()
    {
        // Only the down set is cleared. Positions and handlers are kept.
        m_fingersDown.Clear();
    }

    protected void FireEvent( InputEvent.EventType eventType )
    {
        // These shorter overloads use Finger0 and its last stored position, with a default
        // pressure of 1.0.
        FireEvent( eventType, m_fingerPositions[0], FingerID.Finger0, 1.0f );
    }

    protected void FireEvent( InputEvent.EventType eventType, float pressure )
    {
        FireEvent( eventType, m_fingerPositions[0], FingerID.Finger0, pressure );
    }

    protected void FireEvent( InputEvent.EventType eventType, Vector2 fingerPosition, FingerID finger )
    {
        FireEvent( eventType, fingerPosition, finger, 1.0f );
    }

    protected void FireEvent( InputEvent.EventType eventType, Vector2 fingerPosition, FingerID finger, float pressure )
    {
        if ( InputEvent.IsFingerEvent( eventType ) )
        {
            // All slots are snapshotted before one is overwritten. After any finger event, an
            // unmoved finger's previous position equals its current one.
            m_fingerPositions.CopyTo( m_previousFingerPositions, 0 );
            // Both arrays have two slots, so the finger must cast to 0 or 1.
            m_fingerPositions[(int)finger] = fingerPosition;
        }

        // The guards keep the down list free of duplicates, so one FingerUp always clears a
        // finger.
        if ( eventType == InputEvent.EventType.FingerDown && !m_fingersDown.Contains( finger ) )
        {
            m_fingersDown.Add( finger );
        }
        else if ( ( eventType == InputEvent.EventType.FingerUp ) && m_fingersDown.Contains( finger ) )
        {
            m_fingersDown.Remove( finger );
        }

        InputEvent inputevent = new InputEvent( eventType, fingerPosition, pressure );
        // Handlers run in priority order. The first one that returns true consumes the event, and
        // no later handler sees it.
        foreach ( PriorityHandlerPair pair in m_handlers )
        {
            if ( pair.InputHandler( inputevent, finger ) )
            {
                break;
            }
        }
    }

    private readonly List<FingerID> m_fingersDown = new List<FingerID>();
    private readonly Vector2[] m_fingerPositions = new Vector2[2];
    private readonly Vector2[] m_previousFingerPositions = new Vector2[2];
    private readonly List<PriorityHandlerPair> m_handlers = new List<PriorityHandlerPair>();

    private struct PriorityHandlerPair
    {
        public readonly InputHandler InputHandler;
        public readonly int Priority;

        public PriorityHandlerPair( InputHandler handler, int priority )
        {
            InputHandler = handler;
            Priority = priority;
        }
    }
}
