/*
 * Pools bonus pickups under bonusesParent. It activates an inactive pickup of the requested type,
 * or clones a live one when every pickup of that type is in use. Types are matched by comparing
 * GetDistinctive with the FlyBonusType name. Crystal pickups are also kept as Rigidbody2Ds, which
 * FixedUpdate slides left while they are active. A separate double-fire counter calls
 * SpaceShipController.DoubleFireRate whenever it goes up.
 */
using System.Collections.Generic;

using Platformer;

using UnityEngine;

namespace SpaceFly.GameController
{
    public class BonusesSpawnController : MonoBehaviour
    {
        [SerializeField]
        private Transform bonusesParent;

        [SerializeField]
        private float crystalsMovementSpeed = 2f;

        private readonly List<IElementInPool> _bonuses = new List<IElementInPool>();
        private readonly List<Rigidbody2D> _crystals = new List<Rigidbody2D>();

        private int _doubleFireBonusesCount;

        private void Awake()
        {
            // The pool starts from the existing children, and children without IElementInPool are
            // skipped. A type with no starting child can never be spawned, because there is
            // nothing to clone.
            foreach (Transform child in bonusesParent)
            {
                AddToPool(child.GetComponent<IElementInPool>());
            }
        }

        private void FixedUpdate()
        {
            for (int i = 0; i < _crystals.Count; i++)
            {
                Rigidbody2D crystal = _crystals[i];
                if (crystal.gameObject.activeSelf)
                {
                    // At a speed of 2 and a fixedDeltaTime of 0.02, an active crystal moves 0.04
                    // units left each physics step.
                    crystal.MovePosition(crystal.position + Vector2.left * Time.fixedDeltaTime * crystalsMovementSpeed);
                }
            }
        }

        public void SpawnBonus(Vector2 position, Enums.FlyBonusType bonusType)
        {
            IElementInPool bonus = GetInactiveBonus(bonusType.ToString());
            if (bonus == null)
            {
                return;
            }

            if (bonusType == Enums.FlyBonusType.Crystals)
            {
                // Crystals get their side-movement parameter before Activate places them.
                bonus.SetSpecificParams(Enums.SpaceCrystalBehaviourType.SIDE_MOVEMENT);
            }
            bonus.Activate(position);
        }

        public void ActivateCrystalOrBonus50(Vector2 position)
        {
            // Half the time this spawns crystals. Otherwise it picks one of three bonuses with
            // equal chance, so each has about a 1/6 chance.
            if (Random.value < 0.5f)
            {
                SpawnBonus(position, Enums.FlyBonusType.Crystals);
            }
            else
            {
                Enums.FlyBonusType[] bonusTypes =
                {
                    Enums.FlyBonusType.FIRST_AID_KIT,
                    Enums.FlyBonusType.DOUBLE_FIRE,
                    Enums.FlyBonusType.SHIELD
                };
                SpawnBonus(position, bonusTypes[Random.Range(0, bonusTypes.Length)]);
            }
        }

        public int GetDoubleFireBonusCount()
        {
            return _doubleFireBonusesCount;
        }

        public void SetDoubleFireBonusesCount(int count)
        {
            // Only an increase calls DoubleFireRate, and only once per call however large the
            // step. A decrease just stores the new value.
            if (count > _doubleFireBonusesCount && SpaceShipController.Instance)
            {
                SpaceShipController.Instance.DoubleFireRate();
            }
            _doubleFireBonusesCount = count;
        }

        // all of that kind out: a clone of an active one, whose Awake has run
        private IElementInPool GetInactiveBonus(string distinctive)
        {
            // The first inactive match is returned at once. Otherwise sample ends up as the last
            // live match.
            IElementInPool sample = null;
            foreach (IElementInPool bonus in _bonuses)
            {
                if (bonus.GetDistinctive() != distinctive)
                {
                    continue;
                }
                if (!bonus.IsNowAlive())
                {
                    return bonus;
                }
                sample = bonus;
            }

            if (sample == null)
            {
                return null;
            }

            GameObject clone = Instantiate(sample.GetInstance(), bonusesParent);
            // The clone is deactivated straight away so it stays hidden until Activate. Adding it
            // to the pool lets later calls reuse it.
            clone.SetActive(false);
            IElementInPool cloneBonus = clone.GetComponent<IElementInPool>();
            AddToPool(cloneBonus);
            return cloneBonus;
        }

        private void AddToPool(IElementInPool bonus)
        {
            if (bonus == null)
            {
                return;
            }
            _bonuses.Add(bonus);
            if (bonus.GetDistinctive() == Enums.FlyBonusType.Crystals.ToString())
            {
                // Crystals are also tracked for the leftward movement in FixedUpdate.
                _crystals.Add(bonus.GetInstance().GetComponent<Rigidbody2D>());
            }
        }
    }
}
