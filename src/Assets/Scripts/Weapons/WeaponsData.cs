using UnityEngine;
using System;

/// <summary>
/// Lets Unity and .NET serializers store these public fields.
/// </summary>
[Serializable]
public class WeaponsData
{
    public int fileVersion = 0;

    public Platformer.AttackType currEquipWeapon;
    
    /// <summary>
    /// Null after construction with new until assigned.
    /// </summary>
    public WeaponStats[] playerWeapons;
}
