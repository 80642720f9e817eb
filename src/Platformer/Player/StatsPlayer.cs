/*
 * Extends the shared health component with the player's own rules: healing that arrives in ticks
 * toward a target, screen and health-bar feedback on damage, two kinds of death, and placement on
 * the level's ordered spawn points. SetLevelSpawnPoints fills the spawn list and picks the
 * starting index from the planet's saved point, and it must run before any respawn. A death goes
 * through KillSelf or KillSelfOutOfGround, then KillThis, then RespawnAfterDie. RespawnAfterDie
 * either hands off to the UI in hard mode or calls SpawnOnPoint at tempSpawnId. Checkpoints move
 * tempSpawnId, and SaveSpawPointID writes it to the save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FenveFen;
using UnityEngine;
using UnityEngine.Events;

namespace Platformer.Player
{
    [RequireComponent(typeof(PlayerController))]
    public class StatsPlayer : StatsSystem, ITargetForBomb, Stats.IIsDied
    {
        internal PlatformerUI platformUI;

        /// <summary>
        /// The health value the heal over time climbs toward, not an amount still to add; damage
        /// lowers it.
        /// </summary>
        private float healingAmount;
        private bool isHardMode;

        /// <summary>
        /// Index into playerSpawnsArray used for the next respawn and in analytics tags; -1 when
        /// set from a transform that is not in the list.
        /// </summary>
        protected int tempSpawnId;

        /// <summary>
        /// Deaths since the last StartFightWitchBoss; it is never decremented.
        /// </summary>
        private int dieCount;

        // tempVars
        private List<Transform> playerSpawnsArray = new List<Transform>();


        protected void Start()
        {
            platformUI = PlatformerUI.Instance;

            // Add Colliders for Deactivation
            allColliders = new Collider2D[2];
            // Start runs after the base Awake, so this two-collider array replaces any list Awake
            // gathered, and SetCollidersTriger and the base collider helpers act on these two
            // only.
            allColliders[0] = GetComponent<CircleCollider2D>();
            allColliders[1] = GetComponent<BoxCollider2D>();
        }
        
        #region Heal and damage

        /// <summary>
        /// Unlike the base version, this does not raise health or clear IsDied. It sets a target of
        /// current health plus the given share of max and lets HealingOverTime climb to it.
        /// Example: health 40 of 100 with 0.3 gives a target of 70, reached in six ticks of 5,
        /// about three seconds.
        /// </summary>
        public override void RestoreHealthPercent(float healPercentMaxHP)
        {
            if (IsDied || IsMaximumHealth())
            {
                return;
            }
            healingAmount = health + maxHealth * Mathf.Abs(healPercentMaxHP);

            // Cancelling first keeps a second heal from stacking another repeating timer; the new
            // target simply replaces the old one.
            CancelInvoke("HealingOverTime");
            InvokeRepeating("HealingOverTime", 0.5f, 0.5f);

            platformUI.healthBarPlatformer.EnableHOTIndicate(healingAmount / maxHealth);

            UpdateHealthBar(true);
            platformUI.screanSmoothUI.ShowHeal();
        }

        public override float TakeDamage(float damageAmount, Attack.IUniqueAttack attackEffectComponent = null)
        {
            float damageDone = base.TakeDamage(damageAmount, attackEffectComponent);

            // Damage lowers the heal target by the same amount, so a heal from 40 toward 70
            // followed by 10 damage now stops at 60. This is skipped while the target is zero or
            // below.
            if (healingAmount > 0)
            {
                healingAmount -= damageDone;
                platformUI.healthBarPlatformer.SetHOTIndicate(healingAmount / maxHealth);
            }

            // The frame is shown even when the base returned 0 because the player was dead or the
            // hit was filtered.
            platformUI.screanSmoothUI.ShowDamageFrame(CurrentHealthPercent());

            return damageDone;
        }

        public override float TakeDamagePercent(float damagePercentMaxHP)
        {
            float damageDone = base.TakeDamagePercent(damagePercentMaxHP);

            if (healingAmount > 0)
            {
                healingAmount -= damageDone;
                platformUI.healthBarPlatformer.SetHOTIndicate(healingAmount / maxHealth);
            }

            platformUI.screanSmoothUI.ShowDamageFrame(CurrentHealthPercent());

            return damageDone;
        }

        /// <summary>
        /// Runs every half second while a heal is active. Each tick adds 5% of max through the base
        /// RestoreHealth, so the last tick can pass the target (68 toward 70 ends at 73) but never
        /// max. The timer stops once health reaches the target or max.
        /// </summary>
        private void HealingOverTime()
        {
            if (IsDied)
            {
                return;
            }
            if (health < healingAmount && health < maxHealth)
            {
                float healValue = maxHealth * 0.05f;
                RestoreHealth(healValue);
            }
            else
            {
                CancelInvoke("HealingOverTime");
                platformUI.healthBarPlatformer.StopHOTIndicate();
            }
        }

        /// <summary>
        /// Melee attacks always pass; any other attack, or none, passes only while the player has
        /// control.
        /// </summary>
        bool IsPossibilityDamage(Attack.IUniqueAttack weaponEffect)
        {
            if (weaponEffect != null && weaponEffect.AttackType == AttackType.Melee)
            {
                return true;
            }
            //Является ли игрок целью
            else return !PlayerController.CurrentPlayer.PlayerHasNoControl();
        }


        public void ShowStunFrame()
        {
            platformUI.screanSmoothUI.ShowStunnedPermanent();
        }

        public void HideScreanFrame()
        {
            platformUI.screanSmoothUI.HideFrame();
        }

        #endregion

        #region Die and restor

        public void StartFightWitchBoss()
        {
            dieCount = 0;
        }

        /// <summary>
        /// True after any death since the last StartFightWitchBoss.
        /// </summary>
        public bool IsAlreadyDying()
        {
            return dieCount > 0;
        }

        /// <summary>
        /// In hard mode a death goes to the UI's return-to-checkpoint path instead of SpawnOnPoint.
        /// </summary>
        public void SetHardMode(bool isHardMode)
        {
            this.isHardMode = isHardMode;
        }

        public bool IsHardMove()
        {
            return isHardMode;
        }

        /// <summary>
        /// If the base death throws, the catch repeats its tail so KillThis and the respawn still
        /// follow. With effectDelay at zero, the base calls KillThis at once, so RespawnAfterDie
        /// runs before the player-side steps below.
        /// </summary>
        public override void KillSelf()
        {
            if (IsDied)
            {
                return;
            }
            try
            {
                base.KillSelf();
            }
            catch
            {
                if (effectDelay > 0)
                {
                    // Cancelling first keeps a KillThis that the base scheduled before throwing
                    // from running twice.
                    CancelInvoke("KillThis");
                    Invoke("KillThis", effectDelay);
                }
                else
                {
                    KillThis();
                }
            }

            CancelInvoke("HealingOverTime");

            var playerController = PlayerController.CurrentPlayer;
            dieCount++;
            playerController.StopActive();
            platformUI.HideControllUI(true, 1.0f);
            playerController.playerSounds.PlayDieSound();
            playerController.playerRenderer.SetDie(true);
            playerController.EnabledTrackOnGround(false);
            platformUI.healthBarPlatformer.StopHOTIndicate();
            try
            {
                // The tag carries the scene name and spawn index; a logging error is caught so it
                // does not escape KillSelf.
                AnalyticsManager.LogEvent(AnalyticsEvents.PlayerAction, $"PlayerDie:DeathVsEnemy;OnPosition:{SaveManager.GetCurrSceneName()}_N{tempSpawnId}");
            }
            catch (Exception err) { Debug.LogError("Catch return: Player Die Analytics\n" + err); }
        }

        /// <summary>
        /// Death by falling off the level. It follows the same sequence as KillSelf but plays the
        /// fall sound, sets no death pose on the renderer, and uses its own analytics tag.
        /// </summary>
        public void KillSelfOutOfGround()
        {
            if (IsDied)
            {
                return;
            }
            try
            {
                base.KillSelf();
            }
            catch
            {
                if (effectDelay > 0)
                {
                    CancelInvoke("KillThis");
                    Invoke("KillThis", effectDelay);
                }
                else
                {
                    KillThis();
                }
            }

            CancelInvoke("HealingOverTime");

            var playerController = PlayerController.CurrentPlayer;
            dieCount++;
            playerController.StopActive();
            platformUI.HideControllUI(true, 1.0f);
            playerController.playerSounds.PlayOutOfGround();
            playerController.EnabledTrackOnGround(false);
            platformUI.healthBarPlatformer.StopHOTIndicate();

            try
            {
                AnalyticsManager.LogEvent(AnalyticsEvents.PlayerAction, $"PlayerDie:FellIntoTheAbyss;OnPosition:{SaveManager.GetCurrSceneName()}_N{tempSpawnId}");
            }
            catch (Exception err) { Debug.LogError("Catch return: Player Die Analytics\n" + err); }
        }

        public void SetCollidersTriger(bool isTrigger)
        {
            foreach (var item in allColliders)
            {
                item.isTrigger = isTrigger;
            }
        }

        /// <summary>
        /// The base raises OnPostDied and may destroy the object; its exceptions are swallowed so
        /// RespawnAfterDie is still reached.
        /// </summary>
        protected override void KillThis()
        {
            try
            {
                base.KillThis();
            }
            catch
            {
            }
            RespawnAfterDie(true);
        }

        #endregion

        #region PointSpawn on level

        /// <summary>
        /// Bomb aim point: one unit above PlayerController.CurrentPlayer, not above this object's
        /// transform.
        /// </summary>
        public Vector3 GetPositionForAttack()
        {
            return PlayerController.CurrentPlayer.transform.position + Vector3.up;
        }

        /// <summary>
        /// Keeps the given list itself, with index 0 as the level start, then picks one of four
        /// cases from the planet's save: no save, a save from another scene of the planet, a save
        /// at index 0, or a later checkpoint. Example: a save in this scene at index 3 continues
        /// from point 3.
        /// </summary>
        public void SetLevelSpawnPoints(List<Transform> playerSpawnsArray)
        {
            this.playerSpawnsArray = playerSpawnsArray;

            string currSceneName = SaveManager.GetCurrSceneName();
            string planetID = SaveManager.GetPlanetName(currSceneName);

            string lastSceneID;
            int lastSpawnID;
            SaveManager.GetSavedPointOnPlanet(planetID, out lastSceneID, out lastSpawnID);

            if (string.IsNullOrEmpty(lastSceneID))
            { // First time on planet
                FirstTimeOnPlanet();
            }
            else if (lastSceneID != currSceneName)
            { // Switch between scenes
                SwitchBetweenPartsPlanet();
            }
            else if (lastSpawnID == 0)
            { // Continue from defoult start
                ContinuePlanetFirstPoint();
            }
            else
            { // Continue from checkpoint
                ContinuePlanetNotFirstPoint(lastSpawnID);
            }

            // The flag is cleared before the two-second delayed call, so the menu opens once per
            // request.
            if (SaveManager.NeedShowSelectWeapons)
            {
                SaveManager.NeedShowSelectWeapons = false;
                Invoke("ShowWeaponsMenu", 2);
            }
        }

        /// <summary>
        /// Uses point 0, so the list must not be empty. The player is moved only when there is no
        /// handler or the handler reports IsSpawnDefault, and health is refilled only if it is
        /// zero.
        /// </summary>
        private void FirstTimeOnPlanet()
        {
            var spawnHandler = playerSpawnsArray[0].GetComponent<IPlayerSpawnHandler>();
            tempSpawnId = 0;
            if (spawnHandler != null)
            {
                spawnHandler.ThePlayerStartedHere();
                if (spawnHandler.IsSpawnDefault)
                {
                    SpawnOnPoint(CurrentHealth == 0);
                }
            }
            else
            {
                SpawnOnPoint(CurrentHealth == 0);
            }
        }
        /// <summary>
        /// Arriving from another scene of the same planet also starts at point 0. A handler marked
        /// IsSaveHere opens the paid save dialog instead of being told the player started there;
        /// SavePointDone tells it later.
        /// </summary>
        private void SwitchBetweenPartsPlanet()
        {
            var spawnHandler = playerSpawnsArray[0].GetComponent<IPlayerSpawnHandler>();
            tempSpawnId = 0;
            if (spawnHandler != null)
            {
                if (spawnHandler.IsSaveHere)
                {
                    StartCoroutine(ShowSavePointDialog());
                }
                else
                {
                    spawnHandler.ThePlayerStartedHere();
                }
                if (spawnHandler.IsSpawnDefault)
                {
                    SpawnOnPoint(CurrentHealth == 0);
                }
            }
            else
            {
                SpawnOnPoint(CurrentHealth == 0);
            }
        }
        private void ContinuePlanetNotFirstPoint(int lastSavedPointId)
        {
            // A saved index that is negative or past the end falls back to the last point; for
            // example, saved 7 with 5 points gives 4.
            if (lastSavedPointId >= playerSpawnsArray.Count || lastSavedPointId < 0)
            {
                lastSavedPointId = playerSpawnsArray.Count - 1;
            }

            IPlayerSpawnHandler spawnHandler;
            // Every point before the saved one is told the player has already passed it.
            for (int i = 0; i < lastSavedPointId; i++)
            {
                spawnHandler = playerSpawnsArray[i].GetComponent<IPlayerSpawnHandler>();
                if (spawnHandler != null)
                {
                    spawnHandler.ThePlayerWasAlreadyHere();
                }
            }

            tempSpawnId = lastSavedPointId;
            spawnHandler = playerSpawnsArray[lastSavedPointId].GetComponent<IPlayerSpawnHandler>();
            if (spawnHandler == null)
            {
                SpawnOnPoint(CurrentHealth == 0);
            }
            else
            {
                spawnHandler.ThePlayerStartedHere();
                if (spawnHandler.IsSpawnDefault)
                {
                    SpawnOnPoint(CurrentHealth == 0);
                }
            }
        }

        private void ContinuePlanetFirstPoint()
        {
            FirstTimeOnPlanet();
        }
        #endregion

        private void ShowWeaponsMenu()
        {
            PlatformerUI.Instance.lootController.OpenSelectWeaponsMenu();
        }

        /// <summary>
        /// Called from KillThis with restore true; hard mode hands the respawn to the UI, otherwise
        /// the player is placed at tempSpawnId.
        /// </summary>
        public void RespawnAfterDie(bool restore)
        {
            platformUI.HideControllUI(false, 1.0f);
            if (isHardMode)
            {
                platformUI.ReturntToLastCheckPoint();
            }
            else
            {
                SpawnOnPoint(restore);
            }
        }

        /// <summary>
        /// Clears the death pose and IsDied before moving, so the player is alive again here. A
        /// missing main camera or CameraPlatformer is ignored.
        /// </summary>
        public void SpawnOnPoint(bool restore = true)
        {
            var playerController = PlayerController.CurrentPlayer;
            playerController.playerRenderer.SetDie(false);

            IsDied = false;
            try { Camera.main.GetComponent<CameraPlatformer>().enabled = true; } catch { }
            if (restore)
            {
                RestoreHealth();
            }

            // An invalid tempSpawnId, such as -1 from an unknown transform, throws and falls back
            // to the last point; with an empty list the player stays put.
            try
            {
                playerController.rigidbody2D.position
                = playerSpawnsArray[tempSpawnId].position;
            }
            catch
            {
                if (playerSpawnsArray.Count > 0)
                {
                    playerController.rigidbody2D.position = playerSpawnsArray[playerSpawnsArray.Count - 1].position;
                }
            }
            playerController.FallToTheGround(false);
        }

        public void SetTempNextSpawnPint()
        {
            // Moves forward one point, capped at the last: with 3 points, index 2 stays 2.
            tempSpawnId = Mathf.Min(tempSpawnId + 1, playerSpawnsArray.Count - 1);
        }
        public int GetCurrSpawnID()
        {
            return tempSpawnId;
        }
        public void SetTempSpawnPoint(Transform point)
        {
            // IndexOf gives -1 for a transform not in the list; SpawnOnPoint then uses the last
            // point.
            tempSpawnId = GetSpawPointID(point);
        }
        public void SetTempSpawnPoint(int targetSpawnId)
        {
            // Clamped into the list: with 4 points, 9 becomes 3 and -2 becomes 0.
            tempSpawnId = Mathf.Clamp(targetSpawnId, 0, playerSpawnsArray.Count - 1);
        }
        public Transform GetTempSpawnPoint()
        {
            return playerSpawnsArray[tempSpawnId];
        }

        /// <summary>
        /// Saving is allowed when the planet has no save, when the save is from another scene, or
        /// when the point lies after the saved one. With saved index 2, point 3 may save and point
        /// 2 may not. An unknown transform gives -1 and cannot save in the saved scene.
        /// </summary>
        public bool IsCanSaveThisCheckPoint(Transform point)
        {
            string currSceneName = SaveManager.GetCurrSceneName();
            string planetID = SaveManager.GetPlanetName(currSceneName);

            string lastSceneID;
            int lastSpawnID;
            SaveManager.GetSavedPointOnPlanet(planetID, out lastSceneID, out lastSpawnID);

            if (string.IsNullOrEmpty(lastSceneID) || lastSceneID != currSceneName)
            { // First tim/ or switch between scenes*
                return true;
            }
            int pointID = GetSpawPointID(point);
            if (pointID > lastSpawnID)
            { // next poin
                return true;
            }
            return false;
        }

        public int GetSpawPointID(Transform checkPointInArray)
        {
            return playerSpawnsArray.IndexOf(checkPointInArray);
        }

        /// <summary>
        /// Only the upper bound is clamped. Level time, the point and consumable counts are
        /// recorded first, and SaveData comes last so all of them are written.
        /// </summary>
        public void SaveSpawPointID(int id)
        {
            if (id > playerSpawnsArray.Count - 1)
            {
                id = playerSpawnsArray.Count - 1;
            }
            tempSpawnId = id;
            string currSceneName = SaveManager.GetCurrSceneName();
            string planetID = SaveManager.GetPlanetName(currSceneName);
            TableOfResults.Instance.SaveCurrTime(planetID); // planetID - просто общий для уровня id

            SaveManager.SetSavedPointOnPlanet(currSceneName, planetID, tempSpawnId);
            platformUI.lootController.SaveConsumableAmount();

            SaveManager.SaveData();
        }

        /// <summary>
        /// Waits for the end of the frame, then shows the save offer with the point's price; the
        /// price is 30 when the point has no handler.
        /// </summary>
        private IEnumerator ShowSavePointDialog()
        {
            yield return new WaitForEndOfFrame();
            int crystalPrice = 30;
            var savePointPlayer = playerSpawnsArray[tempSpawnId].GetComponent<IPlayerSpawnHandler>();
            if (savePointPlayer != null)
            {
                crystalPrice = savePointPlayer.CrystalPrice;
            }

            PlatformerUI.Instance.ShowSavePointMessage(crystalPrice);
        }

        /// <summary>
        /// Completes a save at tempSpawnId: it marks the handler, saves the index, then logs
        /// position, save type, level seconds and crystal count. A value that fails to read is
        /// logged as Error without stopping the event.
        /// </summary>
        public void SavePointDone(string saveType)
        {
            var savePointPlayer = playerSpawnsArray[tempSpawnId].GetComponent<IPlayerSpawnHandler>();
            if (savePointPlayer != null)
            {
                savePointPlayer.ThePlayerStartedHere();
            }
            SaveSpawPointID(tempSpawnId);

            try
            {
                string seconds;
                try { seconds = TableOfResults.Instance.GetTotalTimeInSeconds().ToString(); } catch (Exception err) { Debug.LogError("Catch return: TableOfResults]n" + err); seconds = "Error"; }

                // CrystalsCountInSaveTime
                string crystalsCount;
                try { crystalsCount = PlatformerUI.Instance.lootController.GetDropByType(LootController.DropType.Crystal).lootInPanel.amount.ToString(); } catch (Exception err) { Debug.LogError("Catch return: TableOfResults]n" + err); crystalsCount = "Error"; }

                AnalyticsManager.LogEvent(AnalyticsEvents.CheckPoint, $"Position:{SaveManager.GetCurrSceneName()}_N{tempSpawnId};" + $"SavedByType:{saveType};" + $"DurationLevelSeconds:{seconds};"+ $"TotalCrystalsNow{crystalsCount}");
            }
            catch (Exception err) { Debug.LogError("Catch return: SavePointDone Analytics\n" + err); }
        }
    }
}
