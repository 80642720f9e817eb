// The platformer's player prefab, as LevelPlayerInitiate instantiates it: the dog's body and feet, its look (a Spine
// skeleton posed by an Animator), its sounds, stats, melee reach and the weapon mount with one prefab per weapon.
using System;
using System.Collections.Generic;
using Platformer;
using Platformer.Attack;
using Platformer.Player;
using UnityEngine;

namespace GamePlayer
{
    public static partial class PlatformerLevels
    {
        /// <summary>
        /// Builds the player as a prefab object in this order: physics and colliders, the look with
        /// the weapon mount, then PlayerController, then the scripts it reaches with GetComponent.
        /// Each Set call returns the component it was called on, which is what lets a chain end in
        /// a plain field assignment, as with destroyOnDie below.
        /// </summary>
        static GameObject PlayerPrefab()
        {
            GameObject player = EngineHost.Prefab("Player");
            player.tag = "Player";
            player.layer = EntityLayer;
            player.AddComponent<DontDestroyThis>();
            // Gravity scale 3 triples the pull on the 1.5 mass body, and frozen rotation keeps the
            // dog upright when collisions push it off centre.
            var body = player.AddComponent<Rigidbody2D>();
            body.mass = 1.5f;
            body.gravityScale = 3f;
            body.freezeRotation = true;
            player.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 2f);
            // The head circle of radius 0.5 sits 0.5 above the centre, so its top at y 1 lines up
            // with the top of the 1.2 by 2 box.
            var head = player.AddComponent<CircleCollider2D>();
            head.radius = 0.5f;
            head.offset = new Vector2(0f, 0.5f);
            // The feet trigger at y -1 with radius 0.3 spans -1.3 to -0.7, so it reaches 0.3 below
            // the box's bottom edge and overlaps the ground the box stands on;
            // GroundCollisionEntity gets it below.
            var feet = Build.Object("Feet", player.transform, 0f, -1f).AddComponent<CircleCollider2D>();
            feet.isTrigger = true;
            feet.radius = 0.3f;

            GameObject look = Build.Object("Body", player.transform);
            var renderer = look.AddComponent<PlayerRenderer>().Set("jatFire", Particle("JetFire", look.transform, true));
            // The mount is a child of the Body object at 0.6 right and 0.2 up, so it moves with
            // the look; PlayerAttackSystem gets it as its weapon transform.
            var mount = Build.Object("WeaponMount", look.transform, 0.6f, 0.2f).AddComponent<BoneFollowerUpdatable>();
            // Built inactive, the stunned effect stays hidden unless something activates it;
            // PlayerController is handed it below.
            GameObject stunned = Build.Object("StunnedEffect", player.transform, 0f, 1.4f);
            stunned.SetActive(false);

            var controller = player.AddComponent<PlayerController>().Set("maxMovementSpeed", 7f)
                .Set("jumpSmoke", Particle("JumpSmoke", player.transform, false)).Set("jumpLight", Particle("JumpLight", player.transform, false))
                .Set("stunnedEffect", stunned);
            controller.playerRenderer = renderer;
            // GroundCollisionEntity, StatsPlayer, PlayerAttackSystem and PlayerSounds are fetched
            // with GetComponent, not added, so they are expected to be on the player by this
            // point; this method adds none of them itself.
            player.GetComponent<GroundCollisionEntity>().Set("groundCollision", feet);
            player.GetComponent<StatsPlayer>().Set("effectDelay", 1.5f).destroyOnDie = false;
            // The melee target mask is 1 << 10, which is 1024, so only the EnemyEntity layer is
            // hit; the melee centre sits 1.2 in front of the player's origin.
            player.GetComponent<PlayerAttackSystem>().Set("weaponTransform", mount).Set("meleeAttackDamage", 30f)
                .Set("meleeAttackCenter", Build.Object("MeleeCenter", player.transform, 1.2f, 0f).transform)
                .Set("meleeAttackTargets", (LayerMask)(1 << EnemyLayer))
                .Set("weaponPrefabs", new[]
                {
                    Weapon(AttackType.MachineGun, typeof(WeaponMachinegunEffect), 0.15f, null),
                    Weapon(AttackType.Shotgun, typeof(WeaponShotgunEffect), 0.5f, "energy"),
                    Weapon(AttackType.Howitzer, typeof(WeaponHowitzerEffect), 0.6f, "fire"),
                    Weapon(AttackType.Flamethrower, typeof(WeaponBlasterEffect), 0.1f, "fire"),
                    Weapon(AttackType.LaserGun, typeof(WeaponLasergunEffect), 0.2f, "ice"),
                    Weapon(AttackType.Accelerator, typeof(WeaponAcceleratorEffect), 0.3f, ""),
                });
            player.GetComponent<PlayerSounds>().Set("startJumpSounds", Sounds("jump", 2)).Set("fallOnGroundSounds", Sounds("land", 2))
                .Set("breathingSound", Sound("breathing", 2f)).Set("takeDamageSounds", Sounds("dog_hurt", 3))
                .Set("dieSounds", Sounds("dog_die", 1)).Set("outOfGroundSounds", Sounds("dog_fall", 1))
                .Set("meleeAttackSounds", Sounds("dog_kick", 2)).Set("joyfulSounds", Sounds("dog_joy", 2))
                .Set("angrySounds", Sounds("dog_angry", 2)).Set("enemyDieSounds", Sounds("dog_remark", 2));
            return player;
        }

