/*
 * Drives the player's two attacks: a held ranged attack that aims the weapon and fires from a
 * bullet controller, and a melee strike that a coroutine applies to nearby colliders. The weapon
 * object is built from a prefab chosen by the saved weapon ID in InitBullets, which Start,
 * EquipWeaponObject and the null-reference path of ArrowAttack all call. StartAttack and
 * ArrowAttackStop work as a pair that toggles isAttacking and bone rotation following. The
 * ammunition callbacks send the ammo amount to the attack joystick and set the renderer's attack
 * speed, which is zero while the ammunition is empty.
 */
using Platformer.Attack;
using Platformer.Enemy;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Player
{
    public class PlayerAttackSystem : MonoBehaviour, IAttackHandler,IAmmunitionEvents
    {

        /// <summary>
        /// Parent of the spawned weapon. While attacking, its bone rotation following is off and
        /// its local Z rotation is set from the aim angle. ArrowAttackStop turns following back on.
        /// </summary>
        [SerializeField]
        private BoneFollowerUpdatable weaponTransform = null;
        /// <summary>
        /// GetWeaponAcces searches these by weaponType in order. The first match wins.
        /// </summary>
        [SerializeField]
        private PlayerWeaponAccess[] weaponPrefabs = null;
        [SerializeField]
        private Transform meleeAttackCenter = null;
        [SerializeField]
        private LayerMask meleeAttackTargets = 0;
        [SerializeField]
        private float meleeAttackDamage = 0;
        /// <summary>
        /// Null until InitBullets runs. Start only initializes it when nothing set it first, for
        /// example an earlier EquipWeaponObject call.
        /// </summary>
        private Platformer.Attack.BulletsParticleControll bulletControll = null;
        private bool isAttacking = false;
        /// <summary>
        /// Set when a melee coroutine starts and cleared 0.1 s after it finishes. TryMeleeAttack
        /// refuses while it is set, so strikes never overlap.
        /// </summary>
        private bool isMeleeAttackNow;

        /// <summary>
        /// Fixed buffer for the overlap query, so at most 8 colliders count per strike. The
        /// coroutine reads it across yields, and isMeleeAttackNow keeps a new query from
        /// overwriting it meanwhile.
        /// </summary>
        private Collider2D[] targetsEnemyAttack = new Collider2D[8];
        private PlayerController playerController;

        public bool IsAttacking => isAttacking;

        private void Start()
        {
            if (bulletControll == null)
            {
                InitBullets();
            }

            // The player's Awake sets the static before this Start runs.
            playerController = PlayerController.CurrentPlayer;
        }

        public void StartAttack()
        {
            if (playerController.IsStunned)
                return;

            isAttacking = true;
            weaponTransform.followBoneRotation = false; // For melee attack
            playerController.playerRenderer.SetArrowAttack(true);
            playerController.playerSounds.StopPlayerSound(PlayerSounds.SoundPriority.Idle);
        }

        /// <summary>
        /// Called for each aim update. The renderer gets 90 + angle and the weapon gets a Z
        /// rotation of -angle. For example, angle 30 gives the renderer 120 and the weapon -30.
        /// Returns true on every path.
        /// </summary>
        public bool ArrowAttack(float angle, float xDirection,bool shoot)
        {
            try
            {
                if (playerController.IsStunned)
                    return true;

                if (!isAttacking)
                {
                    StartAttack();
                }

                // Only on the ground: input past 0.8 against the current facing turns the player.
                // Weaker input, or aiming in the air, keeps the facing.
                if (playerController.IsGrounded)
                {
                    if (xDirection < -0.8f && playerController.IsRightFace ||
                        xDirection > 0.8f && !playerController.IsRightFace)
                        playerController.FlipFaceRotation();
                }

                playerController.playerRenderer.SetArrowAttack(90 + angle, true);
                weaponTransform.transform.localEulerAngles = Vector3.forward * -angle;

                if (shoot)
                {
                    bulletControll.ActivateAmmunition();
                }
            }
            catch (NullReferenceException e)
            {
                // A null reference anywhere in the block leads to weapon initialization and a
                // warning. The shot for this call is not repeated.
                InitBullets();
                Debug.LogWarning("Catch return: Not initialize bullets. Callerd InitBullets()\n" + e);
            }

            return true;
        }

        /// <summary>
        /// Reverses StartAttack, then deactivates the controller and reloads its ammunition.
        /// </summary>
        public void ArrowAttackStop()
        {
            playerController.playerRenderer.SetArrowAttack(false);
            weaponTransform.followBoneRotation = true;
            isAttacking = false;

            try
            {
                bulletControll.Deactivate();
                bulletControll.GetAmmunition().ReloadAmmunition();
            }
            catch
            {
            }
        }

        public void TryMeleeAttack()
        {
            // Blocked while a strike is running or the player has no control.
            if (isMeleeAttackNow || playerController.PlayerHasNoControl())
                return;

            // Radius 1.5 around meleeAttackCenter. The count is capped at the buffer size of 8.
            int count = Physics2D.OverlapCircleNonAlloc(meleeAttackCenter.position, 1.5f, targetsEnemyAttack, meleeAttackTargets);

            if (count > 0)
            {
                isMeleeAttackNow = true;
                StartCoroutine(MeleeAttack(count));
            }
        }

        /// <summary>
        /// Descriptor passed with melee damage: melee type, a 2 s effect duration, no damage over
        /// time, no effect objects, and the target plays its die animation.
        /// </summary>
        public struct MeleeAttackComponent : IUniqueAttack
        {

            public float DOTValue => 0;
            public float DOTDelay => 0;
            public AttackType AttackType => AttackType.Melee;
            public float DurationEffect => 2f;
            public Color ColorAmmunition => Color.white;
            public float AnimationSpeed => 0f;

            public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
            {
                return false;
            }

            public Color GetColorEntity()
            {
                return Color.clear;
            }

            public GameObject GetDieEffect(Transform spawnPosition)
            {
                return null;
            }

            public GameObject GetEffectOnAttack(Transform spawnPosition)
            {
                return null;
            }

            public bool IsEnabledPerAttack()
            {
                return false;
            }

            public bool IsPlayDieAnimation()
            {
                return true;
            }
        }

        /// <summary>
        /// Walks the buffered colliders in order, and GetUniqueID makes sure an entity with several
        /// colliders is hit once. The first valid target stops the ranged attack, stuns the player
        /// for 0.65 s, plays the strike and waits 0.4 s before that hit lands. Later targets are
        /// hit without waiting. If no collider qualifies, only the final 0.1 s delay runs.
        /// </summary>
        private IEnumerator MeleeAttack(int count)
        {
            bool isNeedPlayAnimation = true;
            List<int> uniqueInstanceID = new List<int>();
            // Captured before the wait, so knockback uses the facing at the start of the strike.
            float direction = playerController.GetPlayerFaceDirection();
            MeleeAttackComponent attackComponent = new MeleeAttackComponent();

            for (int i = 0; i < count; i++)
            {
                ITakeDamageHandler targetStats = targetsEnemyAttack[i].GetComponent<ITakeDamageHandler>();

                if (targetStats != null)
                {
                    if (!targetStats.IsDied && targetStats.IsCanTakeMeleeDamage)
                    {
                        int instanceID = targetStats.GetUniqueID();

                        if (!uniqueInstanceID.Contains(instanceID))
                        {
                            uniqueInstanceID.Add(instanceID);

                            if (isNeedPlayAnimation)
                            {
                                ArrowAttackStop();
                                isNeedPlayAnimation = false;
                                playerController.SetStunned(0.65f);
                                playerController.playerRenderer.MeleeAttack();
                                PlatformerUI.Instance.attackJoystick.RefreshMinimalAttackTime();
                                playerController.playerSounds.PlayMeleeAttack();

                                yield return new WaitForSeconds(0.40f);
                            }

                            // Checked again because the target may have died during the 0.4 s
                            // wait.
                            if (targetStats.IsDied)
                                continue;

                            // Stunnable targets get a 1 s stun and supply their own rigidbody.
                            // Other targets fall back to a Rigidbody2D on the collider's object.
                            IStunningHandller targetStunning = targetsEnemyAttack[i].GetComponent<IStunningHandller>();
                            Rigidbody2D targetRigidbody = null;

                            if (targetStunning != null)
                            {
                                targetStunning.ShowStunnedEffect();
                                targetStunning.SetStunned(1f);
                                targetRigidbody = targetStunning.rigidbody2D;
                            }
                            else
                            {
                                targetRigidbody = targetsEnemyAttack[i].GetComponent<Rigidbody2D>();
                            }

                            if (!(targetRigidbody is null))
                            {
                                // Impulse is scaled by mass, so each target gets the same change
                                // in velocity. For example, direction 1 and a roll of 14 give 14
                                // units/s sideways and 6 units/s up.
                                Vector2 force = new Vector2(direction * UnityEngine.Random.Range(13f, 16f), 6f) * targetRigidbody.mass;
                                targetRigidbody.AddForce(force, ForceMode2D.Impulse);
                            }

                            targetStats.TakeDamage(meleeAttackDamage, attackComponent);
                        }
                    }

                }
            }

            yield return new WaitForSeconds(0.1f);
            isMeleeAttackNow = false;
        }


        /// <summary>
        /// Removes the first child of the weapon transform, where InitBullets places the weapon,
        /// then builds the current one. Destroy is deferred to the end of the frame, so both
        /// objects exist briefly.
        /// </summary>
        public void EquipWeaponObject()
        {
            if (bulletControll)
            {
                Destroy(weaponTransform.transform.GetChild(0).gameObject);
            }
            InitBullets();
        }

        /// <summary>
        /// Spawns the saved weapon, keeps its controller and initializes it with the saved damage.
        /// Passes this object to the ammunition as the receiver of its events, tints the joystick,
        /// and applies the weapon's attack speed.
        /// </summary>
        public void InitBullets()
        {
            Transform weaponInstance = Instantiate(GetWeaponAcces(SaveManager.GetCurrWeaponID()).gameObject).transform;
            // Passing false keeps local values, so the weapon sits at the weapon transform's
            // origin rather than at its world pose.
            weaponInstance.SetParent(weaponTransform.transform, false);
            weaponInstance.localPosition = Vector3.zero;

            PlayerWeaponAccess weaponAccess = weaponInstance.GetComponent<PlayerWeaponAccess>();

            bulletControll = weaponAccess.controller;
            var weaponStats = SaveManager.GetWeaponStats(SaveManager.GetCurrWeaponID());

            bulletControll.Init(weaponStats.damage).InitSoundSource();
            bulletControll.GetAmmunition().InitAmmunition(bulletControll, weaponStats.ammUsage, this);
            PlatformerUI.Instance.attackJoystick.SetAmmunitionColor(bulletControll.GetEffect().ColorAmmunition);
            // Applies the weapon's animation speed right away, the same as after a reload.
            OnReloadAmmunition();
        }
        protected PlayerWeaponAccess GetWeaponAcces(AttackType weapon)
        {
            for (int i = 0; i < weaponPrefabs.Length; i++)
            {
                if (weaponPrefabs[i].weaponType == weapon)
                    return weaponPrefabs[i];
            }

            return null;
        }

        public void OnChangeAmmunition(float amount)
        {
            PlatformerUI.Instance.attackJoystick.SetAmmunitionAmount(amount);
        }

        /// <summary>
        /// Attack speed stays zero until OnReloadAmmunition restores the weapon's own
        /// AnimationSpeed.
        /// </summary>
        public void OnAmmunitionEmpty()
        {
            PlayerController.CurrentPlayer.playerRenderer.SetAttackSpeed(0);
        }

        public void OnReloadAmmunition()
        {
            PlayerController.CurrentPlayer.playerRenderer.SetAttackSpeed(this.bulletControll.GetEffect().AnimationSpeed);
        }
    }
}
