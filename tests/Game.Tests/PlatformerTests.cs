/*
 * Drives the platformer's IcePlanet_Start level through EngineHost and the helpers statically
 * imported from Fixture, and checks how the player, HUD, camera, audio, loot, checkpoints and
 * scene changes respond. Every test starts the level through StartLevel, either directly or
 * through StartLevelWith. It then feeds input with Touch, Click, Lift or key presses, advances
 * time with Run or Frame, and reads the resulting state back. Saved data such as crystals, heals,
 * bombs, checkpoints and settings is written through SaveManager or PlayerPrefs before
 * Fixture.Restart, so the restarted level reads it when it begins. Small builders place
 * enemy-layer targets, eggs, walls, pickups and prefabs directly in the scene.
 */
using System.Linq;
using GamePlayer;
using Platformer;
using Platformer.Attack;
using Platformer.Initiate;
using Platformer.LevelLogic;
using Platformer.Player;
using Platformer.Stats;
using Platformer.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    /// <summary>The platformer levels, played on IcePlanet_Start: the shared level (ground from x -20 to 100, the start
    /// at (0, 1), checkpoints at x 30 and 60), the player, its HUD and camera.</summary>
    public class PlatformerTests
    {
        /// <summary>
        /// The scene name serves two purposes: it is the scene that StartLevel and Restart load,
        /// and it is the scene name the save checks expect back from SavedPoint.
        /// </summary>
        const string Level = "IcePlanet_Start";
        /// <summary>
        /// This is an expression-bodied property, so it re-reads the singleton on every access.
        /// After a scene change it reports the current instance, or null once the HUD is gone, as
        /// asserted at the map return.
        /// </summary>
        static PlatformerUI Hud => PlatformerUI.Instance;

        /// <summary>
        /// Presses at the stick's position shifted by (dx, dy) and lets the engine run for the
        /// given seconds. The finger is not released here; the callers release it afterwards with
        /// Lift.
        /// </summary>
        static void Touch(Vector2 stick, float dx, float dy, float seconds)
        {
            EngineHost.Touch(stick.x + dx, stick.y + dy);
            EngineHost.Run(seconds);
        }

        /// <summary>
        /// Resolves the object by its scene path and clicks it. A missing path would fail inside
        /// EngineHost, not in the assertion that follows.
        /// </summary>
        static void Click(string path) => EngineHost.Click(EngineHost.FindPath(path));

        /// <summary>
        /// GetFloat returns false when the mixer does not expose the parameter. Asserting on that
        /// return makes the test fail instead of reading an unset 0.
        /// </summary>
        static float MusicVolume()
        {
            Assert.True(Field<AudioMixer>(AudioPlatformer.Instance, "mainMixer").GetFloat("musicVolume", out float volume));
            return volume;
        }

        // ---- level start ----

        [Fact]
        public void TheLevelStartsWithItsCameraHudAndPlayerOnTheFirstSpawnPointAndItsMusic()
        {
            StartLevel(Level);
            Assert.Equal(new Vector3(0f, 1f, 0f), Player.transform.position);
            Assert.Equal(0, Player.statsPlayer.GetCurrSpawnID());
            Assert.True(Hud.playerHasControllButtons);
            // With no camera zone in play, the level's orthographic size is 7.
            Assert.Equal(7f, Camera.main.orthographicSize, 3);
            Assert.Equal(6.5f, Camera.main.transform.position.x, 2);   // looks ahead of the player
            Assert.Null(Object.FindObjectOfType<LevelCameraInitiate>());
            Assert.Null(GameObject.Find("CameraMin"));

            // Single throws if no source, or more than one source, holds the music clip, so this
            // line also checks that the music is not duplicated.
            AudioSource music = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "IcePlanet_music");
            Assert.True(music.isPlaying && music.loop);
            // With no music setting saved, the expected value is -80 + 80 × 0.6 = -32.
            Assert.Equal(-80f + 80f * 0.6f, MusicVolume(), 3);
        }

        [Fact]
        public void AContinuationStartsAtTheSavedCheckpointWithTheSavedMusicVolume()
        {
            StartLevel(Level);
            // Both the checkpoint and the music setting are written before the restart, so the new
            // start reads them back.
            SaveManager.SetSavedPointOnPlanet(Level, "IcePlanet", 2);
            SaveManager.SaveData();
            PlayerPrefs.SetFloat("settings_music_vol", 0.5f);
            PlayerPrefs.Save();

            Fixture.Restart(Level);
            // Two seconds let the start sequence place the player before positions are read.
            EngineHost.Run(2f);
            // Spawn point 2 is the checkpoint at x 60.
            Assert.Equal(new Vector3(60f, 1f, 0f), Player.transform.position);
            Assert.Equal(2, Player.statsPlayer.GetCurrSpawnID());
            Assert.False(GameObject.Find("SavePoint1").GetComponent<BoxCollider2D>().enabled, "a checkpoint passed is spent");
            // The saved 0.5 scales the 0.6: -80 + 80 × 0.3 = -56.
            Assert.Equal(-80f + 80f * 0.6f * 0.5f, MusicVolume(), 3);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void AfterAPauseTheMusicOrSoundsSwitchedOffInTheSettingsStayMuted(bool music, bool sounds)
        {
            StartLevel(Level);
            GameSettings.EnableMusic(music);
            GameSettings.EnableSounds(sounds);
            // The restart applies the stored settings from the level's start, which is the case a
            // pause then has to preserve.
            Fixture.Restart(Level);
            EngineHost.Run(2f);
            // Pausing and then resuming with Escape is the step that must not bring a muted
            // channel back; each step waits 1.1 s for its transition.
            Click("PauseButton");
            EngineHost.Run(1.1f);
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Run(1.1f);
            Assert.False(Hud.isGamePaused);
            Assert.True(Field<AudioMixer>(AudioPlatformer.Instance, "mainMixer").GetFloat("effectsVolume", out float effects));
            // An enabled effects channel sits at 0 dB and a muted one at -80.
            Assert.Equal(sounds ? 0f : -80f, effects);
            // The music level is only pinned when music is off.
            if (!music) Assert.Equal(-80f, MusicVolume());
        }

        [Fact]
        public void ARepeatedSoundPlaysAgainOnItsOwnSourceBesideTheObjectsOtherSound()
        {
            StartLevel(Level);
            var nest = new GameObject("Nest");
            // Each clip is created from a sample count at 44100 Hz, so hum lasts 1 s and spawn 0.5
            // s.
            AudioClip hum = AudioClip.Create("hum", 44100, 1, 44100, false), spawn = AudioClip.Create("spawn", 22050, 1, 44100, false);
            // Only the hum call passes the extra true argument.
            AudioPlatformer.Instance.PlaySoundRepeatAtPoint(hum, AudioPlatformer.AudioGroups.Effect, nest, true);
            // The same clip is played three times on the same object.
            for (int i = 0; i < 3; i++)
                AudioPlatformer.Instance.PlaySoundRepeatAtPoint(spawn, AudioPlatformer.AudioGroups.Effect, nest);
            // Exactly two sources, in the order hum then spawn: the three spawn repeats share one
            // source beside hum's.
            Assert.Equal(new[] { "hum", "spawn" }, nest.GetComponents<AudioSource>().Select(s => s.clip.name));
        }

        // ---- run and jump ----

        [Fact]
        public void TheMovementJoystickRunsThePlayerBothWaysAndStopsOnRelease()
        {
            StartLevel(Level);
            // Reach pushes the stick fully right and holds it for one second.
            Touch(MoveStick, Reach, 0f, 1f);
            // At 7 units a second from x 0, one second lands near 7; the lower bound leaves room
            // for starting up.
            Assert.InRange(Player.transform.position.x, 6f, 7.5f);   // 7 units a second
            Assert.True(Player.IsRightFace);
            // Reversing the stick flips the facing and sets the full leftward speed.
            Touch(MoveStick, -Reach, 0f, 0.5f);
            Assert.False(Player.IsRightFace);
            Assert.Equal(-7f, Player.rigidbody2D.velocity.x, 3);
            // Releasing the stick stops the horizontal motion within 0.1 s.
            Lift(0.1f);
            Assert.Equal(0f, Player.rigidbody2D.velocity.x);
        }

        [Fact]
        public void JumpThenDoubleJumpGoHigherAndThePlayerLands()
        {
            StartLevel(Level);
            // Jumps from the ground, samples the height every frame, and returns the highest y
            // reached after checking that the player has landed again.
            float Apex(bool twice)
            {
                Click("JumpButton");
                Assert.False(Player.IsGrounded);
                float top = 0f;
                // 150 frames give enough time to rise and come back down. The maximum is kept
                // rather than the last value.
                for (int frame = 0; frame < 150; frame++)
                {
                    // The second press comes on frame 12, while the player is still in the air.
                    if (twice && frame == 12) Click("JumpButton");
                    EngineHost.Frame();
                    top = Mathf.Max(top, Player.transform.position.y);
                }
                Assert.True(Player.IsGrounded);
                // Landing puts the player back at the ground height of 1.
                Assert.Equal(1f, Player.transform.position.y, 2);
                return top;
            }
            // The single jump runs first, so the double jump also starts from the ground.
            float single = Apex(false), twice = Apex(true);
            // An apex between 2.5 and 4 from a start of y 1 means a rise of 1.5 to 3 units.
            Assert.InRange(single, 2.5f, 4f);
            Assert.True(twice > single + 1f, $"double jump {twice} over single {single}");
        }

        // ---- gun, weapons ----

        static Transform Mount => Player.attackSystem.GetComponentInChildren<BoneFollowerUpdatable>().transform;
        /// <summary>
        /// The fill amount of this image is the share of ammunition left, and its color marks the
        /// equipped weapon.
        /// </summary>
        static Image Ammunition => Field<Image>(Hud.attackJoystick, "ammunitionImage");
        /// <summary>
        /// The firing animation speed, read from the player's animator. It reads 0 while the weapon
        /// cannot fire.
        /// </summary>
        static float AttackSpeed => Player.playerRenderer.GetComponent<Animator>().GetFloat("AttackSpeed");

        /// <summary>Something to shoot at, standing on the ground: an entity on the enemies' layer.</summary>
        static StatsSystem Target(float x, float health)
        {
            // The enemy layer and the Enemy tag make weapons and bombs treat the object as a foe.
            var go = new GameObject("Target") { layer = PlatformerLevels.EnemyLayer, tag = "Enemy" };
            go.transform.position = new Vector3(x, 1f, 0f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            go.AddComponent<Rigidbody2D>();
            var stats = go.AddComponent<StatsSystem>();
            // With destroyOnDie off the object survives its death, so its state can still be read.
            stats.destroyOnDie = false;
            stats.SetMaxHealth(health);
            return stats;
        }

        [Fact]
        public void TheAttackJoystickAimsAndFiresUntilTheAmmunitionRunsOutThenItReloads()
        {
            StartLevel(Level);
            Assert.Equal((Color)new Color32(0xed, 0xb7, 0x19, 0xff), Ammunition.color);   // the machine gun's
            // Reach upward aims the gun and starts firing; the stick is held for one second.
            Touch(AttackStick, 0f, Reach, 1f);
            Assert.Equal(25f, Mount.localEulerAngles.z, 2);   // aimed up by the half angle
            ParticleSystem bullets = Mount.GetComponentInChildren<ParticleSystem>();
            Assert.True(bullets.isPlaying);
            // After one second of fire, part of the magazine is spent but not all of it.
            Assert.InRange(Ammunition.fillAmount, 0.5f, 0.8f);
            // Another 2.5 s of holding empties the magazine.
            EngineHost.Run(2.5f);
            Assert.Equal(0f, Ammunition.fillAmount);
            Assert.False(bullets.isPlaying);
            Assert.Equal(0f, AttackSpeed);
            // The stick is released. At 0.45 s the reload's half-second wait has not yet passed.
            Lift(0.45f);
            Assert.Equal(0f, Ammunition.fillAmount);   // the reload waits half a second
            // At 1.05 s after release the reload is done: full fill and an attack speed of 2.
            EngineHost.Run(0.6f);
            Assert.Equal(1f, Ammunition.fillAmount);
            Assert.Equal(2f, AttackSpeed);
        }

        [Fact]
        public void TheAcceleratorHeatedOverTheTopCoolsBackAndFiresAgain()
        {
            StartLevel(Level);
            // The weapon is unlocked before it is equipped.
            SaveManager.UnlockWeapon(AttackType.Accelerator);
            SaveManager.EquipWeapon(AttackType.Accelerator);
            Touch(AttackStick, 0f, Reach, 1f);
            // An attack speed of 0 after one second of firing means it has overheated.
            Assert.Equal(0f, AttackSpeed);   // its shots heat it up
            Lift(1f);
            // One second released cools it back to full and restores a speed of 1.
            Assert.Equal(1f, Ammunition.fillAmount, 3);
            Assert.Equal(1f, AttackSpeed);
        }

        [Fact]
        public void AWeaponIsEquippedFromTheListOrPickedUp()
        {
            StartLevel(Level);
            SaveManager.UnlockWeapon(AttackType.LaserGun);
            // Clicking the equipped weapon's entry opens the list of unlocked weapons.
            Click("Weapon_MachineGun");   // the list opens
            EngineHost.Run(1f);
            Assert.True(GameObject.Find("Weapon_LaserGun") != null);
            Click("Weapon_LaserGun");
            EngineHost.Run(1f);
            Assert.Equal(AttackType.LaserGun, SaveManager.GetCurrWeaponID());
            // Single shows the mount holds one child: the laser clone replaced the machine gun.
            Assert.Equal("Weapon_LaserGun(Clone)", Mount.Cast<Transform>().Single().name);
            Assert.Equal((Color)new Color32(0x22, 0xd1, 0xff, 0xff), Ammunition.color);
            Assert.Null(GameObject.Find("Weapon_MachineGun"));   // the list closed on the one equipped

            // A weapon pickup on a trigger collider at x 3, in the running player's path.
            var pickUp = new GameObject("ShotgunPickUp");
            pickUp.transform.position = new Vector3(3f, 1f, 0f);
            pickUp.AddComponent<BoxCollider2D>().isTrigger = true;
            var package = pickUp.AddComponent<DropPackage>();
            package.dropType = LootController.DropType.Weapon;
            package.value = (int)AttackType.Shotgun;
            package.generalObject = new GameObject("Look").transform;
            // Half a second at 7 units a second carries the player from 0 past x 3.
            Touch(MoveStick, Reach, 0f, 0.5f);
            Lift(0.1f);
            // Collecting it deactivates the package, unlocks the shotgun and equips it at once.
            Assert.False(pickUp.activeSelf);
            Assert.True(SaveManager.IsUnlockWeapon(AttackType.Shotgun));
            Assert.Equal(AttackType.Shotgun, SaveManager.GetCurrWeaponID());
            Assert.Equal("Weapon_Shotgun(Clone)", Mount.Cast<Transform>().Single().name);
        }

        // ---- health ----

        static StatsPlayer Stats => Player.statsPlayer;

        [Fact]
        public void DamageLowersTheBarBelowAThirdTheCriticalFrameBeatsAndAHealBringsItBackOverTime()
        {
            // Restarts with one heal saved, so the heal slot has something to use.
            StartLevelWith(heals: 1);
            // 70 % damage leaves 30 of the 100 health.
            Stats.TakeDamagePercent(0.7f);
            EngineHost.Run(0.5f);
            Assert.Equal(0.3f, Hud.healthBarPlatformer.healthBarImage.fillAmount, 3);
            Assert.Equal("30%", Field<Text>(Hud.healthBarPlatformer, "textAmount").text);
            // Below a third of health, the critical frame fades in; the test only checks its alpha
            // is above 0.1.
            Image critical = Field<Image>(Hud.screanSmoothUI, "criticalFrame");
            Assert.True(critical.color.a > 0.1f, "the critical frame is on");

            Click("HealSlot");   // heals 50 %: 5 % each half second
            // After 1.1 s two ticks have landed: 30 + 5 + 5 = 40.
            EngineHost.Run(1.1f);
            Assert.Equal(40f, Stats.CurrentHealth, 3);
            // At 5.1 s all ten ticks have landed: 30 + 50 = 80, and the heal is finished.
            EngineHost.Run(4f);
            Assert.Equal(80f, Stats.CurrentHealth, 3);
            Assert.Equal(0.8f, Hud.healthBarPlatformer.healthBarImage.fillAmount, 3);
            // Once health is over a third, the frame fades back out.
            EngineHost.Run(1f);
            Assert.True(critical.color.a < 0.05f, "the critical frame is off");
        }

        [Fact]
        public void ACriticalHitDoesDoubleDamageAndShowsAYellowNumber()
        {
            StartLevel(Level);
            // A fixed seed makes the run of critical rolls the same on every test run.
            Random.InitState(7);
            StatsSystem.DamageEventHandler hit = null;
            // The handler keeps the most recent damage event.
            Stats.OnTakeDamage += h => hit = h;
            // Damage is repeated until a critical hit, up to 100 tries. Restoring health first
            // keeps the player from dying in between.
            for (int i = 0; i < 100 && (hit == null || !hit.isCriticalDamage); i++)
            {
                Stats.RestoreHealth();
                Stats.TakeDamage(10f);
            }
            Assert.True(hit.isCriticalDamage);
            // 10 damage doubled gives about 20; the range absorbs any variation in the roll.
            Assert.InRange(hit.damageTaken, 19f, 21f);
            // Picks the last active popup text under the health bar, which is the number for the
            // latest hit.
            Text number = Hud.healthBarPlatformer.GetComponentsInChildren<Text>().Last(t => t.GetComponent<StatsPopupElement>() && t.gameObject.activeSelf);
            // The format rounds to a whole number, so a 20 hit reads "- 20".
            Assert.Equal($"- {hit.damageTaken:0}", number.text);
            Assert.Equal(Color.yellow, number.color);
        }

        [Fact]
        public void ThePlayerDiesAndRespawnsOnItsSpawnPointWithFullHealth()
        {
            StartLevel(Level);
            // Movement is still held when death comes, so the test shows that death removes the
            // controls anyway.
            Touch(MoveStick, Reach, 0f, 1f);
            Stats.TakeDamagePercent(1f);
            EngineHost.Frame();
            Assert.True(Stats.IsDied);
            Assert.False(Hud.playerHasControllButtons);
            Assert.True(Player.playerRenderer.GetComponent<Animator>().GetBool("IsDie"));
            // The stick is released and 1.5 s pass, covering the respawn.
            Lift(1.5f);
            Assert.False(Stats.IsDied);
            Assert.Equal(100f, Stats.CurrentHealth);
            // The player returns to spawn point 0, the level start.
            Assert.Equal(new Vector3(0f, 1f, 0f), Player.transform.position);
            EngineHost.Run(1f);
            // The controls come back one second after the respawn.
            Assert.True(Hud.playerHasControllButtons);
        }

        [Fact]
        public void FallingOutOfTheLevelKillsThePlayerAndItRespawns()
        {
            StartLevel(Level);
            // Running left at 7 units a second passes the ground's end at x -20 in under 3 s, and
            // the player falls off.
            Touch(MoveStick, -Reach, 0f, 5f);
            Assert.True(Stats.IsDied);
            // The follow camera is switched off while the player is dead.
            Assert.False(Camera.main.GetComponent<CameraPlatformer>().enabled);
            Lift(0f);
            // Stepping frame by frame, for at most 120 frames, stops as soon as the player is
            // alive again.
            for (int frame = 0; frame < 120 && Stats.IsDied; frame++) EngineHost.Frame();
            Assert.False(Stats.IsDied);
            Assert.InRange(Player.transform.position.x, -0.2f, 0f);   // put back on the start (moving on as it fell: no friction here)
            Assert.True(Camera.main.GetComponent<CameraPlatformer>().enabled);
        }

        [Fact]
        public void HealthSetBelowZeroKillsTheEntity()
        {
            StartLevel(Level);
            StatsSystem target = Target(5f, 50f);
            // A negative health value clamps to 0 and still counts as a death.
            target.SetCurrentHealth(-10f);
            Assert.Equal(0f, target.CurrentHealth);
            Assert.True(target.IsDied);
        }

        // ---- checkpoints ----

        static void WalkTo(float x)
        {
            // Holds the stick fully right until the player reaches x, the save message opens, or
            // 900 frames pass, whichever comes first.
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            for (int frame = 0; frame < 900 && Player.transform.position.x < x && !Hud.isSaveMessageOpen; frame++) EngineHost.Frame();
            // Releasing the stick with 0.1 s of run time lets the player stop.
            Lift(0.1f);
        }

        /// <summary>
        /// The crystal slot from the loot panel. Its amount is the crystal count that the HUD
        /// shows.
        /// </summary>
        static LootInPanelConsumable Crystals => Hud.lootController.GetDropByType(LootController.DropType.Crystal).lootInPanel;

        /// <summary>
        /// Reads the checkpoint saved under the "IcePlanet" key.
        /// </summary>
        static void SavedPoint(out string scene, out int point) => SaveManager.GetSavedPointOnPlanet("IcePlanet", out scene, out point);

        [Fact]
        public void ACheckpointIsRefusedWhenCrystalsAreShortAndNoAdCanBeShownOffline()
        {
            StartLevel(Level);
            // Walking to 40 crosses the checkpoint at x 30, and the walk stops early when its save
            // message opens.
            WalkTo(40f);
            Assert.True(Hud.isSaveMessageOpen);
            Assert.True(Hud.isGamePaused);
            // The save message freezes time as well as pausing the game.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("-30", GameObject.Find("Price").GetComponent<Text>().text);
            // The player holds 3 crystals against a price of 30, so the purchase is refused and
            // the button is disabled.
            Click("BuyForCrystals");
            Assert.Equal(3, Crystals.amount);
            Assert.False(GameObject.Find("BuyForCrystals").GetComponent<Button>().interactable);
            // The ad button is disabled after it is tried, with no ad shown.
            Click("BuyForAd");
            Assert.False(GameObject.Find("BuyForAd").GetComponent<Button>().interactable);
            Click("CloseButton");
            // 1.5 s after closing, the panel is gone and the game runs again.
            EngineHost.Run(1.5f);
            Assert.False(Hud.isGamePaused);
            Assert.Null(GameObject.Find("SavePointPanel"));
            SavedPoint(out string scene, out _);
            // A null scene means no checkpoint was saved.
            Assert.Null(scene);
        }

        [Fact]
        public void ACheckpointBoughtWithCrystalsIsWhereThePlayerRespawnsAndContinues()
        {
            StartLevel(Level);
            // 50 crystals are saved, and the restart makes the level load them.
            SaveManager.SetTotalCrystals(50);
            Fixture.Restart(Level);
            EngineHost.Run(2f);
            WalkTo(40f);
            // Buying leaves 50 − 30 = 20, both in the slot and in the saved total.
            Click("BuyForCrystals");
            EngineHost.Run(1.5f);
            Assert.Equal(20, Crystals.amount);
            Assert.False(Hud.isGamePaused);
            SavedPoint(out string scene, out int point);
            // Checkpoint 1 is the one at x 30.
            Assert.Equal((Level, 1), (scene, point));
            Assert.Equal(20, SaveManager.GetTotalCrystals());
            Assert.False(GameObject.Find("SavePoint1").GetComponent<BoxCollider2D>().enabled);

            // A death now respawns the player at the bought checkpoint rather than at the start.
            Stats.TakeDamagePercent(1f);
            EngineHost.Run(2f);
            Assert.Equal(new Vector3(30f, 1f, 0f), Player.transform.position);
            // A full restart also continues from x 30, with the 20 crystals kept.
            Fixture.Restart(Level);
            EngineHost.Run(2f);
            Assert.Equal(new Vector3(30f, 1f, 0f), Player.transform.position);
            Assert.Equal(20, Crystals.amount);
        }

        // ---- loot ----

        static LootInPanelConsumable Slot(LootController.DropType type) => Hud.lootController.GetDropByType(type).lootInPanel;

        /// <summary>A new start with these consumables saved.</summary>
        static void StartLevelWith(int heals = 0, int bombs = 0)
        {
            StartLevel(Level);
            // The counts are saved before the restart, so the new level's loot panel starts with
            // them.
            SaveManager.SetTotalHeals(heals);
            SaveManager.SetTotalBombshels(bombs);
            SaveManager.SaveData();
            Fixture.Restart(Level);
            EngineHost.Run(2f);
        }

        [Fact]
        public void ADropIsPickedUpIntoItsSlotAndItsObjectServesTheNextDrop()
        {
            StartLevel(Level);
            // Drops a crystal package at (3, 1), ahead of the player's start.
            Hud.lootController.DropItem(LootController.DropType.Crystal, new Vector3(3f, 1f, 0f), 2f);
            DropPackage drop = Object.FindObjectOfType<DropPackage>();
            Assert.Equal(new Vector3(3f, 1f, 0f), drop.transform.position);
            // Running 0.5 s passes over the drop and collects it.
            Touch(MoveStick, Reach, 0f, 0.5f);
            Lift(0.1f);
            Assert.False(drop.gameObject.activeSelf);
            // The 3 starting crystals plus the drop's amount, which the test allows to be 3 to 7.
            Assert.InRange(Crystals.amount, 3 + 3, 3 + 7);
            Assert.Equal(Crystals.amount.ToString(), Crystals.GetComponentInChildren<Text>().text);

            // A second drop reuses the collected package object: it is active again and remains
            // the only DropPackage.
            Hud.lootController.DropItem(LootController.DropType.Crystal, new Vector3(9f, 1f, 0f), 2f);
            Assert.True(drop.gameObject.activeSelf);
            Assert.Single(Object.FindObjectsOfType<DropPackage>());
        }

        [Fact]
        public void AHealIsUsedOncePerCooldownAndNotAtFullHealth()
        {
            StartLevelWith(heals: 3);
            // At full health a click spends nothing, so 3 heals remain.
            Click("HealSlot");
            Assert.Equal(3, Slot(LootController.DropType.Heal).amount);   // full health
            // 60 % damage leaves 40 health, so a heal can be used.
            Stats.TakeDamagePercent(0.6f);
            Click("HealSlot");
            // The second click lands within the cooldown and is ignored, leaving 2.
            Click("HealSlot");
            Assert.Equal(2, Slot(LootController.DropType.Heal).amount);   // the second within the cooldown
            // After 2.1 s the cooldown has passed and the next click spends one.
            EngineHost.Run(2.1f);
            Click("HealSlot");
            Assert.Equal(1, Slot(LootController.DropType.Heal).amount);
            // With one heal left, the slot shows no number.
            Assert.Equal(string.Empty, Slot(LootController.DropType.Heal).GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AHealPickedUpBelowHalfHealthIsUsedAtOnce()
        {
            StartLevel(Level);
            // 60 % damage leaves 40 of 100, below half.
            Stats.TakeDamagePercent(0.6f);
            Hud.lootController.DropItem(LootController.DropType.Heal, new Vector3(3f, 1f, 0f), 5f);
            Touch(MoveStick, Reach, 0f, 0.5f);
            // The player runs over the drop; one second released gives the heal time to start.
            Lift(1f);
            // The heal is used on pickup instead of being stored, so the slot stays at 0.
            Assert.Equal(0, Slot(LootController.DropType.Heal).amount);
            Assert.True(Stats.CurrentHealth > 40f, "healing");
        }

        /// <summary>A Clesh egg (an enemy that waits to hatch) on the ground: a target for the bombs.</summary>
        static Platformer.Enemy.CleshEgg Egg(float x)
        {
            var go = new GameObject("Egg") { layer = PlatformerLevels.EnemyLayer, tag = "Enemy" };
            go.transform.position = new Vector3(x, 1f, 0f);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 2f);
            var egg = go.AddComponent<Platformer.Enemy.CleshEgg>();
            // The animator and collider are assigned by hand, since the egg reads them from these
            // fields.
            egg.animator = go.AddComponent<Animator>();
            egg.entityCollider = box;
            return egg;
        }

        [Fact]
        public void NoBombIsSpentOnAnEnemyBehindAWall()
        {
            StartLevelWith(bombs: 2);
            // A 1 × 4 wall on the ground layer at x 4 spans y 0 to 4, between the player at 0 and
            // the egg at 8.
            var wall = new GameObject("Wall") { layer = PlatformerLevels.GroundLayer, tag = "Ground" };
            wall.transform.position = new Vector3(4f, 2f, 0f);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 4f);
            var egg = Egg(8f);
            // One frame lets physics register the new colliders before the slot looks for a
            // target.
            EngineHost.Frame();
            Click("BombSlot");
            // With the line of sight blocked, no bomb is spent and no rocket is launched.
            Assert.Equal(2, Slot(LootController.DropType.Bombshell).amount);
            Assert.DoesNotContain(Object.FindObjectsOfType<RocketMovement>(), r => r.IsNowAlive());
            Assert.False(egg.IsDied);
        }

        [Fact]
        public void ABombBackInThePoolIsThrownAgainFromThePlayerAndSeen()
        {
            StartLevel(Level);
            // Two bombs are saved, and the restart loads them into the bomb slot.
            SaveManager.SetTotalBombshels(2);
            SaveManager.SaveData();
            Fixture.Restart(Level);
            GameObject prefab = EngineHost.Prefab("Bomb");
            prefab.AddComponent<CircleCollider2D>().radius = 0.3f;
            var bomb = prefab.AddComponent<BombshellAttack>();
            // The attack mask holds only the enemy layer's bit.
            bomb.attackLayer = 1 << PlatformerLevels.EnemyLayer;
            bomb.radiusInjury = 2f;
            bomb.mainRenderer = prefab.AddComponent<SpriteRenderer>();
            bomb.explosionParticle = prefab.AddComponent<ParticleSystem>();
            Object.FindObjectOfType<LootBombshelAutoTarget>().bombPrefab = prefab;   // the slot throws this bomb, not the rocket
            // Two seconds let the restarted level finish starting.
            EngineHost.Run(2f);

            var first = Egg(6f);
            Click("BombSlot");
            // Until waits up to 2 s for the first bomb to kill the egg.
            Assert.True(Until(() => first.IsDied, 2f));
            // Three more seconds give the spent bomb time to go back into the pool.
            EngineHost.Run(3f);
            var second = Egg(8f);
            EngineHost.Frame();
            Click("BombSlot");
            // Exactly one live bomb means the pooled one was reused for the second throw.
            bomb = Object.FindObjectsOfType<BombshellAttack>().Single(b => b.IsNowAlive());
            Assert.True(bomb.mainRenderer.enabled);
            // The reused bomb is visible and starts near the player at x 0, not where it last
            // exploded.
            Assert.InRange(bomb.transform.position.x, -1f, 1f);
            Assert.True(Until(() => second.IsDied, 2f));
        }

        // ---- HUD ----

        static float TopPanelY => GameObject.Find("TopControls").transform.localPosition.y;

        [Fact]
        public void PauseHidesTheControlsAndStopsTimeUntilResumed()
        {
            StartLevel(Level);
            // The pause takes 1.1 s to settle before the menu and HUD are checked.
            Click("PauseButton");
            EngineHost.Run(1.1f);
            Assert.True(Hud.isGamePaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameObject.Find("PauseMenu").activeSelf);
            Assert.False(Hud.playerHasControllButtons);
            Assert.Equal(972f, TopPanelY);   // hidden above the screen
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Run(1.1f);
            Assert.False(Hud.isGamePaused);
            // Resuming restores normal time.
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(GameObject.Find("PauseMenu"));
            Assert.True(Hud.playerHasControllButtons);
            // The top panel returns to its on-screen height.
            Assert.Equal(270f, TopPanelY);
        }

        [Fact]
        public void TheGamePausesItselfAfterTwentySecondsUntouched()
        {
            StartLevel(Level);
            Touch(new Vector2(960f, 700f), 0f, 0f, 2f);   // a finger on the free area
            // After 18 s with no touch, the game is not yet paused.
            Lift(18f);
            Assert.False(Hud.isGamePaused);
            // At 21 s untouched, past twenty, the game has paused itself.
            EngineHost.Run(3f);
            Assert.True(Hud.isGamePaused);
        }

        [Fact]
        public void ASwipePromptWaitsForASwipeTheRightWay()
        {
            StartLevel(Level);
            int done = 0;
            // The first callback counts completed swipes; the second is empty.
            Hud.ShowSwipeArrow(SwipeController.SwipeDirection.Left, () => done++, () => { });
            EngineHost.Run(1f);
            Assert.True(GameObject.Find("SwipeHint").activeSelf);
            Assert.True(GameObject.Find("CancelButton").activeSelf);
            Assert.False(Hud.playerHasControllButtons);
            // Presses at (960, 600), drags by dx over 0.1 s, and releases.
            void Swipe(float dx)
            {
                EngineHost.Touch(960f, 600f);
                EngineHost.Frame();
                Touch(new Vector2(960f + dx, 600f), 0f, 0f, 0.1f);
                Lift(0.1f);
            }
            // A rightward swipe does not match the Left prompt, so nothing completes.
            Swipe(300f);
            Assert.Equal(0, done);
            // The leftward swipe completes the prompt and removes the hint.
            Swipe(-300f);
            Assert.Equal(1, done);
            Assert.Null(GameObject.Find("SwipeHint"));
        }

        [Fact]
        public void TheBossBarShowsTheBossHealthAndItsDamageNumbers()
        {
            StartLevel(Level);
            // A 400-health target stands in as the boss.
            StatsSystem boss = Target(10f, 400f);
            Hud.bossUIBar.ShowBossUIBar(Color.red, boss);
            EngineHost.Run(1f);
            Slider bar = GameObject.Find("BossBar").GetComponent<Slider>();
            Assert.InRange(bar.transform.position.y, 540f, 1050f);   // at the top of the screen
            // 25 % of 400 is 100, so the bar reads 0.75 and a "- 100" number appears.
            boss.TakeDamagePercent(0.25f);
            Assert.Equal(0.75f, bar.value, 3);
            Assert.Contains(Hud.bossUIBar.GetComponentsInChildren<Text>(), t => t.text == "- 100");
            Hud.bossUIBar.HideBossUIBar();
            // 1.1 s lets the bar hide before it is looked up.
            EngineHost.Run(1.1f);
            Assert.Null(GameObject.Find("BossBar"));
        }

        // ---- camera ----

        static CameraPlatformer Cam => Camera.main.GetComponent<CameraPlatformer>();

        [Fact]
        public void TheCameraFollowsThePlayerAndStopsAtTheLevelBounds()
        {
            StartLevel(Level);
            Touch(MoveStick, Reach, 0f, 1f);
            Lift(2f);
            // Once settled, the camera sits 6.5 units ahead of the player, checked to one decimal.
            Assert.Equal(Player.transform.position.x + 6.5f, Camera.main.transform.position.x, 1);
            // Three seconds left brings the player below x −10, near the ground's end at −20.
            Touch(MoveStick, -Reach, 0f, 3f);
            Lift(2f);
            Assert.True(Player.transform.position.x < -10f);
            // Half the view width is 7 × 1920 / 1080 ≈ 12.44, so the clamped center is at least
            // about −7.56; the test accepts up to −7.5.
            Assert.InRange(Camera.main.transform.position.x, -20f + 7f * 1920f / 1080f, -7.5f);   // the left bound, plus half a screen
        }

        [Fact]
        public void ACameraZoneResizesTheViewWhileThePlayerIsInIt()
        {
            StartLevel(Level);
            var zone = new GameObject("CameraZone");
            zone.transform.position = new Vector3(8f, 2f, 0f);
            zone.AddComponent<BoxCollider2D>().isTrigger = true;
            // A 4 × 6 box centered at (8, 2) covers x 6 to 10.
            zone.GetComponent<BoxCollider2D>().size = new Vector2(4f, 6f);
            var area = zone.AddComponent<PlayerCameraArea>();
            area.cameraSize = 9f;
            area.lookedOffset = 3f;
            // 1.2 s at 7 units a second stops the player near x 8.4, inside the zone.
            Touch(MoveStick, Reach, 0f, 1.2f);
            Lift(2f);
            Assert.Equal(9f, Camera.main.orthographicSize, 3);
            Assert.Equal(3f, Cam.LookedRange);
            // 0.6 s more reaches about x 12.6, past the zone, and the view returns to size 7 and
            // look-ahead 6.5.
            Touch(MoveStick, Reach, 0f, 0.6f);
            Lift(2f);
            Assert.Equal(7f, Camera.main.orthographicSize, 3);
            Assert.Equal(6.5f, Cam.LookedRange);
        }

        [Fact]
        public void AGuiOrBackgroundCameraSetUnhandledKeepsItsSizeAsTheViewResizes()
        {
            StartLevel(Level);
            Camera gui = new GameObject("GUICamera").AddComponent<Camera>(), back = new GameObject("BackgroundCamera").AddComponent<Camera>();
            gui.orthographicSize = back.orthographicSize = 5f;
            Cam.SetGUICamera(gui, false);
            Cam.SetBackgroundCamera(back, false);
            // Passing false leaves both cameras unhandled.
            Assert.Equal((false, false), (Cam.IsHandleGUICamera(), Cam.IsHandleBgCamera()));
            Cam.SetSize(9f, 0.5f);
            // One second is enough for the main camera to reach size 9.
            EngineHost.Run(1f);
            Assert.Equal(9f, Camera.main.orthographicSize, 3);
            // The unhandled cameras keep their size of 5 while the main view resizes.
            Assert.Equal((5f, 5f), (gui.orthographicSize, back.orthographicSize));
        }

        [Fact]
        public void AnExplosionShakesTheCameraAndItSettlesBack()
        {
            StartLevel(Level);
            // The vibration count is recorded first, so exactly one new vibration can be checked.
            int vibrations = Vibration.Count;
            Cam.ShakeExplosion(Player.transform.position + Vector3.right, 3f);
            float widest = 0f;
            // The widest size is tracked across 60 frames to catch the zoom-out peak.
            for (int frame = 0; frame < 60; frame++)
            {
                EngineHost.Frame();
                widest = Mathf.Max(widest, Camera.main.orthographicSize);
            }
            Assert.Equal(vibrations + 1, Vibration.Count);
            Assert.True(widest > 7.5f, $"zoomed out to {widest}");
            Assert.Equal(7f, Camera.main.orthographicSize, 3);
            // After the shake the camera's local offset is back to (0, 0, −10).
            Assert.Equal(new Vector3(0f, 0f, -10f), Camera.main.transform.localPosition);
        }

        [Fact]
        public void LookingAtATargetHidesTheControlsMovesThereAndComesBack()
        {
            StartLevel(Level);
            var target = new GameObject("Sight").transform;
            target.position = new Vector3(25f, 1f, 0f);
            bool looked = false, done = false;
            // The first callback marks arrival at the target and the second marks the end of the
            // look.
            Cam.LookAtTarget(target, 1f, () => looked = true, () => done = true);
            // Frames are stepped until the camera arrives, for at most 600.
            for (int frame = 0; frame < 600 && !looked; frame++) EngineHost.Frame();
            Assert.True(looked);
            Assert.False(Hud.playerHasControllButtons);
            Assert.InRange(Camera.main.transform.position.x, 20f, 25.5f);
            // Further frames, up to 900, wait for the look to end.
            for (int frame = 0; frame < 900 && !done; frame++) EngineHost.Frame();
            Assert.True(done);
            EngineHost.Run(1f);
            Assert.True(Hud.playerHasControllButtons);
            // One second later the controls are back and the camera is near its usual place, 6.5
            // ahead of the player at 0.
            Assert.InRange(Camera.main.transform.position.x, 5f, 8f);
        }

        // ---- scene flow ----

        static void Register(string scene) => EngineHost.RegisterScene(scene, () => { });

        [Fact]
        public void GoingToTheBossKeepsThePlayerAndHudAndSavesTheWayBack()
        {
            StartLevel(Level);
            // References are kept so that Assert.Same can show the same player and HUD carry into
            // the boss scene.
            PlayerController player = Player;
            PlatformerUI hud = Hud;
            Click("BossButton");
            EngineHost.Run(2f);
            Assert.Equal("IcePlanet_BunkerBoss", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Same(player, Player);
            // Leaving the old scene's fall-out zone must not start the player's death.
            Assert.False(Stats.IsAlreadyDying(), "the last scene's fall-out zone going is no fall");
            Assert.Same(hud, Hud);
            // A single CameraPlatformer shows the camera was carried over, not duplicated.
            Assert.Single(Object.FindObjectsOfType<CameraPlatformer>());
            Assert.Equal(new Vector3(0f, 1f, 0f), Player.transform.position);
            SavedPoint(out string scene, out int point);
            // The way back is saved as point 20 of this level.
            Assert.Equal((Level, 20), (scene, point));
        }

        [Fact]
        public void BackToTheMapTheLevelsPlayerHudAndCameraAreLeftBehind()
        {
            StartLevel(Level);
            // Registers the map scene with an empty setup so that loading it succeeds.
            Register("SpaceMapNew");
            Click("PauseButton");
            EngineHost.Run(1.1f);
            Click("MapButton");
            EngineHost.Run(1f);
            Assert.Equal("SpaceMapNew", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Leaving from the pause menu resets time to normal.
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Player);
            Assert.Null(Hud);
            Assert.Null(Object.FindObjectOfType<CameraPlatformer>());
        }

        [Fact]
        public void ReloadingGoesBackToTheCheckpointOrRestartsThePlanet()
        {
            StartLevel(Level);
            // The current level object is kept, to tell whether the reload replaced the scene.
            GameObject level = GameObject.Find("Level");
            Hud.lootController.DropItem(LootController.DropType.Crystal, new Vector3(3f, 1f, 0f), 2f);
            // Running one second collects the dropped crystal.
            Touch(MoveStick, Reach, 0f, 1f);   // picks it up
            Lift(0.1f);
            Click("PauseButton");
            EngineHost.Run(1.1f);
            Click("ReloadButton");
            EngineHost.Run(2f);
            // A destroyed UnityEngine.Object converts to false, so this checks the old scene was
            // unloaded.
            Assert.False(level, "the planet's first scene is loaded again");
            Assert.Equal(new Vector3(0f, 1f, 0f), Player.transform.position);
            Assert.False(Hud.isGamePaused);
            Hud.lootController.DropItem(LootController.DropType.Crystal, new Vector3(3f, 1f, 0f), 2f);
            // The new scene's drop is a new DropPackage; the earlier one was unloaded with its
            // scene.
            Assert.NotNull(Object.FindObjectOfType<DropPackage>());   // a new drop: the last scene's went with it

            level = GameObject.Find("Level");
            // With checkpoint 1 both saved and set as the temporary spawn point, the reload keeps
            // the same scene.
            SaveManager.SetSavedPointOnPlanet(Level, 1);
            Player.statsPlayer.SetTempSpawnPoint(1);
            Click("PauseButton");
            EngineHost.Run(1.1f);
            Click("ReloadButton");
            EngineHost.Run(1f);
            Assert.True(level, "the same scene goes on");
            // The player is placed at checkpoint 1, x 30.
            Assert.Equal(new Vector3(30f, 1f, 0f), Player.transform.position);

        }

        [Fact]
        public void FinishingThePlanetMarksItDoneClearsItsCheckpointAndTheMapAfterTheComicShowsTheResults()
        {
            StartLevel(Level);
            SaveManager.SetSavedPointOnPlanet(Level, 2);
            // Finishing the planet marks it done, resets its saved point to 0 and flags the
            // results table to show.
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.IcePlanet);
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.IcePlanet_Start));
            SavedPoint(out string scene, out int point);
            Assert.Equal((Level, 0), (scene, point));
            Assert.True(TableOfResults.Instance.IsShowTable());
            FenveFen.SceneLoader.Instance.SwitchToScene(FenveFen.Scenes.IcePlanet_FinalComic);   // as the friend's rescue does
            EngineHost.Run(0.5f);
            Assert.Null(Player);
            Assert.Null(Hud);
            // Three clicks on the comic's Next button go through its pages.
            for (int page = 0; page < 3; page++)
            {
                Click("Canvas/NextButton");
                EngineHost.Frame();
            }
            // Three seconds let the map scene load and show the results.
            EngineHost.Run(3f);
            Assert.Equal("SpaceMapNew", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Transform table = Object.FindObjectOfType<TableOfResultsCanvas>()?.transform;
            // The null-conditional keeps a missing table from throwing, so the assertion message
            // reports it instead.
            Assert.True(table != null && table.Find("Time").gameObject.activeSelf, "the results shown and filled");
        }

        // ---- update loops and pools ----

        [Fact]
        public void AParticlePoolRefusesWhenFullAndReusesAFinishedParticle()
        {
            StartLevel(Level);
            GameObject spark = EngineHost.Prefab("Spark");
            var particle = spark.AddComponent<ParticleSystem>();
            // A non-looping particle stops, which lets the pool reuse it.
            particle.loop = false;
            spark.AddComponent<ParticleInPool>();
            var pool = new GameObject("Sparks").AddComponent<ParticlePoolManager>();
            pool.particlePrefab = spark;
            // The pool is capped at two particles.
            pool.limitParticleAmount = 2;
            // One frame lets the pool set itself up before it is used.
            EngineHost.Frame();
            // ToArray runs all five requests at once, at x 0 to 4.
            bool[] taken = Enumerable.Range(0, 5).Select(i => pool.ActivateOne(new Vector3(i, 0f, 0f))).ToArray();
            // The fifth request is refused because the pool is full.
            Assert.False(taken[4]);
            int made = pool.transform.childCount;
            // Waiting past the particle's duration lets the earlier ones finish.
            EngineHost.Run(particle.duration + 0.1f);
            Assert.True(pool.ActivateOne(new Vector3(9f, 0f, 0f)));
            // A finished particle is reused, so no new child is made.
            Assert.Equal(made, pool.transform.childCount);
            Assert.Contains(pool.GetComponentsInChildren<ParticleInPool>(), p => p.IsNowAlive() && p.transform.position.x == 9f);
        }

        [Fact]
        public void APooledEntityLeavesThePoolRestoredAndGoesBackWhenKilled()
        {
            StartLevel(Level);
            var go = new GameObject("Pooled");
            var stats = go.AddComponent<StatsSystem>();
            stats.destroyOnDie = false;
            var pooled = go.AddComponent<ElementInPull>();
            // After one frame the element has gone into the pool, inactive.
            EngineHost.Frame();
            Assert.False(go.activeSelf);
            // Activating takes it out of the pool at the given position.
            pooled.Activate(new Vector3(5f, 2f, 0f));
            Assert.True(pooled.IsNowAlive());
            Assert.Equal(new Vector3(5f, 2f, 0f), go.transform.position);
            stats.TakeDamagePercent(1f);
            // Killing it sends it back to the pool, inactive again.
            Assert.False(go.activeSelf);
            pooled.Activate(new Vector3(6f, 2f, 0f));
            // Leaving the pool again restores full health, 100.
            Assert.Equal(100f, stats.CurrentHealth);
        }
    }
}
