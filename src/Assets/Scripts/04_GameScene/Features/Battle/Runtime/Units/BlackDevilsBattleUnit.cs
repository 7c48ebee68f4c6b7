/*
 * A matchlock unit that toggles between a firing mode and a non-firing mode, and allows ranged
 * attacks only in firing mode. Each frame, while out of firing mode with switch charge below 1, it
 * scans its atoms. Once no active atom holds a ranged weapon, it sets the charge to 1.
 */
using UnityEngine;

using Bugs;

/// <summary>
///  (Black Devils)BattleUnit
/// </summary>
public class BlackDevilsBattleUnit : MatchlockBattleUnit
{
	private bool m_matchlockMode = true;

	public BlackDevilsBattleUnit (
		int id, 
		BattleUnitDefinition definition,
		BattleField battleField,
		Side side,
		UnitCost buildCost
	) : base (id, definition, battleField, side, buildCost) {}

	#region
	//　射撃可能
	public override bool RangeAttackEnabled {
		get {
			return m_matchlockMode;
		}
	}
	//　モード切替
	public override void SwitchMode ()
	{
		m_matchlockMode = !m_matchlockMode;
		// Each switch restarts the charge from zero.
		m_switchModeCharge = 0f;
		m_switchModeRechargeSpeed = ( m_matchlockMode ) ? 0.15f : 0f ;
	}
	#endregion

	public override void FrameStepUpdate(){
		base.FrameStepUpdate ();

		if( m_matchlockMode == false && m_switchModeCharge < 1f){
			bool flg = true;
			//　銃が１本でも残ってたら継続
			for( int i = 0 ; i < this.AtomCount ; ++i ){
				Atom atom = this.Atoms[i];
				if( atom.HealthState == AtomHealthState.Active 
					&& atom.IsRangeWeaponEquipped == true 
				) {
					// One active atom with a gun is enough to leave the charge untouched this
					// frame.
					flg = false;
					break;
				}
			}
			//　銃が全滅
			if( flg ){
				//　ブラックデビルズの即モード変更条件付与
				m_switchModeCharge = 1f;
			}
		}
	}
}
