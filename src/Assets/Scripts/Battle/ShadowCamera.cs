/*
 * Limits one unit's shadow rendering to this camera by switching it on before culling and off
 * after rendering.
 */
using UnityEngine;
public class ShadowCamera : MonoBehaviour
{
	public BattleUnit BattleUnit;
	public void OnPreCull()
	{
		this.BattleUnit.ActivateShadowRendering(true);
	}
	public void OnPreRender()
	{
	}
	public void OnPostRender()
	{
		this.BattleUnit.ActivateShadowRendering(false);
	}
}
