/*
 * Serializable weapon settings: whether it can be equipped, ammunition usage, attack type and
 * damage.
 */
using System;

[Serializable]
public class WeaponStats
{
    public bool canEquip;
    public float ammUsage;
    public Platformer.AttackType name = Platformer.AttackType.None;
    public float damage = 10;
}
