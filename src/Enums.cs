/*
 * Groups the enumerations shared by the space game inside one class, so each is named through it,
 * as in Enums.AsteroidSize.SMALL.
 */
using UnityEngine;

public class Enums
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so reordering or inserting changes any
    /// stored or serialized value.
    /// </summary>
    public enum AsteroidSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }

    public enum EnemyShipType
    {
        SPACE_SHIP,
        SHARK,
        BOMBER,
        SWIRLING
    }

    public enum FlyBonusType
    {
        FIRST_AID_KIT,
        DOUBLE_FIRE,
        SHIELD,
        Crystals
    }

    public enum RocketsAttackType
    {
        WAVE,
        LINEAR
    }

    public enum ShellType
    {
        SHELL,
        ARROW,
        BOMB,
        SHELL_T
    }

    public enum SpaceCrystalBehaviourType
    {
        SIDE_MOVEMENT,
        CENTER_MOVEMENT
    }

    public enum SpaceGameType
    {
        FLIGHT,
        SHOOTER
    }

    public enum UpgradeType
    {
        WEAPON,
        ROCKETS
    }
}
