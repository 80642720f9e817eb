/*
 * Installs a filter on the object's StatsSystem that decides whether damage is allowed. Damage
 * passes only while canGetDamage is set and, when visibility dependence is on, only while the main
 * renderer is seen by a camera.
 */
using Platformer.Attack;
using UnityEngine;

namespace Platformer.Stats
{
    public class StatsDeactivator : MonoBehaviour
    {
        public bool isDependenceOnVisibility;
        public Renderer mainRendere;
        public bool canGetDamage = true;

        void Awake()
        {
            // Falls back to this object's Renderer only when visibility matters and none was
            // assigned.
            if (isDependenceOnVisibility && !mainRendere)
            {
                mainRendere = GetComponent<Renderer>();
            }

            GetComponent<StatsSystem>().IsPossibilityDamage = IsPossibilityDamage;
        }

        public bool IsPossibilityDamage(IUniqueAttack weaponEffect)
        {
            // weaponEffect is not consulted. For example, canGetDamage true with visibility
            // dependence on and the renderer off-screen returns false.
            bool results = canGetDamage;
            if (results && isDependenceOnVisibility)
            {
                results = mainRendere.isVisible;
            }

            return results;
        }
    }
}
