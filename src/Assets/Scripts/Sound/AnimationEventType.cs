// What happens at a moment of an atom's animation: gameplay events (a projectile leaves, a blow lands)
// and sound events (footsteps, vocals, weapon impacts) that the DynamicAudioSystem plays.
public enum AnimationEventType
{
    None,

    // Gameplay events (AtomAnimation.Events)
    FireArrow,
    FireGun,
    GunMisfire,
    CannonFire,
    ThrowShuriken,
    ThrowTorch,
    Clash,
    Deflect,
    ArmorHit,
    KillHit,
    ArrowHit,
    GunHit,
    Dust,

    // Sound events (AtomAnimation.SoundEvents)
    FireProjectile,
    ProjectileImpact,
    Footstep,
    Bodyfall,
    HorseFootstep,
    HorseBodyFall,
    AnimHorseDeath,
    AnimHorseSnort,
    AnimHumanCheerVocal,
    AnimHumanDeathVocal,
    AnimHumanExertionVocal,
    AnimHumanHandGrab,
    AnimHumanInjuredVocal,
    AnimSmokeBomb,
    AnimTaikoDrumOne,
    AnimTaikoDrumTwo,
    AnimTaikoDrumRimShot,
    AnimWeaponArrowBowPullBack,
    AnimWeaponGunMisfire,
    AnimWeaponKatanaImpactArmor,
    AnimWeaponKatanaImpactFlesh,
    AnimWeaponKatanaImpactSword,
    AnimWeaponKatanaImpactWoodWeapon,
    AnimWeaponKatanaSwoosh,
    AnimWeaponSpearHitFlesh,
    AnimWeaponSpearHitSword
}