        /// <summary>
        /// Makes count numbered clips of 0.8 seconds each; Sounds("jump", 2) gives jump_0 and
        /// jump_1, each 35280 samples at 44100 Hz.
        /// </summary>
        static AudioClip[] Sounds(string name, int count)
        {
            var clips = new AudioClip[count];
            for (int i = 0; i < count; i++) clips[i] = Sound(name + "_" + i, 0.8f);
            return clips;
        }

        /// <summary>
        /// A weapon's prefab: its bullets (a looping particle system, one burst per duration, whose particles fly 15 units
        /// and hit), its ammunition and its effect on a hit, with the effect's hit and death prefabs named after the
        /// effect's kind (fire, ice, ...).
        /// </summary>
        static PlayerWeaponAccess Weapon(AttackType type, Type effect, float shotDuration, string effectKind)
        {
            // Each prefab is named by its weapon type, as in Weapon_Shotgun, so the six calls
            // above give six separate prefabs.
            GameObject weapon = EngineHost.Prefab("Weapon_" + type);
            weapon.transform.localEulerAngles = new Vector3(0f, 90f, 0f);   // the particles fly along the mount's x
            var bullets = weapon.AddComponent<ParticleSystem>();
            bullets.playOnAwake = false;
            // Shot duration runs from 0.1 for the Flamethrower to 0.6 for the Howitzer; at speed
            // 25 for 0.6 seconds a bullet covers 15 units.
            bullets.duration = shotDuration;
            bullets.startSpeed = 25f;
            bullets.startLifetime = 0.6f;
            var hits = bullets.collision;   // the bullets stop at the ground and hit the enemies
            hits.enabled = hits.sendCollisionMessages = true;
            // The mask is 1024 | 256 = 1280, enemies on layer 10 and ground on layer 8; with
            // collision messages on, hits are reported to scripts on the objects involved.
            hits.collidesWith = (1 << EnemyLayer) | (1 << GroundLayer);
            var controller = weapon.AddComponent<BulletsParticleControll>()
                .Set("attackParticles", new List<ParticleSystem> { bullets }).Set("shootSounds", new[] { Sound(type + "_shot", 0.3f) });
            weapon.AddComponent<CalculateAmmunitionWeapon>().Set("emptyAmmunitionSount", Sound("no_ammo")).Set("reloadAmmunitionSount", Sound("reload"));
            // The effect is added by its Type and cast to MonoBehaviour so that Set can reach its
            // fields by name.
            var unique = (MonoBehaviour)weapon.AddComponent(effect);
            // A null kind sets no hit or death prefab, as for the machine gun; an empty kind uses
            // the plain field names attackPrefab and diePrefab, as for the Accelerator; any other
            // kind is prefixed, so fire gives fireAttackPrefab and fireDiePrefab.
            if (effectKind != null)
            {
                string attack = effectKind == "" ? "attackPrefab" : effectKind + "AttackPrefab";
                string die = effectKind == "" ? "diePrefab" : effectKind + "DiePrefab";
                // The hit and death prefabs last 2 seconds and are named after the weapon type,
                // such as Howitzer_Hit and Howitzer_Die.
                unique.Set(attack, ParticlePrefab(type + "_Hit", 2f)).Set(die, ParticlePrefab(type + "_Die", 2f));
            }
            // PlayerWeaponAccess is what the weapon array holds: it ties the weapon type to the
            // bullets controller built above.
            var access = weapon.AddComponent<PlayerWeaponAccess>();
            access.weaponType = type;
            access.controller = controller;
            return access;
        }
    }
}
