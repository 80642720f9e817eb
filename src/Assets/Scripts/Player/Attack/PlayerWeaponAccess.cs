/*
 * Plain component that pairs an AttackType with the bullet controller serving it.
 */
using Platformer.Attack;
using UnityEngine;

namespace Platformer.Player
{
    public class PlayerWeaponAccess : MonoBehaviour
    {
        public AttackType weaponType;

        public BulletsParticleControll controller;
    }
}
