/*
 * Subclasses UpgradesHUD, forwarding both constructor arguments unchanged and adding nothing else.
 */
using UnityUtils;

public class JapanMapHUD : UpgradesHUD
{
    public JapanMapHUD(UpgradesHUDAbstractInterface upgradesHUDInterface, float positionY) : base(upgradesHUDInterface, positionY) {
    }
}
