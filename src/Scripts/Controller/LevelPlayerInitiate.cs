/*
 * Configures the player for the current level when the scene loads. It reuses
 * PlayerController.CurrentPlayer or creates one from playerPrefab, then passes in the level's
 * landing particles, running sound, ground tracks, spawn points, hard mode flag and facing
 * direction before removing itself.
 */
using DG.Tweening;
using Platformer;
using Platformer.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Initiate
{
    [DisallowMultipleComponent]
    public class LevelPlayerInitiate : MonoBehaviour
    {
        [Header("Preload player prefab")]
        [SerializeField]
        private GameObject playerPrefab;

        [Tooltip("Reload scene on player die")]
        [SerializeField]
        private bool isHardMode = false;

        [Space(10)]
        [SerializeField]
        private AudioClip runningSound;

        [SerializeField]
        private GameObject fallParticlePrefab;

        [SerializeField]
        private GameObject trackOnGroundPrefab;

        [Space(10)]
        [SerializeField]
        private List<Transform> playerSpawnsArray = new List<Transform>();

        [SerializeField]
        private bool playerFaceRight = true;

        private void Awake()
        {
            PlayerController player = PlayerController.CurrentPlayer;

            // When a current player already exists, the prefab is not instantiated and only its
            // level settings are replaced.
            if (!player)
            {
                player = Instantiate(playerPrefab).GetComponent<PlayerController>();
            }

            //Устанавливаем звук шагов
            player.SetValuesOnLevel(fallParticlePrefab, runningSound, trackOnGroundPrefab);

            player.statsPlayer.SetLevelSpawnPoints(playerSpawnsArray);
            player.statsPlayer.SetHardMode(isHardMode);
            player.SetFaceRotation(playerFaceRight);

            // Removing the component after Awake means this setup runs once per scene load.
            Destroy(this);
        }
    }
}
