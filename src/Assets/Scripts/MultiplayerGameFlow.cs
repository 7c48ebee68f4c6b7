/*
 * Runs a multiplayer match through one of three mode components on the same GameObject, picked by
 * the MultiplayerMode field. Awake puts all three into a table indexed by the enum value. Unity's
 * Start and Update, and the three read-only properties, then forward to the selected entry. The
 * field is read on every call, so changing it mid-match sends Update and the properties to the new
 * mode without running that mode's Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerGameFlow : MonoBehaviour
{
    public MultiplayerMode MultiplayerMode;
    
    /// <summary>
    /// One slot per enum value; any slot not assigned in Awake stays null.
    /// </summary>
    private readonly MultiplayerGameMode[] m_modes = new MultiplayerGameMode[Enum.GetValues(typeof (MultiplayerMode)).Length];

    
    void Awake()
    {
        MultiplayerGameMode1 mode1 = (MultiplayerGameMode1)gameObject.GetComponent(typeof(MultiplayerGameMode1)); 
        m_modes[(int)MultiplayerMode.SpawnFeaturingGeneralSustain] = mode1; 
        MultiplayerGameMode2 mode2 = (MultiplayerGameMode2)gameObject.GetComponent(typeof(MultiplayerGameMode2)); 
        m_modes[(int)MultiplayerMode.AdvancedDomination] = mode2; 
        MultiplayerGameMode3 mode3 = (MultiplayerGameMode3)gameObject.GetComponent(typeof(MultiplayerGameMode3)); 
        m_modes[(int)MultiplayerMode.PowerfulStart] = mode3; 
    }

    void Start()
    {
       m_modes[(int)MultiplayerMode].MultiplayerModeStart();
    }

    
    void Update()
    {
        m_modes[(int)MultiplayerMode].MultiplayerModeUpdate();
    }

   
    public float GeneralSustainTime
    {
        get { return m_modes[(int)MultiplayerMode].MultiplayerGeneralSustainTime; }
    }

    public List<UnitType> InitialUnitsInUnitsBar
    {
        get { return m_modes[(int)MultiplayerMode].MultiplayerInitialUnitsInUnitsBar(); }
    }

    public List<PowerType> InitialPowersInUnitsBar
    {
        get { return m_modes[(int)MultiplayerMode].MultiplayerInitialPowersInUnitsBar(); }
    }
}
