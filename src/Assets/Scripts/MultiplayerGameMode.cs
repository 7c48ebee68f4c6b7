/*
 * Abstract contract each multiplayer mode implements for MultiplayerGameFlow to forward to; the
 * sustain time is -1 unless a mode overrides it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MultiplayerGameMode : MonoBehaviour
{
    public abstract void MultiplayerModeStart();
    public abstract void MultiplayerModeUpdate();

    public abstract List<UnitType> MultiplayerInitialUnitsInUnitsBar();
    public abstract List<PowerType> MultiplayerInitialPowersInUnitsBar();

    public virtual float MultiplayerGeneralSustainTime
    {
        get { return -1.0f; }
    }
}
