using Platformer.Attack;
using UnityEngine;

namespace Platformer.Player
{
    /// <summary>
    /// The root of a player's weapon prefab: which weapon it is and the bullets it shoots.
    /// PlayerAttackSystem keeps one prefab per weapon, finds the equipped one by weaponType and mounts it in the dog's hand.
    /// </summary>
    public class PlayerWeaponAccess : MonoBehaviour
    {
        public AttackType weaponType;

        public BulletsParticleControll controller;
    }
}
